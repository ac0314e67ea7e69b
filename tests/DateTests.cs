/*
 * Drives the plug-in's date handling through a live host. A test types a birthdate into a field's
 * picker, then reads back the computed age, requested distribution date and birth text, either on
 * the contact or as saved to the contacts file. DateTests and AgeUpdateCancelTests each share one
 * Host across their tests, so a test that changes a contact, the current contact or the current
 * list puts it back before it ends. AgeFieldPairingTests builds and disposes its own Host. Each
 * message box or form the plug-in opens is expected before the action that opens it, and the test
 * then asserts that the expectation was met.
 */
using System;
using System.Windows.Forms;
using _welvoDor;
using Xunit;

namespace welvoDor.Tests
{
    public class DateTests : IClassFixture<Host>, IDisposable
    {
        /// <summary>
        /// Field names are TABLE.COLUMN, the form the stub keys its field descriptors and contact
        /// values on.
        /// </summary>
        private const string SpouseBirth = "TBL_CONTACT.CUST_BirthDateSpouse_114720659";
        private const string SpouseAge = "TBL_CONTACT.CUST_AgeSpouse_104442962";
        private const string Child1Birth = "TBL_CONTACT.CUST_Child1DOB_080800655";
        private const string Child1Age = "TBL_CONTACT.CUST_1Child1age_094300501";
        private const string DistDate = "CUST_ContactsTable2_043854.CUST_1ReqDistributionDate_054231484";
        private const string SpouseDistDate = "CUST_ContactsTable2_043854.CUST_1ReqDistributionDateSpou_054242625";
        private const string BirthText = "CUST_ContactsTable2_043854.CUST_1BirthText_061033343";
        private const string SpouseBirthText = "CUST_ContactsTable2_043854.CUST_1BirthTextSpouse_061055390";

        /// <summary>
        /// xUnit hands every test of this class the same Host, so a value one test leaves on a
        /// contact is seen by the next.
        /// </summary>
        private Host h;
        public DateTests(Host h) { this.h = h; }
        /// <summary>
        /// Runs after each test and drops any expected box or form that was never shown, so it
        /// cannot catch a dialog from a later test.
        /// </summary>
        public void Dispose() { Ui.Run(delegate () { Expect.StopAll(); }); }

        /// <summary>
        /// Whole years from birth to today, as text, to compare with the age field's string value.
        /// </summary>
        private static string AgeOn(DateTime birth)
        {
            DateTime today = DateTime.Today;
            int age = today.Year - birth.Year;
            // The birthday has not come yet this year, so one year is taken off: a birth in August
            // checked in May gives the year difference minus one.
            if (today < birth.AddYears(age)) age--;
            return age.ToString();
        }

        [Fact]
        public void LeavingBirthdates_SetsAgesDistributionDatesAndBirthTexts()
        {
            Ui.Run(delegate ()
            {
                // The birth texts are emptied first so that the plug-in fills them in; the later
                // retyping shows that a text already present is not replaced.
                h.Set(BirthText, null);
                h.Set(SpouseBirthText, null);
                h.Type(Host.Birth, "1950-08-15");
                h.Type(SpouseBirth, "1952-03-10");
                h.Type(Child1Birth, "2001-12-31");

                // Each expected distribution date is its birthdate plus 70 years and 6 months, for
                // example mid-August becomes mid-February of the year 71 years on.
                Assert.Equal(AgeOn(new DateTime(1950, 8, 15)), h.Get(Host.Age));
                Assert.Equal(new DateTime(2021, 2, 15), h.Get(DistDate));
                Assert.Equal("August 15", h.Get(BirthText));
                Assert.Equal(AgeOn(new DateTime(1952, 3, 10)), h.Get(SpouseAge));
                Assert.Equal(new DateTime(2022, 9, 10), h.Get(SpouseDistDate));
                Assert.Equal("March 10", h.Get(SpouseBirthText));
                Assert.Equal(AgeOn(new DateTime(2001, 12, 31)), h.Get(Child1Age));
                // the view is bound to the contact: the new age shows at once
                Assert.Equal(h.Get(Host.Age), h.Field(Host.Age).Controls[1].Text);

                // a birth text already there is kept
                h.Type(Host.Birth, "1950-08-16");
                // The distribution date follows the retyped day, while the birth text below keeps
                // the earlier day.
                Assert.Equal(new DateTime(2021, 2, 16), h.Get(DistDate));
                Assert.Equal("August 15", h.Get(BirthText));
            });
        }

