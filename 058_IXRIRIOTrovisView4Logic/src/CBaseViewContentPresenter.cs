using System;
using System.Windows;
using System.Windows.Controls;
// access to Control class and co.
using System.Windows.Media;
using System.Reflection;

namespace IXRIRIO.TrovisView4Logic
{
    public class CBaseViewContentPresenter : UserControl
    {   
        // superordinated logic class
        private CTV4BaseDatabase m_database;

        // setter for the GUI-GUI database
        public void setDatabase(CTV4BaseDatabase a_database)
        {
            m_database = a_database;
        }

        /**
         * \brief Builds a GUI ouf of a view port function
         * \param a_methodInfo the reflection descriptor of the method building the GUI
         * \param a_object the class instance the method belongs to
         **/
        public void executeViewFunction(MethodInfo a_methodInfo, Object a_object)
        {
            // Only parameterless view functions can be invoked, because the method is called with
            // a null argument list.
            if (a_methodInfo.GetParameters().Length != 0)
                throw new System.InvalidOperationException();
            // invalidate old GUI
            m_database.guiElement = null;
            try
            {
                // build new GUI
                a_methodInfo.Invoke(a_object, null);
            }
            catch (Exception e)
            {
                String strMessage = e.Message;
                if (e is System.Reflection.TargetInvocationException)
                {
                    // Invoke wraps exceptions thrown inside the view function, so the inner
                    // message is the one worth showing.
                    strMessage = ((System.Reflection.TargetInvocationException)e).InnerException.Message;
                }
                // Any failure while building the view is shown in red in place of the view, so the
                // caller always gets some element back from getContent.
                m_database.guiElement = new TextBlock()
                {
                    Text = strMessage,
                    Foreground = Brushes.Red,
                };
            }
        }

        // getter for the GUI
        public FrameworkElement getContent()
        {
            // Null when no view function has run yet.
            return (FrameworkElement)m_database.guiElement;
        }
    }
}
