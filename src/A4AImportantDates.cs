/*
 * A form with no controls, titled Important dates, with a 292 by 266 client area; the
 * constructor's InitializeComponent call sets only that size, the font scaling base and the
 * caption.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace _welvoDor
{
	/// <summary>
	/// Important dates form; ImportantDatesLookupClass shows it as a dialog.
	/// </summary>
	public class A4AImportantDates : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public A4AImportantDates()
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
			// 
			// A4AImportantDates
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "A4AImportantDates";
			this.Text = "Important dates";
		}
	}
}