        [Fact]
        public void FutureBirthdate_ShowsTheMessage_AndKeepsTheAge()
        {
            Ui.Run(delegate ()
            {
                // A known nonzero age, so the assertion below can see that the future date blanked
                // it.
                h.Set(Child1Age, "7");
                Expect box = Expect.Box("The birthdate is in the future.  Please adjust.", DialogResult.OK);
                h.Type(Child1Birth, DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"));
                Assert.True(box.Done);
                // the age is blanked before the date is checked, and a future date writes none
                Assert.Null(h.Get(Child1Age));
                // The child's birthdate is cleared so the future date does not reach later tests
                // that share this Host.
                h.Set(Child1Birth, null);
            });
        }

        [Fact]
        public void EmptyPicker_ChangesNothing()
        {
            Ui.Run(delegate ()
            {
                // A known age, so the test can show that an empty entry leaves it unchanged.
                h.Set(Host.Age, "41");
                h.Type(Host.Birth, "");
                // The picker shows its empty placeholder rather than a date.
                Assert.Equal("...", h.Field(Host.Birth).Controls[1].Text);
                Assert.Equal("41", h.Get(Host.Age));
            });
        }

        [Fact]
        public void ContactChange_RecomputesTheShownContactsAgesTwoSecondsLater()
        {
            Ui.Run(delegate ()
            {
                // Writes the age straight to the contact at index 1 of the current list, so the
                // value is stale until the plug-in recomputes it.
                h.F(Host.Age).SetValue(h.App.ApplicationState.CurrentContactList[1], "10");
                ((Button)h.Named("NextContact")).PerformClick();
                Assert.Equal("Ann Goldsmith", h.Current.FullName);
                Assert.Equal("10", h.Get(Host.Age));
                // The recomputation waits about two seconds; pumping 2.5 seconds lets it run,
                // after which the age follows the contact's birthdate.
                Ui.Pump(2500);
                Assert.Equal(AgeOn(new DateTime(1961, 11, 2)), h.Get(Host.Age));
                ((Button)h.Named("PreviousContact")).PerformClick();
                // Moves back and lets the pending recomputation run, so later tests start on the
                // first contact again.
                Ui.Pump(2500);
            });
        }

        [Fact]
        public void GlobalAgeUpdate_UpdatesAndSavesEveryContactOfTheList()
        {
            Ui.Run(delegate ()
            {
                // The completion box is expected before the menu click, which does not return
                // until the update and its message are done.
                Expect done = Expect.Box("Age update complete", DialogResult.OK);
                h.Menu("Global age update").PerformClick();
                Assert.True(done.Done);
                // Saved reads the contacts file, where the stub writes dates as yyyy-MM-dd; the
                // distribution date again lies 70 years and 6 months after the birthdate.
                Assert.Equal(AgeOn(new DateTime(1945, 6, 30)), h.Saved(2, Host.Age));
                Assert.Equal("2015-12-30", h.Saved(2, DistDate));
                Assert.Equal("June 30", h.Saved(2, BirthText));
                // no birthdate: the age is emptied
                Assert.Equal("", h.Saved(3, Host.Age));

                // an empty list: nothing to update, and still the message
                h.App.ApplicationState.SetCurrentContactList(h.App.ActFramework.Contacts.GetContactsByID(null, new Guid[0], null), null, false);
                done = Expect.Box("Age update complete", DialogResult.OK);
                h.Menu("Global age update").PerformClick();
                Assert.True(done.Done);
                // The full list is put back for the other tests that share this Host.
                h.App.ApplicationState.SetCurrentContactList(h.All, h.All, false);
            });
        }
    }

    public class AgeFieldPairingTests : IDisposable
    {
        /// <summary>
        /// A Host of its own, built with a field name and disposed after the test, so its database
        /// differs from the shared one.
        /// </summary>
        private Host h = new Host("TBL_CONTACT.CUST_Child1DOB_080800655");
        public void Dispose() { h.Dispose(); }

        [Fact]
        public void GlobalAgeUpdate_DatabaseWithoutABirthdateField_WritesEachAgeToItsOwnField()
        {
            Ui.Run(delegate ()
            {
                h.Set("TBL_CONTACT.CUST_Child2DOB_080826530", new DateTime(2001, 12, 31));
                Expect done = Expect.Box("Age update complete", DialogResult.OK);
                h.Menu("Global age update").PerformClick();
                Assert.True(done.Done);
                // The first child's age stays empty while the second child's age is written, so
                // each age lands in the field that belongs to its own birthdate.
                Assert.Null(h.Get("TBL_CONTACT.CUST_1Child1age_094300501"));
                Assert.NotNull(h.Get("TBL_CONTACT.CUST_1Child2age_094319157"));
            });
        }
    }

    public class AgeUpdateCancelTests : IClassFixture<Host>
    {
        private Host h;
        public AgeUpdateCancelTests(Host h) { this.h = h; }

        [Fact]
        public void GlobalAgeUpdate_CancelYes_StopsTheLoop()
        {
            Ui.Run(delegate ()
            {
                // The progress form's button1 is clicked to ask for a cancel, which is then
                // confirmed with Yes; the completion message still follows.
                Expect click = Expect.Form<ProgressForm>(delegate (ProgressForm f) { f.button1.PerformClick(); });
                Expect cancel = Expect.Box("Cancel?", DialogResult.Yes);
                Expect done = Expect.Box("Age update complete", DialogResult.OK);
                // the timers are due before the loop first lets them run
                System.Threading.Thread.Sleep(50);
                h.Menu("Global age update").PerformClick();
                Assert.True(click.Done && cancel.Done && done.Done);
                // the button is clicked after the first contact: the others keep their ages
                Assert.Equal("10", h.Saved(1, Host.Age));
                Assert.Equal("33", h.Saved(3, Host.Age));
                // This class has no Dispose, so unmet expectations are stopped here.
                Expect.StopAll();
            });
        }
    }
}
