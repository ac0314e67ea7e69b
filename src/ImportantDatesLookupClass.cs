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
            // The form is only constructed here. It is never shown or stored, so this method has
            // no visible effect.
            A4AImportantDates frmImptDates = new A4AImportantDates();
            }
        } // end class
    } // end namespace
