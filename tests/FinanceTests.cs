/*
 * Tests the plug-in's financial totals, the clearing of a policy's fields, the reloading of a
 * changed layout and two of its forms through a Host. TotalsTests starts a fresh Host for each
 * test, after one Host that is opened and disposed at once. PolicyAndLayoutTests shares one Host
 * across its tests and stops any unmet expectation after each one. As in the date tests, each
 * expected message box or form is set up before the action that shows it. Results are read from
 * the live contact or from the saved contacts file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Act.UI.PickList;
using _welvoDor;
using Xunit;

namespace welvoDor.Tests
{
    /// <summary>Logs on twice in one process, as a second opening of the plug-in does.</summary>
    public class TotalsTests : IDisposable
    {
        /// <summary>
        /// The six fields added into the total assets.
        /// </summary>
        private static readonly string[] Assets = { "TBL_CONTACT.CUST_1BondsAmt_074449375", "CUST_ContactsTable3_040854.CUST_1Cash_083556525",
            "CUST_ContactsTable2_043854.CUST_1RealEstate_053715421", "CUST_ContactsTable2_043854.CUST_1StocksAmt_061251171",
            "CUST_ContactsTable1_053316.CUST_1MutualFundAmt_043607046", "CUST_ContactsTable2_043854.CUST_1OtherAssets_044619640" };
        /// <summary>
        /// The four fields added into the total liabilities.
        /// </summary>
        private static readonly string[] Liabilities = { "CUST_ContactsTable1_053316.CUST_1Mortgages_043528125",
            "CUST_ContactsTable1_053316.CUST_1CreditCards_084353093", "CUST_ContactsTable1_053316.CUST_1Loans_032027531",
            "CUST_ContactsTable2_043854.CUST_1OtherLiabilities_044701312" };
        private const string Annuities = "TBL_CONTACT.CUST_AnnuitiesandIns_054926234";
        private const string TotalIns = "CUST_ContactsTable2_043854.CUST_1Totalins_062306453";
        private const string TotalAssets = "CUST_ContactsTable2_043854.CUST_1Totalassets_062143687";
        private const string TotalLiab = "CUST_ContactsTable2_043854.CUST_1Totalliab_062325312";
        private const string NetWorth = "CUST_ContactsTable1_053316.CUST_1Networth_043738000";

        private Host h;

        /// <summary>
        /// xUnit builds this class anew for each test, so each test opens the host twice and gets a
        /// fresh database.
        /// </summary>
        public TotalsTests()
        {
            new Host().Dispose();
            h = new Host();
        }

        public void Dispose() { h.Dispose(); }

        private void Calculate()
        {
            // Registers the finish message, clicks the menu item, and asserts that the message was
            // shown.
            Expect done = Expect.Box("Finished calculations", DialogResult.OK);
            h.Menu("Calculate financial totals").PerformClick();
            Assert.True(done.Done);
        }

        [Fact]
        public void FinancialTotals_AddPoliciesAssetsAndLiabilities_AndSave()
        {
            Ui.Run(delegate ()
            {
                // The assets get 100 through 600, summing to 2100; the liabilities get 1000
                // through 4000, summing to 10000.
                for (int i = 0; i < Assets.Length; i++) h.Set(Assets[i], (i + 1) * 100m);
                for (int i = 0; i < Liabilities.Length; i++) h.Set(Liabilities[i], (i + 1) * 1000m);
                Calculate();
                // The policy values in the data add up to 8000, and the calculation also writes
                // that total into the annuities field.
                Assert.Equal(8000m, h.Get(TotalIns));
                Assert.Equal(8000m, h.Get(Annuities));
                // 2100 from the asset fields plus the 8000 insurance total gives 10100.
                Assert.Equal(10100m, h.Get(TotalAssets));
                Assert.Equal(10000m, h.Get(TotalLiab));
                // Net worth is 10100 minus 10000, saved as the invariant text "100".
                Assert.Equal("100", h.Saved(0, NetWorth));
            });
        }

        [Fact]
        public void FinancialTotals_CountBlankFieldsAsZero()
        {
            Ui.Run(delegate ()
            {
                Calculate();
                // With every asset and liability field blank, only the 8000 insurance total
                // remains, so net worth equals it.
                Assert.Equal(8000m, h.Get(TotalAssets));
                Assert.Equal(0m, h.Get(TotalLiab));
                Assert.Equal(8000m, h.Get(NetWorth));
            });
        }
    }

    public class PolicyAndLayoutTests : IClassFixture<Host>, IDisposable
    {
        private const string Policy1 = "CUST_ContactsTable2_043854.CUST_1Policy1_122918247";
        private const string Policy1Type = "CUST_ContactsTable3_040854.CUST_1Policy1Type_042851218";
        private const string Policy1CV = "CUST_ContactsTable3_040854.CUST_1Policy1CV_115345015";

        private Host h;
        public PolicyAndLayoutTests(Host h) { this.h = h; }
        public void Dispose() { Ui.Run(delegate () { Expect.StopAll(); }); }

        [Fact]
        public void ClearEm_Yes_EmptiesThePolicy_No_KeepsIt()
        {
            Ui.Run(delegate ()
            {
                // Shows the first contact, whose policy fields the steps below change and then
                // read back.
                h.App.UIContactManager.ShowContact(h.All[0]);
                h.Set(Policy1CV, 5000m);
                h.Set(Policy1Type, "Term");
                // Empties the policy number, the situation ClearEm asks about.
                h.Set(Policy1, null);
                Expect no = Expect.Box("You've deleted the value from a policy number field.", DialogResult.No);
                ClearPolicyRecordClass1.ClearEm(h.F(Policy1), 1, h.App);
                Assert.True(no.Done);
                // Answering No leaves the cash value in place.
                Assert.Equal(5000m, h.Get(Policy1CV));

                Expect yes = Expect.Box("You've deleted the value from a policy number field.", DialogResult.Yes);
                ClearPolicyRecordClass1.ClearEm(h.F(Policy1), 1, h.App);
                Assert.True(yes.Done);
                Assert.Null(h.Get(Policy1CV));
                // After Yes the policy type is cleared and saved, and the stub writes the empty
                // value as "".
                Assert.Equal("", h.Saved(0, Policy1Type));
            });
        }

        [Fact]
        public void LayoutChange_AddsTheTabAgain_HooksTheNewControls_AndKeepsTheContact()
        {
            string layout = Path.Combine(Path.GetTempPath(), "welvoDor-layout.tsv");
            // Each tab-separated row names a field to place, and the radio row adds a
            // preferred-address button with its label.
            File.WriteAllText(layout, "field\t" + Host.Birth + "\nfield\t" + Host.Age + "\nfield\tTBL_CONTACT.MAILADDRESS_LINE1\n"
                + "field\t" + Host.Company + "\nradio\tNew PreferredAddressButton1\tHome\n");
            Ui.Run(delegate ()
            {
                ((Button)h.Named("NextContact")).PerformClick();
                ((Button)h.Named("NextContact")).PerformClick();
                // Kept so the test can show that the layout change replaces the field's control.
                NuPicklistControl old = h.Field(Host.Birth);
                h.App.ApplicationState.ChangeLayout(layout);
                // Lets the plug-in's delayed work after the layout change run.
                Ui.Pump(2500);
                Assert.NotSame(old, h.Field(Host.Birth));
                Assert.Equal("Carl Jones", h.Current.FullName);
                // The plug-in's tab is again the first page of the view's tab control.
                TabControl tabs = (TabControl)h.App.CurrentView.Controls[1];
                Assert.Equal("Webinfo", tabs.TabPages[0].Text);

                // Typing a birthdate into the new picker fills the age again, which shows that the
                // new controls are hooked.
                h.Set(Host.Age, null);
                h.Type(Host.Birth, "1961-11-02");
                Assert.NotNull(h.Get(Host.Age));

                // Clears the mail-update flag so that clicking the radio button asks about the
                // change; answering Yes copies the home address into the mail address.
                h.Set("CUST_ContactsTable1_053316.CUST_1MailUpdate_032158406", false);
                Expect ask = Expect.Box("You have changed the Preferred Mail Address selection to H.", DialogResult.Yes);
                ((RadioButton)h.Named("New PreferredAddressButton1")).PerformClick();
                Assert.True(ask.Done);
                Assert.Equal("3 Lake Dr", h.Get("TBL_CONTACT.MAILADDRESS_LINE1"));
            });
            File.Delete(layout);
        }

        [Fact]
        public void AgeUpdateSelectForm_KeepsOneChoice_AndContinueReturnsOK()
        {
            Ui.Run(delegate ()
            {
                AgeUpdateSelectForm f = new AgeUpdateSelectForm();
                Assert.NotNull(f.Icon);
                // The three radio buttons form one group, so checking one clears the others.
                f.radioButton3.Checked = true;
                Assert.False(f.radioButton1.Checked || f.radioButton2.Checked);
                // The expectation clicks the button once the dialog shows: button1 closes it with
                // OK and button2 with Cancel, and the same form can be shown twice.
                Expect.Form<AgeUpdateSelectForm>(delegate (AgeUpdateSelectForm shown) { shown.button1.PerformClick(); });
                Assert.Equal(DialogResult.OK, f.ShowDialog());
                Expect.Form<AgeUpdateSelectForm>(delegate (AgeUpdateSelectForm shown) { shown.button2.PerformClick(); });
                Assert.Equal(DialogResult.Cancel, f.ShowDialog());
                f.Dispose();
            });
        }

        [Fact]
        public void ImportantDates_Run_AndConvertLinesIntoArray_ReturnsTheLinesAndClosesTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "welvoDor-lines.txt");
            File.WriteAllText(file, "first\nsecond\n");
            Ui.Run(delegate ()
            {
                // The important-dates form is closed at once by setting its DialogResult.
                Expect shown = Expect.Form<A4AImportantDates>(delegate (A4AImportantDates f) { f.DialogResult = DialogResult.Cancel; });
                ImportantDatesLookupClass.ImportantDatesLookup(h.App);
                Assert.True(shown.Done);
            });
            Assert.Equal(new[] { "first", "second" }, AdvisorsPlugin.convertLinesIntoArray(file));
            // An exclusive open throws if convertLinesIntoArray left the file open, so succeeding
            // here shows that it closed the file.
            new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Delete(file);
        }
    }
}
