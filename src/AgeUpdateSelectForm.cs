/*
 * Modal dialog that asks which contacts a calculation should cover: the current contact, the
 * current lookup, or all contacts, with the current contact checked at start. Continue closes it
 * with OK and Cancel closes it with Cancel, also bound to Enter and Escape. The radio buttons are
 * public, so their Checked state can be read after it closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace _welvoDor
{
	public class AgeUpdateSelectForm : System.Windows.Forms.Form
	{
		public RadioButton radioButton1;
		public RadioButton radioButton2;
		public Button button1;
		public Button button2;
		public RadioButton radioButton3;
		private System.ComponentModel.Container components = null;

		public AgeUpdateSelectForm()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AgeUpdateSelectForm));
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radioButton1
			// 
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(80, 40);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(112, 24);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "Current contact";
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(80, 72);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(112, 24);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.Text = "Current lookup";
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButton3
			// 
			this.radioButton3.Location = new System.Drawing.Point(80, 104);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(112, 24);
			this.radioButton3.TabIndex = 2;
			this.radioButton3.Text = "All contacts";
			this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(104, 160);
			this.button1.Name = "button1";
			this.button1.TabIndex = 3;
			this.button1.Text = "&Continue";
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(184, 160);
			this.button2.Name = "button2";
			this.button2.TabIndex = 4;
			this.button2.Text = "C&ancel";
			// 
			// AgeUpdateSelectForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(272, 198);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.radioButton3);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AgeUpdateSelectForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select contacts for calculations";
			this.ResumeLayout(false);

		}

		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			if(radioButton2.Checked == true)
			{
				radioButton1.Checked = false;
				radioButton3.Checked = false;
			}
		}

		/// <summary>
		/// Each of the three handlers clears the other two buttons. Clearing them raises their own
		/// handlers, but those find their button unchecked and do nothing, so the calls do not
		/// loop.
		/// </summary>
		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			if(radioButton1.Checked == true)
			{
				radioButton2.Checked = false;
				radioButton3.Checked = false;
			}
		}

		private void radioButton3_CheckedChanged(object sender, EventArgs e)
		{
			if(radioButton3.Checked == true)
			{
				radioButton1.Checked = false;
				radioButton2.Checked = false;
			}
		}
	}
}
