using System;
using System.IO;
using System.Windows.Forms;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.ResourceManager
{
	/// <summary>
	/// Language resource manager for Windows Forms. The language file is looked up beside this
	/// library first, as it is installed apart from the program that loads it. initForm gives the
	/// form the text with the id "&lt;form class&gt;.Text" and each named control below it the text
	/// "&lt;control name&gt;.Text". Texts the language file lacks stay as they are.
	/// </summary>
	public class CLanguageResourceManager : CBaseLanguageResourceManager
	{
		public CLanguageResourceManager(string a_strFileName)
		{
			string strPath = a_strFileName;
			if(!Path.IsPathRooted(strPath))
			{
				string strBesideLibrary = Path.Combine(Path.GetDirectoryName(typeof(CLanguageResourceManager).Assembly.Location), a_strFileName);
				if(File.Exists(strBesideLibrary))
				{
					strPath = strBesideLibrary;
				}
			}
			loadFromXMLFile(strPath);
		}

		public void initForm(Form a_form)
		{
			translate(a_form.GetType().Name + ".Text", a_form);
			initControls(a_form.Controls);
		}

		private void initControls(Control.ControlCollection a_controls)
		{
			foreach(Control control in a_controls)
			{
				if(!string.IsNullOrEmpty(control.Name))
				{
					translate(control.Name + ".Text", control);
				}
				initControls(control.Controls);
			}
		}

		private void translate(string a_strId, Control a_control)
		{
			string strText = getString(a_strId);
			if(strText != a_strId)
			{
				a_control.Text = strText;
			}
		}
	}
}
