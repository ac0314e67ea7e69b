/*
 * Exercises two lookups from the plug-in's menu: a last-name lookup through RALVARIALookupForm and
 * a contains lookup through the ContainsText dialog for the focused field. Each test arms an
 * Expect that fills in and closes the dialog, clicks the menu item, and then compares the full
 * names in the current contact list. The class shares one Host, and Dispose stops leftover Expects
 * and restores the whole list after each test, so a test may narrow the list freely.
 */
using System;
using System.Windows.Forms;
using Act.Framework.Contacts;
using FormsClass;
using Xunit;

namespace welvoDor.Tests
{
    public class LookupTests : IClassFixture<Host>, IDisposable
    {
        private const string Policy1Type = "CUST_ContactsTable3_040854.CUST_1Policy1Type_042851218";
        private const string Policy2CV = "CUST_ContactsTable3_040854.CUST_1Policy2CV_115416234";

        private Host h;
        public LookupTests(Host h) { this.h = h; }

        // Every test starts from the whole database.
        public void Dispose()
        {
            Ui.Run(delegate ()
            {
                Expect.StopAll();
                // Sets the full list captured at logon back as the current list.
                h.App.ApplicationState.SetCurrentContactList(h.All, h.All, false);
            });
        }

        /// <summary>
        /// Returns the names in list order, so the assertions also check the order of the contacts.
        /// </summary>
        private string[] Names()
        {
            ContactList list = h.App.ApplicationState.CurrentContactList;
            string[] names = new string[list.Count];
            for (int i = 0; i < list.Count; i++) names[i] = list[i].FullName;
            return names;
        }

        /// <summary>
        /// The Expect is armed before the click because the form is modal. The label is checked
        /// while the form is still open.
        /// </summary>
        private void LastName(string text, DialogResult result)
        {
            Expect.Form<RALVARIALookupForm>(delegate (RALVARIALookupForm f)
            {
                Assert.Equal("Last Name or SpouseLastName", f.label1.Text);
                f.textBox1.Text = text;
                f.DialogResult = result;
            });
            h.Menu("Last name lookup").PerformClick();
        }

        /// <summary>
        /// The field's editor is focused first because the command works on the focused field.
        /// shown captures the dialog so the caller can inspect it after it has closed; it stays
        /// null if the dialog never opened.
        /// </summary>
        private ContainsText Contains(string field, string text)
        {
            ContainsText shown = null;
            ((TextBox)h.Field(field).Controls[0]).Focus();
            Expect.Form<ContainsText>(delegate (ContainsText f)
            {
                shown = f;
                f.comboBox1.Text = text;
                f.DialogResult = DialogResult.OK;
            });
            h.Menu("Contains lookup").PerformClick();
            return shown;
        }

        [Fact]
        public void LastNameLookup_FindsLastOrSpouseLastNameBeginningWithTheText()
        {
            Ui.Run(delegate ()
            {
                // "smi" matches John's last name Smith and Carl's spouse last name Smithers,
                // ignoring case. Ann Goldsmith contains "smi" but does not begin with it, so she
                // is left out.
                LastName("smi", DialogResult.OK);
                Assert.Equal(new[] { "John Smith", "Carl Jones" }, Names());
                // After the lookup, the first contact in the narrowed list becomes the current
                // one.
                Assert.Equal("John Smith", h.Current.FullName);
            });
        }

        [Fact]
        public void LastNameLookup_NoMatch_EmptyText_OrCancel_KeepsTheList()
        {
            Ui.Run(delegate ()
            {
                Expect box = Expect.Box("No contacts found that match the specified criteria", DialogResult.OK);
                // "zz" begins no last name, so the message appears. The empty text and the
                // cancelled dialog that follow also leave all four contacts in place.
                LastName("zz", DialogResult.OK);
                Assert.True(box.Done);
                LastName("", DialogResult.OK);
                LastName("smi", DialogResult.Cancel);
                Assert.Equal(4, Names().Length);
            });
        }

        [Fact]
        public void ContainsLookup_KeepsTheContactsWhoseFocusedFieldContainsTheText()
        {
            Ui.Run(delegate ()
            {
                // "BA" is found, ignoring case, in "Birch Bakery" and "Baker & Co" but not in
                // "Acme Tools".
                ContainsText f = Contains(Host.Company, "BA");
                Assert.Equal(ComboBoxStyle.Simple, f.comboBox1.DropDownStyle);
                Assert.Equal(new[] { "Ann Goldsmith", "Dora Baker" }, Names());
            });
        }

        [Fact]
        public void ContainsLookup_SearchesTheWholeFieldFamily()
        {
            Ui.Run(delegate ()
            {
                // Carl's matching value is his first policy's 2500, since his second policy value
                // is empty. This shows that the search spans the related policy fields and not
                // only the focused one.
                Contains(Policy2CV, "250");
                Assert.Equal(new[] { "Carl Jones" }, Names());
            });
        }

        [Fact]
        public void ContainsLookup_OffersThePickList()
        {
            Ui.Run(delegate ()
            {
                ContainsText f = Contains(Policy1Type, "term");
                // The combo box's DataSource holds the field's pick-list values in order. "term"
                // then finds Carl's "Term", ignoring case.
                Assert.Equal(new[] { "Whole Life", "Term", "Universal", "Annuity" }, ((System.Collections.ArrayList)f.comboBox1.DataSource).ToArray());
                Assert.Equal(new[] { "Carl Jones" }, Names());
            });
        }

        [Fact]
        public void ContainsLookup_NoMatch_OrNoFocusedField_ShowsItsMessage()
        {
            Ui.Run(delegate ()
            {
                Expect none = Expect.Box("No contacts found with specified search string in selected field.", DialogResult.OK);
                Contains(Host.Company, "zz");
                Assert.True(none.Done);

                // Focus moves to a button that is not a field, so the command refuses before it
                // opens its dialog.
                h.Named("NextContact").Focus();
                Expect select = Expect.Box("You must select a field first.", DialogResult.OK);
                Expect dialog = Expect.Form<ContainsText>(delegate (ContainsText f) { f.DialogResult = DialogResult.Cancel; });
                h.Menu("Contains lookup").PerformClick();
                Assert.True(select.Done);
                // The dialog Expect never matched and is still running; Dispose stops it.
                Assert.False(dialog.Done);
                Assert.Equal(4, Names().Length);
            });
        }
    }
}
