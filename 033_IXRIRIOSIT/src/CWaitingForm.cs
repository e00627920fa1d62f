/*
 * Shows a borderless, top-most waiting banner with a caller-supplied message above a row of ten
 * radio buttons. In that row one checked dot moves back and forth. A timer that
 * InitializeComponent enables ticks every 150 ms, and each tick moves a position through the
 * button array, turning back at either end. The form draws a raised 3D border around itself when
 * it paints.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IXRIRIO.SIT
{
	public class CWaitingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.RadioButton radioButton4;
		private System.Windows.Forms.RadioButton radioButton5;
		private System.Windows.Forms.RadioButton radioButton6;
		private System.Windows.Forms.RadioButton radioButton7;
		private System.Windows.Forms.RadioButton radioButton8;
		private System.Windows.Forms.RadioButton radioButton9;
		private System.Windows.Forms.RadioButton radioButton10;
		private System.Windows.Forms.Timer      m_ctrlTimer;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Array order matches the left-to-right screen order (x from 20 to 236), which the tick
		/// handler's index relies on.
		/// </summary>
		private RadioButton[] m_radioButton;
		/// <summary>
		/// Index of the checked button, kept within 0..9; it starts at 0, so the first tick checks
		/// index 1.
		/// </summary>
		private int           m_nPos;
		/// <summary>
		/// Step added on each tick, either +1 or -1.
		/// </summary>
		private int           m_nAdd = 1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label m_ctrlTextLabel;

		public CWaitingForm(string a_strText)
		{
			InitializeComponent();

			m_ctrlTextLabel.Text = a_strText;

			m_radioButton = new RadioButton[]{radioButton1, radioButton2, radioButton3, radioButton4, 
												 radioButton5, radioButton6, radioButton7, radioButton8, 
												 radioButton9, radioButton10 };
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
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CWaitingForm));
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.radioButton5 = new System.Windows.Forms.RadioButton();
			this.radioButton6 = new System.Windows.Forms.RadioButton();
			this.radioButton7 = new System.Windows.Forms.RadioButton();
			this.radioButton8 = new System.Windows.Forms.RadioButton();
			this.radioButton9 = new System.Windows.Forms.RadioButton();
			this.radioButton10 = new System.Windows.Forms.RadioButton();
			this.m_ctrlTimer = new System.Windows.Forms.Timer(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_ctrlTextLabel = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButton1
			// 
			this.radioButton1.BackColor = System.Drawing.Color.Transparent;
			this.radioButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton1.ForeColor = System.Drawing.Color.Green;
			this.radioButton1.Location = new System.Drawing.Point(20, 44);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(16, 24);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.UseVisualStyleBackColor = false;
			// 
			// radioButton2
			// 
			this.radioButton2.BackColor = System.Drawing.Color.Transparent;
			this.radioButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton2.ForeColor = System.Drawing.Color.Green;
			this.radioButton2.Location = new System.Drawing.Point(44, 44);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(16, 24);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.UseVisualStyleBackColor = false;
			// 
			// radioButton3
			// 
			this.radioButton3.BackColor = System.Drawing.Color.Transparent;
			this.radioButton3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton3.ForeColor = System.Drawing.Color.Green;
			this.radioButton3.Location = new System.Drawing.Point(68, 44);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(16, 24);
			this.radioButton3.TabIndex = 2;
			this.radioButton3.UseVisualStyleBackColor = false;
			// 
			// radioButton4
			// 
			this.radioButton4.BackColor = System.Drawing.Color.Transparent;
			this.radioButton4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton4.ForeColor = System.Drawing.Color.Green;
			this.radioButton4.Location = new System.Drawing.Point(92, 44);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new System.Drawing.Size(16, 24);
			this.radioButton4.TabIndex = 3;
			this.radioButton4.UseVisualStyleBackColor = false;
			// 
			// radioButton5
			// 
			this.radioButton5.BackColor = System.Drawing.Color.Transparent;
			this.radioButton5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton5.ForeColor = System.Drawing.Color.Green;
			this.radioButton5.Location = new System.Drawing.Point(116, 44);
			this.radioButton5.Name = "radioButton5";
			this.radioButton5.Size = new System.Drawing.Size(16, 24);
			this.radioButton5.TabIndex = 4;
			this.radioButton5.UseVisualStyleBackColor = false;
			// 
			// radioButton6
			// 
			this.radioButton6.BackColor = System.Drawing.Color.Transparent;
			this.radioButton6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton6.ForeColor = System.Drawing.Color.Green;
			this.radioButton6.Location = new System.Drawing.Point(140, 44);
			this.radioButton6.Name = "radioButton6";
			this.radioButton6.Size = new System.Drawing.Size(16, 24);
			this.radioButton6.TabIndex = 5;
			this.radioButton6.UseVisualStyleBackColor = false;
			// 
			// radioButton7
			// 
			this.radioButton7.BackColor = System.Drawing.Color.Transparent;
			this.radioButton7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton7.ForeColor = System.Drawing.Color.Green;
			this.radioButton7.Location = new System.Drawing.Point(164, 44);
			this.radioButton7.Name = "radioButton7";
			this.radioButton7.Size = new System.Drawing.Size(16, 24);
			this.radioButton7.TabIndex = 6;
			this.radioButton7.UseVisualStyleBackColor = false;
			// 
			// radioButton8
			// 
			this.radioButton8.BackColor = System.Drawing.Color.Transparent;
			this.radioButton8.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton8.ForeColor = System.Drawing.Color.Green;
			this.radioButton8.Location = new System.Drawing.Point(188, 44);
			this.radioButton8.Name = "radioButton8";
			this.radioButton8.Size = new System.Drawing.Size(16, 24);
			this.radioButton8.TabIndex = 7;
			this.radioButton8.UseVisualStyleBackColor = false;
			// 
			// radioButton9
			// 
			this.radioButton9.BackColor = System.Drawing.Color.Transparent;
			this.radioButton9.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton9.ForeColor = System.Drawing.Color.Green;
			this.radioButton9.Location = new System.Drawing.Point(212, 44);
			this.radioButton9.Name = "radioButton9";
			this.radioButton9.Size = new System.Drawing.Size(16, 24);
			this.radioButton9.TabIndex = 8;
			this.radioButton9.UseVisualStyleBackColor = false;
			// 
			// radioButton10
			// 
			this.radioButton10.BackColor = System.Drawing.Color.Transparent;
			this.radioButton10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButton10.ForeColor = System.Drawing.Color.Green;
			this.radioButton10.Location = new System.Drawing.Point(236, 44);
			this.radioButton10.Name = "radioButton10";
			this.radioButton10.Size = new System.Drawing.Size(16, 24);
			this.radioButton10.TabIndex = 9;
			this.radioButton10.UseVisualStyleBackColor = false;
			// 
			// m_ctrlTimer
			// 
			this.m_ctrlTimer.Enabled = true;
			this.m_ctrlTimer.Interval = 150;
			this.m_ctrlTimer.Tick += new System.EventHandler(this.m_ctrlTimer_Tick);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(227)))), ((int)(((byte)(218)))));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.m_ctrlTextLabel);
			this.panel1.Controls.Add(this.radioButton5);
			this.panel1.Controls.Add(this.radioButton10);
			this.panel1.Controls.Add(this.radioButton1);
			this.panel1.Controls.Add(this.radioButton8);
			this.panel1.Controls.Add(this.radioButton2);
			this.panel1.Controls.Add(this.radioButton4);
			this.panel1.Controls.Add(this.radioButton7);
			this.panel1.Controls.Add(this.radioButton6);
			this.panel1.Controls.Add(this.radioButton3);
			this.panel1.Controls.Add(this.radioButton9);
			this.panel1.Location = new System.Drawing.Point(12, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(272, 72);
			this.panel1.TabIndex = 10;
			// 
			// m_ctrlTextLabel
			// 
			this.m_ctrlTextLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_ctrlTextLabel.Location = new System.Drawing.Point(6, 4);
			this.m_ctrlTextLabel.Name = "m_ctrlTextLabel";
			this.m_ctrlTextLabel.Size = new System.Drawing.Size(256, 43);
			this.m_ctrlTextLabel.TabIndex = 10;
			this.m_ctrlTextLabel.Text = "Installing...";
			this.m_ctrlTextLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// CWaitingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ClientSize = new System.Drawing.Size(430, 96);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CWaitingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CWaitingForm";
			this.TopMost = true;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.CWaitingForm_Paint);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		private void CWaitingForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The form has no border style of its own, so the border is drawn over its full size.
			ControlPaint.DrawBorder3D(e.Graphics, 0, 0, Width, Height, System.Windows.Forms.Border3DStyle.Raised);
		}

		private void m_ctrlTimer_Tick(object sender, System.EventArgs e)
		{
			m_nPos += m_nAdd;

			// From 9 moving up, the position becomes 10, so it is set to 8 and the step turns to
			// -1. The end button is therefore never shown on two ticks in a row, and the same
			// holds at 0.
			if(m_nPos > 9)
			{
				m_nAdd = -1;
				m_nPos = 8;
			}

			if(m_nPos < 0)
			{
				m_nAdd = 1;
				m_nPos = 1;
			}

			// Setting Checked on every button leaves only the one at m_nPos checked.
			for(int i =0; i < m_radioButton.Length; i++) 
			{
				m_radioButton[i].Checked = (i == m_nPos);
			}
		}

	}
}
