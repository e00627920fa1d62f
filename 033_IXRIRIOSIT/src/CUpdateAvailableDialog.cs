/*
 * Shows a fixed-size, top-most notice that an update is available, with its texts loaded from a
 * language resource file and the project's display name put into the first label. The link label
 * shows the update page address, and clicking it opens that address through the shell. When the OK
 * button is clicked with the never-check box ticked, a flag is written to the current user's
 * registry under a key named after the project.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace IXRIRIO.SIT
{
	/// <summary>
	/// This form is displayed if an update of the project is available.
	/// </summary>
	public class CUpdateAvailableDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_ctrlOKButton;
		private System.Windows.Forms.Label m_ctrlUpdateLabel1;
		private System.Windows.Forms.LinkLabel m_ctrlUpdateLinkLabel;
		private System.Windows.Forms.Label m_ctrlUpdateLabel2;
        private System.Windows.Forms.CheckBox m_ctrlNeverCheckAgainCheckBox;
		private System.ComponentModel.Container components = null;

		private ResourceManager.CLanguageResourceManager m_rm;

		/// <summary>
		/// Last part of the registry key path that the OK handler writes to.
		/// </summary>
		private string m_strProjectName;

		public CUpdateAvailableDialog(string a_strProjectName, string a_strProjectDisplayName, string a_strLanguage, string a_strUpdateWebPage, bool a_bAllowNeverUpdate)
		{
			InitializeComponent();

			m_strProjectName      = a_strProjectName;

			m_rm = new ResourceManager.CLanguageResourceManager("SIT_UpdateLanguages.xml");
			m_rm.setLanguage(a_strLanguage);
			m_rm.initForm(this);

			// This text is both the address shown to the user and the target that the link handler
			// starts.
			m_ctrlUpdateLinkLabel.Text = a_strUpdateWebPage;
			// Replacing the placeholder only has an effect if the label text set by initForm
			// contains it, so this must run after initForm.
			m_ctrlUpdateLabel1.Text    = m_ctrlUpdateLabel1.Text.Replace("$ProjectDisplayName$", a_strProjectDisplayName);

			m_ctrlNeverCheckAgainCheckBox.Visible = a_bAllowNeverUpdate;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_ctrlOKButton = new System.Windows.Forms.Button();
			this.m_ctrlUpdateLabel1 = new System.Windows.Forms.Label();
			this.m_ctrlUpdateLinkLabel = new System.Windows.Forms.LinkLabel();
			this.m_ctrlUpdateLabel2 = new System.Windows.Forms.Label();
			this.m_ctrlNeverCheckAgainCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_ctrlOKButton
			// 
			this.m_ctrlOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_ctrlOKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_ctrlOKButton.Location = new System.Drawing.Point(102, 192);
			this.m_ctrlOKButton.Name = "m_ctrlOKButton";
			this.m_ctrlOKButton.Size = new System.Drawing.Size(89, 26);
			this.m_ctrlOKButton.TabIndex = 2;
			this.m_ctrlOKButton.Text = "m_ctrlOKButton";
			this.m_ctrlOKButton.Click += new System.EventHandler(this.m_ctrlOKButton_Click);
			// 
			// m_ctrlUpdateLabel1
			// 
			this.m_ctrlUpdateLabel1.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.m_ctrlUpdateLabel1.Location = new System.Drawing.Point(18, 8);
			this.m_ctrlUpdateLabel1.Name = "m_ctrlUpdateLabel1";
			this.m_ctrlUpdateLabel1.Size = new System.Drawing.Size(256, 88);
			this.m_ctrlUpdateLabel1.TabIndex = 3;
			this.m_ctrlUpdateLabel1.Text = "m_ctrlUpdateLabel1";
			this.m_ctrlUpdateLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_ctrlUpdateLinkLabel
			// 
			this.m_ctrlUpdateLinkLabel.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.m_ctrlUpdateLinkLabel.Location = new System.Drawing.Point(18, 104);
			this.m_ctrlUpdateLinkLabel.Name = "m_ctrlUpdateLinkLabel";
			this.m_ctrlUpdateLinkLabel.Size = new System.Drawing.Size(256, 23);
			this.m_ctrlUpdateLinkLabel.TabIndex = 4;
			this.m_ctrlUpdateLinkLabel.TabStop = true;
			this.m_ctrlUpdateLinkLabel.Text = "m_ctrlUpdateLinkLabel";
			this.m_ctrlUpdateLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.m_ctrlUpdateLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_ctrlUpdateLinkLabel_LinkClicked);
			// 
			// m_ctrlUpdateLabel2
			// 
			this.m_ctrlUpdateLabel2.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.m_ctrlUpdateLabel2.Location = new System.Drawing.Point(18, 136);
			this.m_ctrlUpdateLabel2.Name = "m_ctrlUpdateLabel2";
			this.m_ctrlUpdateLabel2.Size = new System.Drawing.Size(256, 48);
			this.m_ctrlUpdateLabel2.TabIndex = 5;
			this.m_ctrlUpdateLabel2.Text = "m_ctrlUpdateLabel2";
			this.m_ctrlUpdateLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_ctrlNeverCheckAgainCheckBox
			// 
			this.m_ctrlNeverCheckAgainCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_ctrlNeverCheckAgainCheckBox.Location = new System.Drawing.Point(16, 232);
			this.m_ctrlNeverCheckAgainCheckBox.Name = "m_ctrlNeverCheckAgainCheckBox";
			this.m_ctrlNeverCheckAgainCheckBox.Size = new System.Drawing.Size(264, 24);
			this.m_ctrlNeverCheckAgainCheckBox.TabIndex = 6;
			this.m_ctrlNeverCheckAgainCheckBox.Text = "m_ctrlNeverCheckAgainCheckBox";
			// 
			// CUpdateAvailableDialog
			// 
			this.AcceptButton = this.m_ctrlOKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_ctrlOKButton;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.m_ctrlNeverCheckAgainCheckBox);
			this.Controls.Add(this.m_ctrlUpdateLabel2);
			this.Controls.Add(this.m_ctrlUpdateLinkLabel);
			this.Controls.Add(this.m_ctrlUpdateLabel1);
			this.Controls.Add(this.m_ctrlOKButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CUpdateAvailableDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CUpdateAvailableDialog";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		private void m_ctrlUpdateLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Dropping TopMost lets the window opened for the link come in front of this dialog.
			TopMost = false;
			System.Diagnostics.Process process = new System.Diagnostics.Process();

			process.StartInfo.FileName  = m_ctrlUpdateLinkLabel.Text;
			process.StartInfo.Arguments = "";
			// With the shell used, the address is opened by its default handler instead of being
			// run as an executable path.
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.RedirectStandardOutput = false;

			process.Start(); 
		}

		private void m_ctrlOKButton_Click(object sender, System.EventArgs e)
		{
			// The OK button is both AcceptButton and CancelButton, so pressing Enter or Escape
			// also runs this check.
			if(m_ctrlNeverCheckAgainCheckBox.Checked)
			{
				// CreateSubKey opens the key if it already exists or creates it, and the value 1
				// is stored as an integer.
				RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO AG\SIT\" + m_strProjectName);
				regKey.SetValue("NeverCheckAgainUpdate", 1);
				regKey.Close();
			}
		}

	}
}
