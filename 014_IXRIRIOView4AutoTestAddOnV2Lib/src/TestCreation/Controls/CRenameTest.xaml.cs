/*
 * Rename dialog that shows a path and an editable name, rejecting typed characters invalid in file
 * names and enabling the rename button only for a non-empty name absent from a blacklist of names.
 * The blacklist is either passed in or built by the view model from the path and extension. Both
 * constructors translate the window, fill the fields and set the initial button state. Callers
 * read Name and SelectedPath after the dialog closes with DialogResult true.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IXRIRIO.CoreObjects;
using System.Reflection.PortableExecutable;
using System.IO;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
	public partial class CRenameTest : Window
	{  
      protected Dictionary<string, char> m_dicInvalidNames; 
      protected char[] m_invalidChar;
      /// <summary>
      /// An empty blacklist also keeps rename disabled. The name is upper-cased before lookup, so
      /// only keys stored in upper case match, e.g. "test1" is checked as "TEST1".
      /// </summary>
      protected bool CheckConditions4EnableRename()
      {
         if (m_dicInvalidNames.Count <= 0)
            return false;

         if (String.IsNullOrEmpty(tbDlgRename_Name.Text))
            return false;
         
         var strTestNameUpperCase = tbDlgRename_Name.Text.ToUpper();
         return !m_dicInvalidNames.ContainsKey(strTestNameUpperCase);
      }

      protected string m_strOrigFileName = "";
      /// <summary>
      /// Last accepted name text, restored when an edit introduces an invalid character.
      /// </summary>
      protected string m_strTmpFileName = "";
      protected string m_strExtension = ""; 
      public CRenameTest(string a_strTitle, CWPFLanguageResourceManager a_rm, Dictionary<string, char> a_dicInvalidNames, string a_strInitPath, string a_strInitFileName, string a_strExtension)
		{
         m_invalidChar = Path.GetInvalidFileNameChars();         
         m_dicInvalidNames = a_dicInvalidNames;

         
         this.InitializeComponent();

			/////// translate dialog
         a_rm.translateControl(this);
         Title = a_rm.getString(a_strTitle);

         tbDlgRename_Path.Text = a_strInitPath;
         tbDlgRename_Name.Text = a_strInitFileName;

         // Both copies start from the initial name, so the first rejected edit restores it.
         m_strOrigFileName = m_strTmpFileName = tbDlgRename_Name.Text;
         m_strExtension = a_strExtension; 
         this.btnDlgRename_DoIt.IsEnabled = CheckConditions4EnableRename(); 
      }

      public CRenameTest(string a_strTitle, TreeView_MVVM_DragDrop.Models.IMainViewModel a_ifMainViewModel, string a_strInitPath, string a_strInitFileName, string a_strExtension)
      {
         m_invalidChar = Path.GetInvalidFileNameChars();
         // The view model supplies the blacklist here instead of the caller.
         m_dicInvalidNames = a_ifMainViewModel.CreateBlacklistTestNamesFromPathAndProject(a_strInitPath, a_strExtension); 
         InitializeComponent();

         /////// translate dialog
         a_ifMainViewModel.TranslateControl(this);
         Title = a_ifMainViewModel.GetString(a_strTitle);

         tbDlgRename_Path.Text = a_strInitPath;
         tbDlgRename_Name.Text = a_strInitFileName;

         m_strOrigFileName = m_strTmpFileName = tbDlgRename_Name.Text;
         m_strExtension = a_strExtension;
         this.btnDlgRename_DoIt.IsEnabled = CheckConditions4EnableRename(); 
      }

      public String Name
      { 
         get
         { 
            return tbDlgRename_Name.Text;
         }
      }

      public String SelectedPath
      {
         get
         {
            return tbDlgRename_Path.Text;
         }
      }

      private void btnDlgRename_DoIt_Click(object sender, RoutedEventArgs e)
		{
         this.DialogResult = true;
      }

		private void btnAbort_Click(object sender, RoutedEventArgs e)
		{ 
			this.DialogResult = false;
		}

      private void tbName_TextChanged(object sender, TextChangedEventArgs e)
      {
         // Restoring Text raises TextChanged again with the old valid text, which takes the else
         // branch and re-evaluates the button.
         int a_iCurPos = tbDlgRename_Name.CaretIndex; 
         if (tbDlgRename_Name.Text.IndexOfAny(m_invalidChar) >= 0)
         {
            tbDlgRename_Name.Text = m_strTmpFileName; 
            // Moves the caret back one, on the assumption that the rejected edit added a single
            // character.
            tbDlgRename_Name.CaretIndex = a_iCurPos - 1;
         }
         else
         {
            m_strTmpFileName = tbDlgRename_Name.Text;
            this.btnDlgRename_DoIt.IsEnabled = CheckConditions4EnableRename(); 
         }   
      }
	}          
}
