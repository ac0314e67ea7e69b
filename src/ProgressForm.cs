/*
 * A small dialog centred on screen with a progress bar and a Cancel button. The button has no
 * DialogResult, so clicking it does not close the form; it only raises the public flag, and the
 * running loop that polls the flag decides when to stop.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace _welvoDor
{
	/// <summary>
	/// Progress of a global update. The callers step progressBar1 and hook button1; button1 also
	/// sets bAbort, which the mailing address update reads between contacts.
	/// </summary>
	public class ProgressForm : System.Windows.Forms.Form
	{
		public ProgressBar progressBar1;
		public Button button1;
		public bool bAbort = false;
		private System.ComponentModel.Container components = null;

		public ProgressForm()
		{
			InitializeComponent();
		}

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

		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(16, 16);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(264, 23);
			this.progressBar1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(110, 52);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			this.button1.Text = "Cancel";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// ProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 88);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "welvoDor";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The flag only goes one way, since nothing in this class sets bAbort back to false.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			bAbort = true;
		}
	}
}
