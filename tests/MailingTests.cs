/*
 * Tests the plug-in's preferred mailing address handling: the five "New PreferredAddressButton"
 * radio buttons, the global update menu command and the spouse-name fields' leave handling. Tests
 * set values on the current contact, the file's first row, through Host.Set, and answer the
 * confirmation box with an Expect. They then check both the contact's values and what reached the
 * saved file. The class shares one Host and Dispose only stops Expects, so each test first sets
 * the values it relies on.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace welvoDor.Tests
{
    public class MailingTests : IClassFixture<Host>, IDisposable
    {
        private const string MailName = "CUST_ContactsTable1_053316.CUST_1MailName_032131078";
        private const string MailUpdate = "CUST_ContactsTable1_053316.CUST_1MailUpdate_032158406";
        private const string Line1 = "TBL_CONTACT.MAILADDRESS_LINE1";
        private const string City = "TBL_CONTACT.MAILADDRESS_CITY";
        private const string Label = "CUST_ContactsTable1_053316.CUST_1MailAddressLabel_032145593";
        private const string Preference = "CUST_ContactsTable2_043854.CUST_1mailpreference_012613263";
        private const string Spouse = "TBL_CONTACT.SPOUSENAME";
        private const string SpouseMiddle = "TBL_CONTACT.CUST_SpouseMiddleName_110910295";
        private const string SpouseLast = "TBL_CONTACT.CUST_SpouseLastName_095746096";
        private const string Salutation = "CUST_ContactsTable2_043854.CUST_1SalutationSpouse_025449013";

        private Host h;
        public MailingTests(Host h) { this.h = h; }
        public void Dispose() { Ui.Run(delegate () { Expect.StopAll(); }); }

        /// <summary>
        /// The buttons are named by number. The tests show button 1 selects H and button 5 selects
        /// X.
        /// </summary>
        private void Click(int button)
        {
            ((RadioButton)h.Named("New PreferredAddressButton" + button)).PerformClick();
        }

        [Fact]
        public void HomeButton_Yes_FillsAndSavesTheMailingAddressAndLabel()
        {
            Ui.Run(delegate ()
            {
                // The flag must be false for the button to ask. With true, no box appears, as the
                // test further down shows.
                h.Set(MailUpdate, false);
                Expect ask = Expect.Box("You have changed the Preferred Mail Address selection to H.  Update Preferred Mail Address?", DialogResult.Yes);
                Click(1);
                Assert.True(ask.Done);
                Assert.Equal("John Smith", h.Get(MailName));
                Assert.Equal("12 Oak St", h.Get(Line1));
                // Read from the file, to show the change was saved and not just set on the
                // contact.
                Assert.Equal("Springfield", h.Saved(0, City));
                // The label is the name, the street, "city, state  zip" with two spaces before the
                // zip, and the country, each line ended by \r\n.
                Assert.Equal("John Smith\r\n12 Oak St\r\nSpringfield, IL  62701\r\nUSA\r\n", h.Get(Label));
                Assert.Equal("H", h.Get(Preference));
                // The on-screen field's second child shows the new value, so the view is refreshed
                // as well.
                Assert.Equal("12 Oak St", h.Field(Line1).Controls[1].Text);
            });
        }

        [Fact]
        public void ClearButton_Yes_EmptiesTheMailingFieldsAndSetsX()
        {
            Ui.Run(delegate ()
            {
                h.Set(MailUpdate, false);
                h.Set(MailName, "Old Name");
                h.Set(Line1, "Old St");
                h.Set(Label, "Old label");
                Expect ask = Expect.Box("You have changed the Preferred Mail Address selection to X.", DialogResult.Yes);
                Click(5);
                Assert.True(ask.Done);
                Assert.Null(h.Get(MailName));
                Assert.Null(h.Get(Line1));
                Assert.Null(h.Get(Label));
                // Checked in the file, so the X preference was both set and saved.
                Assert.Equal("X", h.Saved(0, Preference));
            });
        }

        [Fact]
        public void PreferredButton_AnsweredNo_OrFlagTrue_ChangesNothing()
        {
            Ui.Run(delegate ()
            {
                h.Set(MailUpdate, false);
                h.Set(Line1, "Old St");
                Expect no = Expect.Box("You have changed", DialogResult.No);
                Click(2);
                Assert.True(no.Done);
                Assert.Equal("Old St", h.Get(Line1));

                h.Set(MailUpdate, true);
                // An empty start answers any box. A modal box would have been answered before
                // PerformClick returned, so Done still being false means no box was shown.
                Expect none = Expect.Box("", DialogResult.No);
                Click(3);
                Assert.False(none.Done);
                Assert.Equal("Old St", h.Get(Line1));
            });
        }

        [Fact]
        public void GlobalMailingUpdate_AppliesEachStoredPreference_UnlessTheFlagIsTrue()
        {
            Ui.Run(delegate ()
            {
                h.Set(MailUpdate, false);
                // Only the current contact's stored preference is changed, to H. The other rows
                // keep W, an empty preference with a True flag, and X.
                h.Set(Preference, "H");
                Expect done = Expect.Box("Global preferred mailing address update complete.", DialogResult.OK);
                h.Menu("Update preferred mailing address").PerformClick();
                Assert.True(done.Done);
                Assert.Equal("12 Oak St", h.Saved(0, Line1));
                // Work: the company, then the business lines
                Assert.Equal("Ann Goldsmith", h.Saved(1, MailName));
                Assert.Equal("Birch Bakery", h.Saved(1, Line1));
                Assert.Equal("22 Pine Ave", h.Saved(1, "TBL_CONTACT.MAILADDRESS_LINE2"));
                // flag True: left as it was
                Assert.Equal("", h.Saved(2, Line1));
                // The fourth row's X preference is still there after the update.
                Assert.Equal("X", h.Saved(3, Preference));

                // an empty list: nothing to update, and still the message
                h.App.ApplicationState.SetCurrentContactList(h.App.ActFramework.Contacts.GetContactsByID(null, new Guid[0], null), null, false);
                done = Expect.Box("Global preferred mailing address update complete.", DialogResult.OK);
                h.Menu("Update preferred mailing address").PerformClick();
                Assert.True(done.Done);
                // Restores the whole list, so later tests in this class see all four contacts
                // again.
                h.App.ApplicationState.SetCurrentContactList(h.All, h.All, false);
            });
        }

        [Fact]
        public void LeavingSpouseNames_KeepsSpouseLastNameAndSalutationInStep()
        {
            Ui.Run(delegate ()
            {
                h.Set(SpouseLast, null);
                h.Set(Salutation, null);
                // With the spouse last name and salutation cleared, leaving the spouse name fills
                // the last name with Smith, which matches the contact's last name, and fills the
                // salutation with the spouse name.
                h.Type(Spouse, "Maria");
                Assert.Equal("Smith", h.Get(SpouseLast));
                Assert.Equal("Maria", h.Get(Salutation));

                // a spouse last name already there is kept
                h.Set(SpouseLast, "Brown");
                h.Type(Spouse, "Marie");
                Assert.Equal("Brown", h.Get(SpouseLast));

                h.Set(SpouseMiddle, "Ann");
                // Emptying the spouse last name clears the spouse's first and middle names. The
                // file then holds empty values for the spouse name and the salutation.
                h.Type(SpouseLast, "");
                Assert.Null(h.Get(Spouse));
                Assert.Null(h.Get(SpouseMiddle));
                Assert.Equal("", h.Saved(0, Salutation));
                Assert.Equal("", h.Saved(0, Spouse));
            });
        }
    }
}
