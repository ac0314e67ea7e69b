/*
 * Builds a window holding a tab control with one scrollable tab page captioned Webinfo; the tab
 * control is anchored to all four edges, so it stretches as the form resizes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace _welvoDor
{
	/// <summary>
	/// Summary description for WebInfoTabForm.
	/// </summary>
	public class WebInfoTabForm : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TabPage tabWebInfoPage1;
		public System.Windows.Forms.TabControl tabWebControl1;
		public System.Windows.Forms.WebBrowser webBrowser1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The control fields stay null until InitializeComponent runs here.
		/// </summary>
		public WebInfoTabForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not during
			// finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base call still runs in both cases, so the form's own resources are always
			// released.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WebInfoTabForm));
			this.tabWebControl1 = new System.Windows.Forms.TabControl();
			this.tabWebInfoPage1 = new System.Windows.Forms.TabPage();
			this.tabWebControl1.SuspendLayout();
			this.tabWebInfoPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabWebControl1
			// 
			this.tabWebControl1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.tabWebControl1.Controls.Add(this.tabWebInfoPage1);
			this.tabWebControl1.Location = new System.Drawing.Point(0, 0);
			this.tabWebControl1.Name = "tabWebControl1";
			this.tabWebControl1.SelectedIndex = 0;
			this.tabWebControl1.Size = new System.Drawing.Size(1600, 896);
			this.tabWebControl1.TabIndex = 0;
			// 
			// tabWebInfoPage1
			// 
			this.tabWebInfoPage1.AutoScroll = true;
			this.tabWebInfoPage1.Location = new System.Drawing.Point(4, 22);
			this.tabWebInfoPage1.Name = "tabWebInfoPage1";
			this.tabWebInfoPage1.Size = new System.Drawing.Size(1592, 870);
			this.tabWebInfoPage1.TabIndex = 0;
			this.tabWebInfoPage1.Text = "Webinfo";
			// 
			// WebInfoTabForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1800, 894);
			this.Controls.Add(this.tabWebControl1);
			this.Name = "WebInfoTabForm";
			this.Text = "WebInfoTabForm";
			this.tabWebControl1.ResumeLayout(false);
			this.tabWebInfoPage1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
