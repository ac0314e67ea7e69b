/*
 * Checks the plug-in's lifecycle through the running UI: its menu placement and item count, a menu
 * command finishing with a message, the detail view's tab, the debug log and the effect of logoff,
 * unload and a second logon. LogonTests share one Host through an xUnit class fixture. LogoffTests
 * builds its own Host and tears it down inside the test, because it ends the plug-in's life
 * itself. MissingFieldsTests gets a fresh Host for each test with one field removed from the
 * fields and layout files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Act.Framework;
using Xunit;

namespace welvoDor.Tests
{
    /// <summary>
    /// One Host serves every test in this class, so no test here may leave it logged off.
    /// </summary>
    public class LogonTests : IClassFixture<Host>
    {
        private Host h;
        public LogonTests(Host h) { this.h = h; }

        [Fact]
        public void Logon_AddsTheMenuBeforeHelp_AndItsItemsRunTheirCommands()
        {
            Ui.Run(delegate ()
            {
                Assert.True(File.Exists(Path.Combine(ActEnvironment.UserApplicationDirectory, "A4ADebug.txt")));
                ToolStripItemCollection items = h.App.MainMenuStrip.Items;
                // The plug-in's menu must sit between File and Help. Each text includes the "&"
                // mnemonic marker.
                Assert.Equal(new[] { "&File", "&welvoDor", "&Help" }, new[] { items[0].Text, items[1].Text, items[2].Text });
                Assert.Equal(5, ((ToolStripMenuItem)items[1]).DropDownItems.Count);

                // The Expect is armed before the click because the box is modal. PerformClick
                // returns only after the box has been answered, so Done can be checked right
                // afterwards.
                Expect box = Expect.Box("Finished calculations", DialogResult.OK);
                h.Menu("Calculate financial totals").PerformClick();
                Assert.True(box.Done);
            });
        }

        [Fact]
        public void DetailView_ShowsTheWebinfoTabWithABrowser()
        {
            Ui.Run(delegate ()
            {
                // Relies on the view's second control being the TabControl, with Webinfo as its
                // first page.
                TabControl tabs = (TabControl)h.App.CurrentView.Controls[1];
                Assert.Equal("Webinfo", tabs.TabPages[0].Text);
                Assert.IsType<WebBrowser>(tabs.TabPages[0].Controls[0]);
            });
        }
    }

    public class LogoffTests
    {
        [Fact]
        public void LogoffAndUnload_RemoveTheMenuAndCommands_AndEndTheLog_ASecondLogonHooksOnce()
        {
            // Host.Dispose is not used here, because this test already logs off, unloads and
            // disposes the application inside its own step.
            Host h = new Host();
            Ui.Run(delegate ()
            {
                // The item is kept before logoff, since Menu can no longer find it once the menu
                // has been removed.
                ToolStripMenuItem item = h.Menu("Calculate financial totals");
                h.App.Logoff();
                Assert.Equal(new[] { "&File", "&Help" }, new[] { h.App.MainMenuStrip.Items[0].Text, h.App.MainMenuStrip.Items[1].Text });
                Assert.Equal(2, h.App.MainMenuStrip.Items.Count);
                // the item's command is revoked: clicking it runs nothing
                Expect box = Expect.Box("", DialogResult.OK);
                item.PerformClick();
                // Gives the Expect timer time to see any box the click might have caused.
                Ui.Pump(200);
                Assert.False(box.Done);
                // The unmatched Expect is still running, so it is stopped before it can answer a
                // box in the next part.
                Expect.StopAll();

                // a second logon in the same session: the menu and tab once, one question a click
                h.Logon();
                Ui.Pump(2300);
                Assert.Equal(3, h.App.MainMenuStrip.Items.Count);
                TabControl tabs = (TabControl)h.App.CurrentView.Controls[1];
                Assert.Equal("Webinfo", tabs.TabPages[0].Text);
                // With the mail-update flag false, pressing a preferred-address button asks a
                // question. Boxes counts every box shown, so a Count of 1 shows the handler is
                // hooked only once after the second logon.
                h.Set("CUST_ContactsTable1_053316.CUST_1MailUpdate_032158406", false);
                Expect asked = Expect.Boxes(DialogResult.No);
                ((RadioButton)h.Named("New PreferredAddressButton1")).PerformClick();
                Assert.Equal(1, asked.Count);
                Expect.StopAll();

                h.App.Logoff();
                h.Plugin.OnUnLoad();
                h.App.Dispose();
            });
            File.Delete(h.ContactsFile);
            // The log is read only after the UI step has unloaded the plug-in, so its last line is
            // the unload entry.
            string log = File.ReadAllText(Path.Combine(ActEnvironment.UserApplicationDirectory, "A4ADebug.txt"));
            Assert.EndsWith(" Unload\r\n", log);
        }
    }

    public class MissingFieldsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of this class for each test and disposes it afterwards, so
        /// every test gets its own Host without this field.
        /// </summary>
        private Host h = new Host("CUST_ContactsTable1_053316.CUST_1acct10_053323328");
        public void Dispose() { h.Dispose(); }

        [Fact]
        public void Logon_DatabaseWithoutTheProductsFields_AddsNoMenu()
        {
            Ui.Run(delegate ()
            {
                Assert.Equal(new[] { "&File", "&Help" }, new[] { h.App.MainMenuStrip.Items[0].Text, h.App.MainMenuStrip.Items[1].Text });
                Assert.Equal(2, h.App.MainMenuStrip.Items.Count);
            });
        }
    }
}
