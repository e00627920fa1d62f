/*
 * Loads the WPF GUI class of a SIF from the assembly named in a directory entry and shows, hides
 * and prints it inside a WPF host. The constructor resolves the GUI type and stores it in
 * m_guiType for the base class. show, hide and print then pass their work to sifGUI after pushing
 * the current application language into the data core. m_bVisible keeps show and hide from running
 * twice in a row.
 */
using System;
using System.Linq;
using IXRIRIO.TV4Interfaces;
using System.Reflection;
using System.IO;
using IXRIRIO.CoreObjects;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.TrovisView4Logic
{
    public class CWPF_SIFWrapper : CGUI_SIFWrapper
    {
        internal CWPF_SIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_AppInfo)
            : base(a_Directory, a_AppInfo)
        {
            // expect the SIF GUI class to have the interface IfSIF4GUI
            if (a_Directory.hasSIF && a_Directory.SIFClassName.Contains(";"))
            {
                // The GUI class name is the part after the first ';' of SIFClassName. The literal
                // "{GUIFramework}" placeholder becomes "WPF", so "Core; {GUIFramework}Screen"
                // resolves to the class name "WPFScreen".
                string strGUITypeName = a_Directory.SIFClassName.Split(';')[1].Trim(); // get class name and trim whitespaces
                strGUITypeName = strGUITypeName.Replace("{GUIFramework}", "WPF");

                System.Reflection.Assembly assembly = null;
                try
                {
                    // Only the file name without extension is used as the assembly name. Any load
                    // failure is caught here so that the single FileNotFoundException below
                    // reports it.
                    assembly = Assembly.Load(Path.GetFileNameWithoutExtension(a_Directory.SIFAssemblyName)); // internal name of the application 
                }
                catch (Exception)
                {
                    // do nothing
                }

                if (assembly == null)
                    throw new System.IO.FileNotFoundException("Die Datei " + a_Directory.SIFAssemblyName + " konnte nicht geladen werden.");

                // The match is on the simple class name, and the first such class in GetTypes
                // order wins.
                Type classType =
                    (from ty in assembly.GetTypes()
                     where ty.IsClass && (ty.Name == strGUITypeName)
                     select ty).FirstOrDefault();


                if (classType != null)
                {
                    if (( // ty.GetInterfaces().Contains(typeof(IfSIF4GUI)) does not let work -> see MSDN: Type.GetInterfaces
                        from interf in classType.GetInterfaces()
                        where interf.Name == "IfSIF4GUI"
                        select interf).Any())
                    {
                        // On success the constructor returns here. A class that is missing or
                        // lacks IfSIF4GUI falls through to the exception.
                        m_guiType = classType;
                        return;
                    }
                }
                throw new System.Exception("Das SIF " + a_Directory.SIFClassName + " in " + a_Directory.SIFAssemblyName + " konnte nicht gefunden werden.");
            }
        }

        public override void show(Object a_ParentControl)
        {
            if (this.m_bVisible == true)
                return; // nothing to do...

            if (m_IfSIFDataCore == null)
                return;

            // update the language
            this.m_IfSIFDataCore.setLanguage(m_appInfo.language);

            // The cast throws InvalidCastException unless the parent is a ContentControl. Its
            // previous content is replaced by the SIF GUI object.
            this.sifGUI.show();
            ((ContentControl)a_ParentControl).Content = this.sifGUI.guiObject;
            m_bVisible = true;
            ((FrameworkElement)this.sifGUI.guiObject).Visibility = System.Windows.Visibility.Visible;
        }

        public override void hide()
        {
            if (this.m_bVisible == false)
                return; // nothing to do...

            // The flag is cleared before the data core check, so a wrapper without a data core
            // still counts as hidden afterwards.
            m_bVisible = false;

            if (m_IfSIFDataCore == null)
                return;

            // update the language
            this.m_IfSIFDataCore.setLanguage(m_appInfo.language);

            this.sifGUI.hide();
            ((FrameworkElement)this.sifGUI.guiObject).Visibility = System.Windows.Visibility.Collapsed;
        }

        public Size getMinPrintSize()
        {
            if (m_IfSIFDataCore == null)
                return new Size(0, 0);
            // Without a data core the minimum print size is 0 by 0.
            return (Size)this.sifGUI.getMinPrintSize();
        }

        public void print(DrawingContext a_drawingContext, System.Windows.Rect a_Rect)
        {
            if (m_IfSIFDataCore == null)
                return; // nothing to do...

            // update the language
            this.m_IfSIFDataCore.setLanguage(m_appInfo.language);

            this.sifGUI.print(a_drawingContext, a_Rect);
        }
    }
}
