/*
 * Runs the plug-in's UI tests inside a desktop contacts host that is driven from one dedicated STA
 * thread. Ui queues each step onto that thread, blocks the test until the step ends and rethrows
 * any failure on the test thread. Host writes a temporary tab-separated contacts file from Columns
 * and Rows, loads the plug-in, logs on and shows the view inside Ui.Run. It then offers helpers to
 * read and set fields, type into editors, find controls and menu items, and read back the saved
 * file. Expect polls the open forms from a WinForms timer, so a test can answer a modal message
 * box or dialog while the UI thread is blocked showing it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.UI;
using Act.UI.PickList;
using _welvoDor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace welvoDor.Tests
{
    /// <summary>Runs every step on one UI thread, as the host does.</summary>
    public static class Ui
    {
        /// <summary>
        /// Created on the first Run and then shared by every later Run in the process. Its single
        /// consumer thread runs the steps in order, so the controls one step creates are still used
        /// on the thread that owns them in the next step.
        /// </summary>
        private static BlockingCollection<Action> queue;

        public static void Run(Action action)
        {
            // Lets only one caller create the queue and its thread. Without the lock, two first
            // calls at the same moment could start two UI threads.
            lock (typeof(Ui))
            {
                if (queue == null)
                {
                    queue = new BlockingCollection<Action>();
                    Thread thread = new Thread(delegate ()
                    {
                        // Fixes the thread's culture, so formatting and parsing of dates and
                        // numbers in the steps do not depend on the machine's settings.
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                        // GetConsumingEnumerable waits while the queue is empty. Nothing completes
                        // the queue, so this loop lasts for the whole process, and IsBackground
                        // lets the test process exit anyway.
                        foreach (Action a in queue.GetConsumingEnumerable()) a();
                    });
                    thread.IsBackground = true;
                    // WinForms controls such as WebBrowser need a single-threaded apartment, and
                    // the apartment state must be set before Start.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            // Both locals are captured by the queued wrapper, which fills error and signals done
            // from the UI thread.
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            queue.Add(delegate ()
            {
                // The step's exception is caught here rather than left to escape, because an
                // unhandled exception would end the only UI thread. The finally releases the
                // waiting test whether the step passed or failed.
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            // A step blocked in a modal box that no Expect answers fails here after 60000 ms, that
            // is 60 s, instead of hanging the run.
            if (!done.WaitOne(60000)) throw new TimeoutException("The UI step did not finish.");
            // Rethrows on the test thread with the original stack trace, so an assertion that
            // fails inside a step is reported as the test's own failure.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Must be called from inside a Run step, because DoEvents only processes the calling
        /// thread's messages. This is how Expect timers and the plug-in's delayed work get to run
        /// between assertions.
        /// </summary>
        public static void Pump(int ms)
        {
            // For example, Pump(2300) loops for about 2.3 s, processing messages and then sleeping
            // 10 ms on each pass.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>Answers the first open form that matches, from a timer, and records its text.</summary>
    public class Expect
    {
        /// <summary>
        /// Done is set by the first match. Count grows by one for each form answered.
        /// </summary>
        public bool Done;
        public int Count;
        /// <summary>
        /// The text of the last matched form, or null when that form has no message-box text.
        /// </summary>
        public string Text;
        /// <summary>
        /// When false, the Expect stops after its first match. Boxes sets it to true so that it
        /// keeps answering.
        /// </summary>
        private bool repeat;
        /// <summary>
        /// A WinForms timer raises Tick through the message loop of the thread that created it. An
        /// Expect therefore has to be made on the UI thread, and it fires while a modal dialog runs
        /// its own loop or while Pump calls DoEvents.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Every Expect that is still running is kept here, so StopAll can stop the ones a test
        /// never matched.
        /// </summary>
        private static ArrayList open = new ArrayList();

        public Expect(Predicate<Form> match, Action<Form> act)
        {
            // Uses the shortest interval, so a form is answered soon after it appears.
            timer.Interval = 1;
            timer.Tick += delegate (object s, EventArgs e)
            {
                // Enumerates a copy, because act usually closes the form and that changes
                // Application.OpenForms.
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    if (!f.Visible || !match(f)) continue;
                    // Stops before act runs, so a one-shot Expect cannot answer a second form on a
                    // later tick.
                    if (!repeat) Stop();
                    Done = true;
                    Count++;
                    // The text is read before act, while the form is still open.
                    Text = BoxText(f);
                    act(f);
                    // At most one form is answered on each tick.
                    return;
                }
            };
            open.Add(this);
            timer.Start();
        }

        /// <summary>Answers the next message box whose text starts with start (any box for "").</summary>
        public static Expect Box(string start, DialogResult result)
        {
            // Only forms that have message-box text can match. StartsWith("") is true for any
            // text, so an empty start answers the next box of any kind. Setting DialogResult on a
            // modal form closes it and makes that form's ShowDialog return the result.
            return new Expect(delegate (Form f) { return BoxText(f) != null && BoxText(f).StartsWith(start); },
                delegate (Form f) { f.DialogResult = result; });
        }

        /// <summary>Answers every message box until stopped, and counts them.</summary>
        public static Expect Boxes(DialogResult result)
        {
            // Checking for DialogResult.None skips a box that has already been answered but is not
            // yet closed, so a later tick does not count that box twice.
            Expect e = new Expect(delegate (Form f) { return BoxText(f) != null && f.DialogResult == DialogResult.None; },
                delegate (Form f) { f.DialogResult = result; });
            // Setting this after the constructor has started the timer is fine, because Tick only
            // runs when this thread next processes messages.
            e.repeat = true;
            return e;
        }

        /// <summary>
        /// Matches a visible form of type T or a derived type. After the first match it stops, so
        /// act must close the form itself, for example by setting DialogResult.
        /// </summary>
        public static Expect Form<T>(Action<T> act) where T : Form
        {
            return new Expect(delegate (Form f) { return f is T; }, delegate (Form f) { act((T)f); });
        }

        public static string BoxText(Form f)
        {
            // Reads a non-public instance field by reflection. A form whose type lacks the field
            // yields null, and that null is how Box and Boxes tell message boxes from other forms.
            System.Reflection.FieldInfo fi = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return fi == null ? null : (string)fi.GetValue(f);
        }

        /// <summary>
        /// Calling this twice does nothing more, since ArrayList.Remove ignores an item that is not
        /// in the list.
        /// </summary>
        private void Stop()
        {
            timer.Stop();
            open.Remove(this);
        }

        public static void StopAll()
        {
            // Iterates a copy, because Stop removes each Expect from open.
            foreach (Expect e in new ArrayList(open)) e.Stop();
        }
    }

    /// <summary>Logs on a stand-in host with the plug-in loaded, as the example does.</summary>
    public class Host : IDisposable
    {
        public const string Birth = "TBL_CONTACT.BIRTHDATE";
        public const string Age = "TBL_CONTACT.CUST_Age_104429368";
        public const string Company = "TBL_CONTACT.COMPANYNAME";

        /// <summary>
        /// The header line of the temporary contacts file, 20 names in the same order as the
        /// tab-separated values in each of Rows.
        /// </summary>
        public static readonly string[] Columns = { "TBL_CONTACT.FULLNAME", "TBL_CONTACT.LASTNAME", Company, Birth, Age,
            "TBL_CONTACT.SPOUSENAME", "TBL_CONTACT.CUST_SpouseLastName_095746096", "TBL_CONTACT.CUST_BirthDateSpouse_114720659",
            "CUST_ContactsTable1_053316.CUST_1MailUpdate_032158406", "CUST_ContactsTable2_043854.CUST_1mailpreference_012613263",
            "TBL_CONTACT.HOME_LINE1", "TBL_CONTACT.HOME_CITY", "TBL_CONTACT.HOME_STATE", "TBL_CONTACT.HOME_POSTALCODE", "TBL_CONTACT.HOME_COUNTRYNAME",
            "TBL_CONTACT.BUSINESS_LINE1", "CUST_ContactsTable2_043854.CUST_1Policy1_122918247",
            "CUST_ContactsTable3_040854.CUST_1Policy1Type_042851218", "CUST_ContactsTable3_040854.CUST_1Policy1CV_115345015",
            "CUST_ContactsTable3_040854.CUST_1Policy2CV_115416234" };

        /// <summary>
        /// Each row holds 20 values, and an empty value sits between adjacent tabs. The third row's
        /// True mail-update flag and the fourth row's X preference are the values the global
        /// mailing test expects to be left unchanged.
        /// </summary>
        public static readonly string[] Rows = {
            "John Smith\tSmith\tAcme Tools\t1950-08-15\t60\tMary\tSmith\t1952-03-10\tFalse\tH\t12 Oak St\tSpringfield\tIL\t62701\tUSA\t\tP-100\tWhole Life\t5000\t3000",
            "Ann Goldsmith\tGoldsmith\tBirch Bakery\t1961-11-02\t10\tPaul\tGoldsmith\t\tFalse\tW\t7 Elm Rd\tDayton\tOH\t45402\tUSA\t22 Pine Ave\t\t\t\t",
            "Carl Jones\tJones\t\t1945-06-30\t\tEve\tSmithers\t\tTrue\tA\t3 Lake Dr\tMadison\tWI\t53703\tUSA\t\tP-300\tTerm\t2500\t",
            "Dora Baker\tBaker\tBaker & Co\t\t33\t\t\t\t\tX\t\t\t\t\t\t\t\t\t\t" };

        public ActApplication App;
        public AdvisorsPlugin Plugin;
        public string ContactsFile;
        /// <summary>
        /// Dir is static, so it is already set when these instance initializers run, even though it
        /// is declared further down.
        /// </summary>
        public string FieldsFile = Path.Combine(Dir, "A4AFields.tsv");
        public string LayoutFile = Path.Combine(Dir, "A4ALayout.tsv");
        /// <summary>
        /// The full list as it stands right after logon. Tests use it to restore the list after a
        /// lookup has narrowed it.
        /// </summary>
        public ContactList All;
        public static string Dir = AppDomain.CurrentDomain.BaseDirectory;

        public Host() : this(null) { }

        /// <summary>A field named by dropped is left out of the database and the layout.</summary>
        internal Host(string dropped)
        {
            // A unique name for each Host, so separate fixtures never share saved data. The "N"
            // format writes the Guid as 32 hex digits without hyphens.
            ContactsFile = Path.Combine(Path.GetTempPath(), "welvoDor-" + Guid.NewGuid().ToString("N") + ".tsv");
            File.WriteAllText(ContactsFile, string.Join("\t", Columns) + "\n" + string.Join("\n", Rows) + "\n");
            if (dropped != null)
            {
                // The filtered copies are named after ContactsFile, so Dispose can delete them by
                // the same names.
                FieldsFile = Without(FieldsFile, dropped, ".fields");
                LayoutFile = Without(LayoutFile, dropped, ".layout");
            }
            // The application is built on the UI thread, so all of its controls belong to that
            // thread. The plug-in is loaded before Logon, and the view is shown after it.
            Ui.Run(delegate ()
            {
                App = new ActApplication();
                Plugin = new AdvisorsPlugin();
                Plugin.OnLoad(App);
                Logon();
                App.Show();
                All = App.ApplicationState.CurrentContactList;
                // the plug-in refreshes the first contact's ages 2 s after logon
                Ui.Pump(2300);
            });
        }

        private string Without(string file, string dropped, string suffix)
        {
            // Drops every line that contains the name anywhere, including lines where it is only
            // part of a longer text.
            File.WriteAllLines(ContactsFile + suffix, Array.FindAll(File.ReadAllLines(file), delegate (string l) { return !l.Contains(dropped); }));
            return ContactsFile + suffix;
        }

        /// <summary>
        /// Uses the current FieldsFile and LayoutFile, so a Host that dropped a field logs on
        /// without it again. The method can be called again after Logoff, as LogoffTests does.
        /// </summary>
        public void Logon()
        {
            App.Logon(FieldsFile, ContactsFile, LayoutFile, "Tester");
        }

        /// <summary>
        /// Expects are stopped first, so no timer answers a form during logoff. The plug-in is
        /// unloaded only after logoff, and the files are deleted once the UI step has returned.
        /// </summary>
        public void Dispose()
        {
            Ui.Run(delegate ()
            {
                Expect.StopAll();
                App.Logoff();
                Plugin.OnUnLoad();
                App.Dispose();
            });
            // File.Delete does not throw when a file is missing, so the .fields and .layout copies
            // can be deleted even for a Host that never made them.
            File.Delete(ContactsFile);
            File.Delete(ContactsFile + ".fields");
            File.Delete(ContactsFile + ".layout");
        }

        public Contact Current { get { return App.ApplicationState.CurrentContact; } }

        public ContactFieldDescriptor F(string name)
        {
            return App.ActFramework.Contacts.GetContactFieldDescriptor(name);
        }

        /// <summary>
        /// Get and Set work through the field descriptor on the current contact. Saved instead
        /// reads the file, to check what was actually stored.
        /// </summary>
        public object Get(string name) { return F(name).GetValue(Current); }

        public void Set(string name, object value) { F(name).SetValue(Current, value); }

        public NuPicklistControl Field(string name)
        {
            return Find(App.CurrentView, name);
        }

        /// <summary>
        /// Searches the control tree depth first and returns the first NuPicklistControl whose
        /// FieldName equals name, or null if there is none.
        /// </summary>
        private static NuPicklistControl Find(Control parent, string name)
        {
            foreach (Control c in parent.Controls)
            {
                NuPicklistControl n = c as NuPicklistControl;
                if (n != null && n.FieldName == name) return n;
                n = Find(c, name);
                if (n != null) return n;
            }
            return null;
        }

        public Control Named(string name)
        {
            // Searching all children finds a control by its Name at any depth. The first match is
            // returned, or null if there is none.
            Control[] found = App.Controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Types into a field's editor and moves the focus on, as a person does.</summary>
        public void Type(string name, string text)
        {
            // Assumes the field control's first child is its TextBox editor; the cast throws
            // otherwise.
            TextBox editor = (TextBox)Field(name).Controls[0];
            editor.Focus();
            editor.Text = text;
            // Moving focus to another control makes the editor raise its leave and validation
            // events, which is the point at which the plug-in reacts to the typed text.
            Named("NextContact").Focus();
        }

        public ToolStripMenuItem Menu(string text)
        {
            // Looks only one level deep, at the drop-down items of each top-level menu. The match
            // is on the exact text.
            foreach (ToolStripMenuItem top in App.MainMenuStrip.Items)
                foreach (ToolStripItem item in top.DropDownItems)
                    if (item.Text == text) return (ToolStripMenuItem)item;
            return null;
        }

        /// <summary>A value as the contacts file holds it.</summary>
        public string Saved(int index, string name)
        {
            // Rereads the file on every call, so the result shows the latest save.
            string[] rows = File.ReadAllLines(ContactsFile);
            // The header is the file's current first line, and index + 1 skips that line. For
            // example, Saved(0, "TBL_CONTACT.HOME_CITY") takes the first contact's value in the
            // column headed HOME_CITY, which gives "Springfield". An unknown name gives -1 from
            // IndexOf, and the lookup then throws.
            return rows[index + 1].Split('\t')[Array.IndexOf(rows[0].Split('\t'), name)];
        }
    }
}
