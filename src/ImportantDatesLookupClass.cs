using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.Shared.Collections;
using Act.UI.Core;


namespace _welvoDor
    {
    public class ImportantDatesLookupClass
        {
        public ImportantDatesLookupClass()
            {
            }
        public static void ImportantDatesLookup(Act.UI.ActApplication ActApp)
            {
            // The form is shown as a dialog and released when it is closed.
            A4AImportantDates frmImptDates = new A4AImportantDates();
            frmImptDates.ShowDialog();
            frmImptDates.Dispose();
            }
        } // end class
    } // end namespace
