/*
 * Adds advisor tools to the host contact manager. After each logon it checks the database for
 * three custom fields, and only if all of them resolve does it add a menu button with five
 * sub-commands, a web tab on the contact detail view, and Leave handlers on ten contact name and
 * date fields. OnLoad hooks logon, logoff and contact changes; ActApp_AfterLogon opens the debug
 * log and adds the menu; ActApp_ViewLoaded adds the tab, hooks pick-list controls into CtlArray
 * and attaches ActApp_Open, which loads the field descriptor lists and hooks the preferred-address
 * buttons. Leaving a hooked field runs MyTextLeave, which recalculates ages or fills spouse name
 * fields on cStored, and each contact change restarts a 2-second timer that replays MyTextLeave
 * over every hooked control with only dates enabled. Logoff unhooks the controls, removes the menu
 * and tries to dispose the browser; nearly every handler writes to swriter and assumes a logon has
 * already opened it.
 */
namespace _welvoDor
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using Act.Framework;
    using Act.Framework.ComponentModel;
    using Act.Framework.Contacts;
    using Act.Framework.SupplementalFiles;
    using Act.UI;
    using Act.UI.Core;
    using Act.UI.LayoutDesigner;
    using System.Windows.Forms;
    using System.Text;
    using Microsoft.Win32;

    /// <summary>
    /// The plug-in object itself; OnLoad and OnUnLoad are its IPlugin members, and every other
    /// method runs from events, menu commands or the timer that OnLoad and the later handlers
    /// attach.
    /// </summary>
    public class AdvisorsPlugin : IPlugin
    { 
        /// <summary>
        /// Set once in OnLoad; CheckForA4ADb returns false while it is still null.
        /// </summary>
        ActApplication ActApp;

        // Store command bar control as member variable, so we can remove it.
        private CommandBarControl Command;

        // recalculates the ages once a new contact has loaded
        private Timer Clock;

        /// <summary>
        /// Result of the database field check, set after each logon; it gates the menu, the view
        /// and layout hooks, ActApp_Open and CheckRegistration. ActApp_ViewLoaded sets it to true
        /// again whenever it runs.
        /// </summary>
        private bool A4Adb = true;
        /// <summary>
        /// Root URN of the menu button; each sub-command URN is this plus "/" plus its menu text,
        /// for example sUrn + "/Contains lookup", and RemoveMenuItem cuts such a URN back at the
        /// last "/" to find this button again.
        /// </summary>
        private const string sUrn = "act-ui://com.act/application/menu/welvoDor";

        /// <summary>
        /// Full names of the ten fields whose pick-list controls get a Leave handler;
        /// IterateControls compares a control's FieldName with these, while the switch in
        /// MyTextLeave matches only the part after the table prefix, such as BIRTHDATE for
        /// "TBL_CONTACT.BIRTHDATE".
        /// </summary>
        private const string sTargetField1 = "TBL_CONTACT.SPOUSENAME";
        private const string sTargetField2 = "TBL_CONTACT.BIRTHDATE";
        private const string sTargetField3 = "TBL_CONTACT.CUST_BirthDateSpouse_114720659";
        private const string sTargetField4 = "TBL_CONTACT.CUST_SpouseLastName_095746096";
        private const string sTargetField5 = "TBL_CONTACT.CUST_Child1DOB_080800655";
        private const string sTargetField6 = "TBL_CONTACT.CUST_Child2DOB_080826530";
        private const string sTargetField7 = "TBL_CONTACT.CUST_Child3DOB_080838045";
        private const string sTargetField8 = "TBL_CONTACT.CUST_Child4DOB_080857592";
        private const string sTargetField9 = "TBL_CONTACT.CUST_1Child5DOB_080915888";
        private const string sTargetField10 = "TBL_CONTACT.CUST_1Child6DOB_080930404";

        /// <summary>
        /// UserControls that carry the MyTextLeave handler; IterateControls adds each one only
        /// once, UpdateControls(false) replays the handler over them, and UpdateControls(true)
        /// unhooks and clears them. ActApp_ViewLoaded clears the list before it scans a contact
        /// detail view again.
        /// </summary>
        private ArrayList CtlArray = new ArrayList();

        /// <summary>
        /// Menu texts double as the last URN segment of each sub-command, and the RegisterCommand
        /// calls in AddA4AMenuItem repeat these same strings, so renaming an entry here needs the
        /// matching RegisterCommand string changed too. The loop that builds the sub-items indexes
        /// sMenuToolTip and the five icons with the same index.
        /// </summary>
        private string[] sMenuArray = {"Global age update", 
                                      "Update preferred mailing address", 
                                      "Contains lookup", 
                                      "Last name lookup", 
                                      "Calculate financial totals"};

        /// <summary>
        /// Tooltips paired by index with sMenuArray; the two arrays must keep the same length and
        /// order.
        /// </summary>
        private string[] sMenuToolTip = {"Calculate ages and RMD", 
                                        "Set the preferred address",
                                        "Do a lookup in the active field for partial or complete values",
                                        "Lookup by Contact and Spouse last name",
                                        "Calculate Asset/Liability and Insurance value totals"};

        /// <summary>
        /// Keeps CreateWebInfoTab from adding a second tab to the same layout; LayoutChanging and
        /// logoff clear it so the next layout or logon gets its own tab.
        /// </summary>
        bool tabCreated = false;

        /// <summary>
        /// True from the first view load until logoff or unload; most handlers return at once while
        /// it is false, so contact changes before a view has loaded do nothing.
        /// </summary>
        bool bLoaded = false;
        bool bIsReg = false;
        /// <summary>
        /// Set only while the timer tick replays the fields; MyTextLeave then returns from the
        /// spouse-name cases, so only the age calculations run during the replay.
        /// </summary>
        bool bDateOnly = false;
        /// <summary>
        /// Set during the timer replay so that a contact change raised while the fields are
        /// replayed does not start the timer again.
        /// </summary>
        bool bInRefresh = false;

        /// <summary>
        /// The contact that MyTextLeave and SetThePreferred read and write; it is set on contact
        /// change, view load and layout change, and it is left null after a view load outside the
        /// contact detail view.
        /// </summary>
        Contact cStored = null;

        /// <summary>
        /// Owner of the tab page that holds the browser; created by CreateWebInfoTab and read by
        /// UpdateControls(true). If no tab was ever created, that read throws, and the empty catch
        /// in actApp_BeforeLogoff absorbs it.
        /// </summary>
        WebInfoTabForm webForm = null;

        string sPrefAddressValue = string.Empty;

        /// <summary>
        /// Collects the descriptors of every field the calculations use: the four lists below, plus
        /// the spouse last name, spouse name and mail preference fields added in ActApp_Open.
        /// </summary>
        System.Collections.ArrayList alChangeFields = new System.Collections.ArrayList();
        /// <summary>
        /// The four lists below are replaced on each ActApp_Open by the helper classes' results.
        /// </summary>
        System.Collections.ArrayList alPlcyCalcFields = new System.Collections.ArrayList();
        System.Collections.ArrayList alAssetLiabFields = new System.Collections.ArrayList();
        System.Collections.ArrayList alPlcyClearFields = new System.Collections.ArrayList();
        /// <summary>
        /// The position of a descriptor in this list is the age slot index passed to
        /// BlankCurrentAge and GetCurrentAge; IndexOf gives -1 for a field that is not in it.
        /// </summary>
        System.Collections.ArrayList alBDateFields = new System.Collections.ArrayList();
        /// <summary>
        /// The spouse last name, spouse name and mail preference descriptors, appended in
        /// ActApp_Open.
        /// </summary>
        System.Collections.ArrayList alAddressFields = new System.Collections.ArrayList();

        //debug
        private System.IO.Stream ScratchStream = null;
        /// <summary>
        /// Debug log writer, opened in ActApp_AfterLogon and shared with MailingAddressClass1 for
        /// the global address update; handlers that write to it assume a logon has run.
        /// </summary>
        private System.IO.StreamWriter swriter = null;

        #region IPlugin Members

        /// <summary>
        /// Constructor.
        /// </summary>
        public AdvisorsPlugin()
        {
        }

        /// <summary>
        /// Runs once when the host loads the plug-in. It wires the logon, logoff and contact-change
        /// events and creates the timer without starting it; the timer only starts from a contact
        /// change once bLoaded is true.
        /// </summary>
        public void OnLoad(ActApplication actApp) 
        {
            this.ActApp = actApp;
            ActApp.AfterLogon += new System.EventHandler(ActApp_AfterLogon);
            actApp.BeforeLogoff += new System.EventHandler(actApp_BeforeLogoff);
            // trap change of contact for universal contact view
            ActApp.CurrentContactChanged += new System.EventHandler(ActApp_CurrentContactChanged);
            // init the timer that recalculates the ages
            Clock = new System.Windows.Forms.Timer();
            // Each contact change restarts this countdown. For example, changes at 0 s and 1.5 s
            // give a single tick at 3.5 s, which works on the second contact only.
            Clock.Interval = 2000;
            Clock.Tick += new System.EventHandler(Timer_Tick);
        }

        /// <summary>
        /// The per-user application directory; the debug log is created there.
        /// </summary>
        public string GetAppPath()
        {
            return ActEnvironment.UserApplicationDirectory;
        }

       
        /// <summary>
        /// Clears bLoaded so timer or event callbacks that arrive later return early, then logs and
        /// closes the writer that a logon opened.
        /// </summary>
        public void OnUnLoad()
        {
            bLoaded = false;
            
            swriter.Write(" Unload\r\n");

            swriter.Close();
        }


        /// <summary>
        /// Opens the debug log, checks the database and adds the menu after logon.
        /// </summary>
        private void ActApp_AfterLogon(object sender, System.EventArgs e)
        {
            // debug version; the log of an earlier logon is closed first, so the file can be
            // opened again
            if (swriter != null) swriter.Close();
            // FileMode.Create truncates an existing file, so the log holds only the current
            // logon's session.
            ScratchStream = new System.IO.FileStream(GetAppPath() + "\\A4ADebug.txt", FileMode.Create);
            // ASCII encoding writes any non-ASCII character, in a user or role name for example,
            // as '?'.
            swriter = new StreamWriter(ScratchStream, Encoding.ASCII);
            
            swriter.Write("ACT Version: " + ActApp.ProductName + ", " + ActApp.ProductVersion + " \r\n");
            string sVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString();
            swriter.Write("Assembly Version: " + sVersion + " \r\n");
            swriter.Write("DateTime: " + System.DateTime.Now.ToString() + " \r\n");

            //add current role for debugging
            string sUserName = ActApp.ActFramework.CurrentUser.DisplayName;
            string sUserRole = ActApp.ActFramework.CurrentUser.Role.Name;
            swriter.Write("User,  Role: " + sUserName + ", " + sUserRole  + " \r\n");

            // Runs after the log is open because CheckForA4ADb writes each missing field to it.
            A4Adb = CheckForA4ADb();

            if (A4Adb)
            {
                swriter.Write("A4A db OK+ \r\n");
                // Without the custom fields no menu is added and the view handler is never
                // attached, so bLoaded stays false and the contact-change and timer paths return
                // early.
                AddA4AMenuItem(sUrn, "&welvoDor");

                // show the tab when in 'Contact Details' view
                ActApp.ViewLoaded += new ViewEventHandler(ActApp_ViewLoaded);

                // LayoutChanging clears tabCreated before a layout switch, and LayoutChanged then
                // rebuilds the tab, hooks and buttons for the new layout.
                ActApp.ApplicationState.LayoutChanged += new ActApplicationState.LayoutChangeHandler(ApplicationState_LayoutChanged);
                ActApp.ApplicationState.LayoutChanging += new ActApplicationState.LayoutChangingHandler(ApplicationState_LayoutChanging);
            }
            else
            {
                swriter.Write("NO A4A+ \r\n");
            }
        }

        /// <summary>
        /// This runs once, 2000 ms after the last contact change, when the record is fully loaded.
        /// It recalculates the date fields for the new contact.
        /// </summary>
        public void Timer_Tick(object sender, EventArgs eArgs)
        {
            // Only the plug-in's own timer is acted on.
            if (sender == Clock)
            {
                // Stopping first makes the tick fire once per start, so one contact change gives
                // one replay.
                Clock.Stop();
                try
                {
                    // The finally block resets both flags even if UpdateControls throws, so later
                    // real Leave events get full handling and contact changes start the timer
                    // again.
                    bDateOnly = true;
                    bInRefresh = true;
                    // With false, UpdateControls calls MyTextLeave for each hooked control; the
                    // handler reads the text now shown, so ages follow the newly loaded contact.
                    UpdateControls(false);
                }
                finally
                {
                    bDateOnly = false;
                    bInRefresh = false;
                }
            }
        }

        /// <summary>
        /// Teardown at logoff. bLoaded is cleared first so events raised during teardown return
        /// early; UpdateControls(true) still runs because its kill flag skips the bLoaded check.
        /// </summary>
        private void actApp_BeforeLogoff(object sender, EventArgs e)
        {
            bLoaded = false;
            swriter.Write("actApp_BeforeLogoff \r\n");

            try
            {
                // remove the event handler for Leave events
                UpdateControls(true);
            }
            catch { }


            // The menu and layout hooks exist only when the database check passed at logon, so
            // they are removed only in that case.
            if (A4Adb)
            {
                swriter.Write("LoggedOff: " + System.DateTime.Now.ToString() + " \r\n");

                // RemoveMenuItem finds the parent button by its URN, so it runs before
                // RemoveCommandBarItem removes that button.
                RemoveMenuItem(sUrn);
                RemoveCommandBarItem(sUrn);

                // The next logon hooks the view and layout events again, and adds the tab to its
                // new view.
                ActApp.ViewLoaded -= new ViewEventHandler(ActApp_ViewLoaded);
                ActApp.ApplicationState.LayoutChanged -= new ActApplicationState.LayoutChangeHandler(ApplicationState_LayoutChanged);
                ActApp.ApplicationState.LayoutChanging -= new ActApplicationState.LayoutChangingHandler(ApplicationState_LayoutChanging);
                // The next layout after logon then gets a new tab.
                tabCreated = false;

                swriter.Write("actApp_BeforeLogoff END \r\n");
            }
        }

        /// <summary>
        /// Adds the web info tab and hooks the watched fields when the contact detail view is loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        private void ActApp_ViewLoaded(object sender, Act.UI.ViewEventArgs e)
        {
            // bLoaded set here is what lets contact changes and the timer do work.
            A4Adb = true;
            bLoaded = true;

            if (A4Adb)
            { 
                // cStored stays null outside the contact detail view, because only that view sets
                // it again below.
                cStored = null;

                // Only the contact detail view gets the tab and the field hooks; other views just
                // reattach the Open handler.
                if (this.ActApp.CurrentViewName == "Act.UI.IContactDetailView")
                {
                    CreateWebInfoTab();
                    
                    cStored = ActApp.ApplicationState.CurrentContact;

                    // The list is emptied and rebuilt from the live controls, so controls of an
                    // earlier layout are no longer replayed.
                    CtlArray.Clear();

                    // hook the Leave events of the watched fields
                    foreach (Control c in ActApp.Controls)
                    {
                        // IterateControls walks each top-level control's whole subtree.
                        IterateControls(c, false);
                    }
                }

                // The Open handler is detached before it is attached, so a view load or layout change
                // leaves exactly one and ActApp_Open runs once per open.
                ActApp.Open -= new EventHandler(ActApp_Open);
                ActApp.Open += new EventHandler(ActApp_Open);
            }
        }

        /// <summary>
        /// Marks the tab as gone so the view load that follows the layout switch adds it to the new
        /// layout.
        /// </summary>
        private void ApplicationState_LayoutChanging(LayoutFileInfo layoutFileInfo, System.ComponentModel.CancelEventArgs cea)
        {
            tabCreated = false;
        }


        /// <summary>
        /// Handle the LayoutChange.
        /// </summary>
        /// <param name="layoutFileInfo">The layout file info.</param>
        private void ApplicationState_LayoutChanged(LayoutFileInfo layoutFileInfo)
        {
            // Ignored until a view has loaded after logon.
            if (!bLoaded) return;
            if(ActApp.CurrentViewName == "Act.UI.IContactDetailView")
            {
                // The new layout brings new button instances, so their Click handlers are attached
                // again.
                HookAddressButtons();

                // Reruns the view-load logic for the new layout; that method does not read its
                // sender or arguments, so null is passed for both.
                ActApp_ViewLoaded(null, null);

                // cShown keeps the contact on screen before the moves below, because each move
                // resets cStored.
                ContactList ctList = ActApp.ApplicationState.CurrentContactList;
                cStored = ActApp.ApplicationState.CurrentContact;
                Contact cShown = cStored;

                // This moves to the first and then the second contact in the list before returning
                // to cShown, the contact shown before the moves (each move resets cStored). The app
                // then raises real contact changes, which rebuilds the new layout's controls for the
                // shown contact. A list with 0 or 1 entries is left as it is.
                if(ctList.Count > 1)
                {
                    ActApp.UIContactManager.ShowContact(ctList[0]);
                    ActApp.UIContactManager.ShowContact(ctList[1]);
                    ActApp.UIContactManager.ShowContact(cShown);
                }
            }
        }


        private void ActApp_CurrentContactChanging(object sender, EventArgs e)
        {
        }

        private void ActApp_CurrentContactChanged(object sender, EventArgs e)
        {
            if (!bLoaded) return;
            cStored = ActApp.ApplicationState.CurrentContact;

            // use a Timer to force update after contact record completely loaded
            if (Clock.Enabled)
            {
                Clock.Stop();
            }
            // Starts the countdown unless the timer's own replay is running; the stop above turns
            // a rapid run of changes into one tick.
            if(!bInRefresh) Clock.Start();
        }
        /// <summary>
        /// Collects the field descriptors used by the calculations.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ActApp_Open(object sender, EventArgs e)
        {
            // Fills the descriptor lists the calculations use; the helper calls return fresh lists
            // that replace the four typed lists, while alChangeFields and alAddressFields are
            // appended to.
            if (A4Adb)
            {
                // fields needed to caculate financial totals
                alPlcyClearFields = ClearPolicyRecordClass1.GetPolicyFields(ActApp);
                //fields needed to caculate posting fields
                alChangeFields.AddRange(alPlcyClearFields);
                alPlcyCalcFields = CalculationClass1.GetPolicyCVFields(ActApp);
                //fields needed to calculate policy CV values
                alChangeFields.AddRange(alPlcyCalcFields);
                alAssetLiabFields = CalculationClass1.GetAssetLiabFields(ActApp);
                alChangeFields.AddRange(alAssetLiabFields);

                // fields needed to calculate age and retire ages
                alBDateFields = AgeCalculationClass1.GetBirthdateFields(ActApp);
                // in alChangeFields arraylist
                alChangeFields.AddRange(alBDateFields);

                // other fields needed
                alChangeFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseLastName_095746096", true));
                // The same spouse last name descriptor goes into both the change list and the
                // address list.
                alAddressFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseLastName_095746096", true));

                // fields to set prefered address flag
                alChangeFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.SPOUSENAME", true));
                alAddressFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.SPOUSENAME", true));
                alChangeFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1mailpreference_012613263", true));
                alAddressFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1mailpreference_012613263", true));

                // These two helper calls run for their own effect; the plug-in keeps no return
                // value from them.
                AgeCalculationClass1.GetAgeFields(ActApp);
                MailingAddressClass1.GetTheMailAddressFields(ActApp);

                // Hooks the preferred-address buttons of the layout shown when the database opens.
                this.HookAddressButtons();
            }
        }

        /// <summary>
        /// Starts the button search at each top-level control of the application; the recursion is
        /// in HookAddressButtonsUnder.
        /// </summary>
        private void HookAddressButtons()
        {
            System.Windows.Forms.Control ctl0;
            Control.ControlCollection controls = ActApp.Controls;
            System.Collections.IEnumerator iTor0 = controls.GetEnumerator();

            // A new enumerator already sits before the first item, so Reset changes nothing here.
            iTor0.Reset();
            while (iTor0.MoveNext())
            {
                ctl0 = iTor0.Current as Control;
                HookAddressButtonsUnder(ctl0);
            }
        }

        //go deeper until we find the control
        private void HookAddressButtonsUnder(Control c)
        {
            // Leaf controls are skipped without an enumerator.
            Control.ControlCollection controls = c.Controls;
            if (controls.Count > 0)
            {
                System.Collections.IEnumerator iTor0 = controls.GetEnumerator();

                iTor0.Reset();
                while (iTor0.MoveNext())
                {
                    Control ctl0 = iTor0.Current as Control;

                    // Buttons are found only by their exact Name, including the space in "New
                    // PreferredAddressButton1".
                    string sControl = ctl0.Name;
                    
                    // Detach, then attach, so hooking the same button again leaves one handler.
                    switch (sControl)
                    {
                        // Buttons 1 to 5 map to Home, Work, Spouse, Alternate and Clear, which
                        // pass H, W, S, A and X to SetThePreferred.
                        case "New PreferredAddressButton1":
                            ctl0.Click -= new System.EventHandler(this.HomeAddressButtonClick);
                            ctl0.Click += new System.EventHandler(this.HomeAddressButtonClick);
                            // continue skips the recursion below, so a matched button's own
                            // children are not searched.
                            continue;
                        case "New PreferredAddressButton2":
                            ctl0.Click -= new System.EventHandler(this.WorkAddressButtonClick);
                            ctl0.Click += new System.EventHandler(this.WorkAddressButtonClick);
                            continue;
                        case "New PreferredAddressButton3":
                            ctl0.Click -= new System.EventHandler(this.SpouseAddressButtonClick);
                            ctl0.Click += new System.EventHandler(this.SpouseAddressButtonClick);
                            continue;
                        case "New PreferredAddressButton4":
                            ctl0.Click -= new System.EventHandler(this.AlternateAddressButtonClick);
                            ctl0.Click += new System.EventHandler(this.AlternateAddressButtonClick);
                            continue;
                        case "New PreferredAddressButton5":
                            ctl0.Click -= new System.EventHandler(this.ClearAddressButtonClick);
                            ctl0.Click += new System.EventHandler(this.ClearAddressButtonClick);
                            continue;
                    }

                    // Descends into every control that did not match a button name; the depth
                    // follows the layout's control tree.
                    HookAddressButtonsUnder(ctl0); //recursion fun
                }
            }
        }

        // called when Work preferred mail address radio button clicked
        private void WorkAddressButtonClick(object sender, EventArgs e)
        {
            // Each button handler only passes its one-letter address code; the letter is shown in
            // the prompt and handed on to MailingAddressClass1.SetPreferredAddress.
            SetThePreferred("W");
        }
        // alterate address
        private void AlternateAddressButtonClick(object sender, EventArgs e)
        {
            SetThePreferred("A");
        }

        // called when Spouse preferred mail address radio button clicked
        private void SpouseAddressButtonClick(object sender, EventArgs e)
        {
            SetThePreferred("S");
        }

        // called when Home preferred mail address radio button clicked
        private void HomeAddressButtonClick(object sender, EventArgs e)
        {
            SetThePreferred("H");
        }

        private void ClearAddressButtonClick(object sender, EventArgs e)
        {
            // X is the code used by the clear button.
            SetThePreferred("X");
        }

        /// <summary>
        /// Asks to set the preferred address only when the contact's preferred-update flag reads
        /// "False". If reading the flag throws, for example because it is null and ToString fails,
        /// the flag is written as false, the contact is saved and the prompt is shown. Any other
        /// value, such as "True", returns without a prompt. On Yes, the current contact is updated
        /// with the chosen letter and the view is refreshed.
        /// </summary>
        private void SetThePreferred(string sWhichAddress)
        {
            object oTest = null;
            string sTest = string.Empty;

            try
            {
                // The flag is read from cStored, while the update below goes to the application's
                // current contact; the two match after a contact change.
                oTest = MailingAddressClass1.cfdPrefUpdate.GetValue(cStored);
                sTest = oTest.ToString();
            }
            catch
            {
                MailingAddressClass1.cfdPrefUpdate.SetValue(cStored, false);
                cStored.Update();
                sTest = "False";
            }

            if (sTest == "False")
            {
                DialogResult iResult = MessageBox.Show("You have changed the Preferred Mail Address selection to " + sWhichAddress + ".  Update Preferred Mail Address?",
                        "welvoDor", MessageBoxButtons.YesNo);
                if (iResult == DialogResult.Yes)
                {
                    // Refreshing the view afterwards makes the new preferred address show in the
                    // layout.
                    MailingAddressClass1.SetPreferredAddress(ActApp, ActApp.ApplicationState.CurrentContact,
                    sWhichAddress);
                    // then refresh the view
                    ActApp.CurrentView.RefreshView();
                }
            }
        }

        /// <summary>
        /// Reads every line of a text file into an array; an empty file gives an empty array, and a
        /// missing file throws FileNotFoundException to the caller.
        /// </summary>
        public static string[] convertLinesIntoArray(string filename)
        {
            TextReader tr = new StreamReader(new FileStream(filename, FileMode.Open));

            ArrayList alLines = new ArrayList();
            string sLine;
            while ((sLine = tr.ReadLine()) != null) alLines.Add(sLine);
            tr.Close();

            return (string[])alLines.ToArray(typeof(string));
        }

        /// <summary>
        /// Licence check. It returns false before a view has loaded. It reads Advisor.lic from the
        /// workgroup's shared information folder, compares its tokens with the serial list and the
        /// matching registry keys, and counts down days when the level is below the database's
        /// active user count.
        /// </summary>
        private bool CheckRegistration()
        {
            if (!bLoaded) return false;
            string[] serialNumbers = {"SERIAL_001", "SERIAL_002", "SERIAL_003", "SERIAL_004", "SERIAL_005",
                                      "SERIAL_006", "SERIAL_007", "SERIAL_008", "SERIAL_009", "SERIAL_010",
                                      "SERIAL_011", "SERIAL_012", "SERIAL_013", "SERIAL_014", "SERIAL_015",
                                      "SERIAL_016", "SERIAL_017", "SERIAL_018", "SERIAL_019", "SERIAL_020",
                                      "SERIAL_021", "SERIAL_022", "SERIAL_023", "SERIAL_024", "SERIAL_025",
                                      "SERIAL_026", "SERIAL_027", "SERIAL_028", "SERIAL_029", "SERIAL_030",
                                      "SERIAL_031", "SERIAL_032", "SERIAL_033", "SERIAL_034", "SERIAL_035",
                                      "SERIAL_036", "SERIAL_037", "SERIAL_038", "SERIAL_039", "SERIAL_040",
                                      "SERIAL_041", "SERIAL_042", "SERIAL_043", "SERIAL_044", "SERIAL_045",
                                      "SERIAL_046", "SERIAL_047", "SERIAL_048", "SERIAL_049", "SERIAL_050",
                                      "SERIAL_051", "SERIAL_052", "SERIAL_053", "SERIAL_054", "SERIAL_055",
                                      "SERIAL_056", "SERIAL_057", "SERIAL_058", "SERIAL_059", "SERIAL_060",
                                      "SERIAL_061", "SERIAL_062", "SERIAL_063", "SERIAL_064", "SERIAL_065",
                                      "SERIAL_066", "SERIAL_067", "SERIAL_068", "SERIAL_069", "SERIAL_070",
                                      "SERIAL_071", "SERIAL_072", "SERIAL_073", "SERIAL_074", "SERIAL_075",
                                      "SERIAL_076", "SERIAL_077", "SERIAL_078", "SERIAL_079", "SERIAL_080",
                                      "SERIAL_081", "SERIAL_082", "SERIAL_083", "SERIAL_084", "SERIAL_085",
                                      "SERIAL_086", "SERIAL_087", "SERIAL_088", "SERIAL_089", "SERIAL_090",
                                      "SERIAL_091", "SERIAL_092", "SERIAL_093", "SERIAL_094", "SERIAL_095",
                                      "SERIAL_096", "SERIAL_097", "SERIAL_098", "SERIAL_099", "SERIAL_100",
                                      "SERIAL_101", "SERIAL_102", "SERIAL_103", "SERIAL_104", "SERIAL_105",
                                      "SERIAL_106", "SERIAL_107", "SERIAL_108", "SERIAL_109", "SERIAL_110",
                                      "SERIAL_111", "SERIAL_112", "SERIAL_113", "SERIAL_114", "SERIAL_115",
                                      "SERIAL_116", "SERIAL_117", "SERIAL_118", "SERIAL_119", "SERIAL_120",
                                      "SERIAL_121", "SERIAL_122", "SERIAL_123", "SERIAL_124", "SERIAL_125",
                                      "SERIAL_126", "SERIAL_127", "SERIAL_128", "SERIAL_129", "SERIAL_130",
                                      "SERIAL_131", "SERIAL_132", "SERIAL_133", "SERIAL_134", "SERIAL_135",
                                      "SERIAL_136", "SERIAL_137", "SERIAL_138", "SERIAL_139", "SERIAL_140",
                                      "SERIAL_141", "SERIAL_142", "SERIAL_143", "SERIAL_144", "SERIAL_145",
                                      "SERIAL_146", "SERIAL_147", "SERIAL_148", "SERIAL_149", "SERIAL_150"
            };

            // Starts true; only a missing licence file, missing registry keys or a count that has
            // reached "0" set it to false.
            bool bReg = true;

            try
            {
                if (A4Adb)
                {
                    string regKey = "SOFTWARE\\Contoso Planning Systems\\D4G98HR5492RTFP99\\";
                    string serialKey = "SOFTWARE\\zCPS\\";
                    RegistryKey myKey = null;
                    RegistryKey mySerialKey = null;
                    string Serial = string.Empty;
                    string SerialS = string.Empty;

                    bool bDispError = true;
                    // The number of active users in the database, compared with the licence level
                    // below.
                    int nUsers = ActApp.ActFramework.ActDatabase.GetActiveUsersCount(); // get enabled actacc licenses in db
                    int iLicLevel = 0;

                    int iDayCount = 0;
                    string sDBPath = ActApp.ActFramework.SupplementalFileManager.Workgroup.Path;
                    System.IO.StreamReader reader = null;
                    try
                    {
                        // The licence path is the workgroup path, then the SharedInformation
                        // folder name, then Advisor.lic.
                        string f = ActApp.ActFramework.SupplementalFileManager.Workgroup.Path + "\\" + SupplementalType.SharedInformation.ToString() + "\\Advisor.lic";
                        reader = File.OpenText(f);
                    }
                    catch
                    {
                        MessageBox.Show("could not open license file in " +  ActApp.ActFramework.SupplementalFileManager.Workgroup.Path 
                            + "\\" + SupplementalType.SharedInformation.ToString());
                        // A missing or unreadable file shows its folder and fails the check, which
                        // skips the token comparison.
                        bReg = false;
                    }

                    if (bReg)
                    {
                        // Splitting on these separators turns "SERIAL_001, SERIAL_002" into
                        // "SERIAL_001", "", "SERIAL_002"; the comma and the space each make a
                        // split, so an empty token appears between them.
                        char[] Marker = new char[] { ' ', ',', '.', ':', '\t', '\n' };
                        string Temp = String.Empty;
                        string[] serialArray = new string[255];

                        Temp += reader.ReadToEnd();
                        serialArray = Temp.Split(Marker);
                        reader.Close();

                        // Tokens are compared by position: token i must equal serialNumbers[i], so
                        // the token at position 2 equal to "SERIAL_003" gives licence level 3.
                        for (int i = 0; i < serialNumbers.Length; i++)
                        {
                            // TrimEnd with an empty array strips trailing white space, so a "\r"
                            // left at a line end does not spoil the match.
                            if (serialNumbers[i] == serialArray[i].TrimEnd(new char[] { }))
                            {
                                iLicLevel = i + 1;
                                // Both registry keys are opened writable under the level's subkey,
                                // because the countdown below writes to them.
                                myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey((regKey + "\\" + iLicLevel.ToString()), true);
                                mySerialKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey((serialKey + "\\" + iLicLevel.ToString()), true);

                                // A missing key in either place shows the reinstall message, fails
                                // the check and stops the scan.
                                if (myKey == null || mySerialKey == null)
                                {
                                    MessageBox.Show("Please reinstall ActwelvoDor Workstation or email support@helpdesk.example",
                                        "ActwelvoDor is Not Fully Installed");
                                    bReg = false;
                                    break;
                                }
                                Serial = myKey.GetValue("D4G98HR5492RTFP99").ToString();
                                SerialS = mySerialKey.GetValue("D4G98HR5492RTFP99").ToString();

                                if (bReg == true)
                                {
                                    // Both registry copies must hold the same serial as the file
                                    // before the user count is checked.
                                    if (Serial == serialNumbers[i] && SerialS == serialNumbers[i])
                                    {
                                        // The countdown below runs when the level is below the
                                        // active user count; for example level 3 with 5 users
                                        // enters it, while level 5 with 5 users does not.
                                        if (iLicLevel < nUsers) // it's a bad serial number if there aren't enough licenses
                                        {
                                            bDispError = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // bDispError is false here exactly when a matching serial had a level below
                    // the user count, so this block shows the over-limit message.
                    if (bDispError == false)
                    {
                        // Value "V" holds the last date the message was shown, so the counter
                        // below drops at most once per calendar day.
                        if (myKey.GetValue("V").ToString() != System.DateTime.Now.ToShortDateString())
                        {
                            //make sure the key is there
                            if (myKey.GetValue(" ") != null && mySerialKey.GetValue(" ") != null)
                            {
                                // The day counter " " goes down one step on each new day; "5"
                                // written as a string and 4 written as a number both read back
                                // through ToString as "5" and "4". At "0" the check fails.
                                switch (myKey.GetValue(" ").ToString())
                                {
                                    case "5":
                                        iDayCount = 5;
                                        myKey.SetValue(" ", 4);
                                        mySerialKey.SetValue(" ", 4);
                                        break;
                                    case "4":
                                        iDayCount = 4;
                                        myKey.SetValue(" ", 3);
                                        mySerialKey.SetValue(" ", 3);
                                        break;
                                    case "3":
                                        iDayCount = 3;
                                        myKey.SetValue(" ", 2);
                                        mySerialKey.SetValue(" ", 2);
                                        break;
                                    case "2":
                                        iDayCount = 2;
                                        myKey.SetValue(" ", 1);
                                        mySerialKey.SetValue(" ", 1);
                                        break;
                                    case "1":
                                        iDayCount = 1;
                                        myKey.SetValue(" ", 0);
                                        mySerialKey.SetValue(" ", 0);
                                        break;
                                    case "0":
                                        bReg = false;
                                        break;
                                }
                            }
                            else
                            {
                                // With no counter present, both keys start at "5" and are stamped
                                // with today.
                                iDayCount = 5;
                                myKey.SetValue(" ", "5");
                                mySerialKey.SetValue(" ", "5");
                                myKey.SetValue("V", System.DateTime.Now.ToShortDateString());
                                mySerialKey.SetValue("V", System.DateTime.Now.ToShortDateString());
                            }
                        }

                        // The count shown is read back after the decrement; a stored "3" on a new
                        // day becomes 2, and the message says 2 days.
                        iDayCount = System.Convert.ToInt16(myKey.GetValue(" "));
                        // Stamping today again means later checks on the same day leave the
                        // counter as it is.
                        myKey.SetValue("V", System.DateTime.Now.ToShortDateString());
                        mySerialKey.SetValue("V", System.DateTime.Now.ToShortDateString());

                        MessageBox.Show("You have exceeded the number of enabled logon users in your database.\r\n" +
                            "To correct this, disable the logon for undesired users or call 555-010-0199 to increase your license level.\r\n" +
                            "You have " + iDayCount.ToString() + " days to correct this issue.", "ActwelvoDor License Error");
                    }

                    if (bReg == false)
                    {
                        // A failed check calls the host's database-open command.
                        ActApp.UIDatabaseManager.OpenDatabase(); // can't work
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception is only logged, and the method then returns the current
                // bReg, which can still be true.
                swriter.Write("CheckRegistration EXCEPT= " + ex.ToString() + " \r\n");
            }

            // Also returns true when the custom fields are absent, because the whole check is then
            // skipped.
            return bReg;
        }

        /// <summary>
        /// Probes three custom contact fields; each probe has its own try, so every missing field
        /// is logged and any one of them makes the result false. It also writes the A4Adb field
        /// directly.
        /// </summary>
        private bool CheckForA4ADb()
        {

            // Before OnLoad has run there is no application to probe.
            if (ActApp == null) return false;

            try
            {
                A4Adb = true;
                try
                {
                    ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1acct10_053323328");
                }
                catch (Exception ex)
                {
                    swriter.Write("CheckA4Adb (CUST_ContactsTable1_053316.CUST_1acct10_053323328) EXCEPT= " + ex.ToString() + " \r\n");
                    A4Adb = false;
                }
                try
                {
                    ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1MailAddressLabel_032145593");
                }
                catch (Exception ex)
                {
                    swriter.Write("CheckA4Adb (CUST_ContactsTable1_053316.CUST_1MailAddressLabel_032145593) EXCEPT= " + ex.ToString() + " \r\n");
                    A4Adb = false;
                }
                try
                {
                    ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1Policy10Insured_030736410");
                }
                catch (Exception ex)
                {
                    swriter.Write("CheckA4Adb (CUST_ContactsTable2_043854.CUST_1Policy10Insured_030736410) EXCEPT= " + ex.ToString() + " \r\n");
                    A4Adb = false;
                }

            }

            catch (Exception ex)
            {
                swriter.Write("CheckA4Adb EXCEPT= " + ex.ToString() + " \r\n");
            }

            return A4Adb;
        }

        /// <summary>
        /// Builds the plug-in menu. Any existing button with this URN is removed first so a second
        /// logon does not add a duplicate. A new button goes on the "Connected Menus" bar, the Help
        /// button is moved back to the end, one icon sub-item is added per menu text, and each
        /// sub-command URN is registered with its handler. Any exception, such as a missing icon
        /// file, is logged and leaves the steps after it undone.
        /// </summary>
        private void AddA4AMenuItem(string urn, string MenuText)
        {
            try
            {
                if (CommandBarItemExists(urn))
                {
                    RemoveCommandBarItem(urn);
                }
                // Get a reference to the command bar.
                CommandBar commandBar = ActApp.Explorer.CommandBarCollection["Connected Menus"] as CommandBar;

                // Create a new command bar button.
                CommandBarButton commandButton = new CommandBarButton("&welvoDor",
                    "Advisors",
                    null,
                    urn,
                    null,
                    null,
                    "welvoDor");

                // Set the display style to show an icon and text.
                commandButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.IconAndText;

                // Add the button.
                commandBar.ControlCollection.Add(commandButton);
                // Kept so the button can be found again when it is removed.
                Command = commandButton;

                IEnumerator iterCB = commandBar.ControlCollection.GetEnumerator();
                CommandBarButton cbTemp;

                while (iterCB.MoveNext())
                {
                     cbTemp = iterCB.Current as CommandBarButton;
                     // Help is removed and added back so it stays the last entry, after the new
                     // button.
                     if (cbTemp.Text == "&Help")
                     {
                         cbTemp.Parent.RemoveAt(cbTemp.Parent.IndexOf(cbTemp));
                         commandBar.ControlCollection.Add(cbTemp);
                         break;
                     }
                }

                // icons for the submenu items
                Icon[] directoryIcons = new Icon[]
                    {
                        new Icon("C:\\Program Files\\A4A\\global age3.ico"),
                        new Icon("C:\\Program Files\\A4A\\preferred3.ico"),
                        new Icon("C:\\Program Files\\A4A\\contains3.ico"),
                        new Icon("C:\\Program Files\\A4A\\lookup3.ico"),
                        new Icon("C:\\Program Files\\A4A\\dollar3.ico")
                    };

                // The button just added, looked up by its URN, becomes the parent of the
                // sub-items.
                CommandBarControl connectedMenus = ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn];
                CommandBarButton subCtl = null;


                // Index i pairs each menu text with its tooltip and icon; each sub-item's URN is
                // the root URN plus "/" plus the text.
                for (int i = 0; i < sMenuArray.Length; i++)
                {
                    subCtl = new CommandBarButton(sMenuArray[i],
                                                  sMenuToolTip[i],
                                                  null,
                                                  urn + "/" + sMenuArray[i],
                                                  directoryIcons[i]);
                    subCtl.DisplayStyle = CommandBarControl.ItemDisplayStyle.Icon;
                    connectedMenus.AddSubItem(subCtl);
                }

                // Each registered string must equal the URN built in the loop above, or the menu
                // item has no handler.
                ActApp.RegisterCommand(sUrn + "/Calculate financial totals", new CommandHandler(CallMoneyCalcsFromMenu),
                        RegisterType.Both);
                ActApp.RegisterCommand(sUrn + "/Global age update", new CommandHandler(CallGlobalAgeUpdateFromMenuClick),
                        RegisterType.Both);
                ActApp.RegisterCommand(sUrn + "/Contains lookup", new CommandHandler(ContainsLookup),
                        RegisterType.Both);
                ActApp.RegisterCommand(sUrn + "/Last name lookup", new CommandHandler(LastNameLookup),
                        RegisterType.Both);
                ActApp.RegisterCommand(sUrn + "/Update preferred mailing address", new CommandHandler(GlobalMailingAddressUpdate),
                        RegisterType.Both);
            }
            catch (Exception ex)
            {
                swriter.Write("AddA4aMenuItem EXCEPT= " + ex.ToString() + " \r\n");
            }
        }

        /// <summary>
        /// Any exception during the lookup, for example a missing command bar, is treated as no
        /// item.
        /// </summary>
        private bool CommandBarItemExists(string urn)
        {
            try
            {
                CommandBar commandBar = ActApp.Explorer.CommandBarCollection["Connected Menus"] as CommandBar;
                if (commandBar.ControlCollection[urn] == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the button by URN, stores it in Command and removes it from the command bar.
        /// </summary>
        private void RemoveCommandBarItem(string urn)
        {
            CommandBar commandBar = ActApp.Explorer.CommandBarCollection["Connected Menus"] as CommandBar;

            this.Command = commandBar.ControlCollection.Find(urn);
            commandBar.ControlCollection.Remove(this.Command);
        }

        /// <summary>
        /// True when the "Connected Menus" bar holds a control with this URN.
        /// </summary>
        private bool MenuItemExists(string urn)
        {
            if (ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn] == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Cuts the URN at the last "/", so "a/b/c" becomes "a/b"; a URN with no "/" makes
        /// LastIndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetParentControlURN(string urn)
        {
            return urn.Substring(0, urn.LastIndexOf("/"));
        }

        /// <summary>
        /// Revokes each sub-command and removes it from its parent, which is found by cutting the
        /// URN back to the last "/". For example, ".../welvoDor/Contains lookup" becomes
        /// ".../welvoDor".
        /// </summary>
        private void RemoveMenuItem(string urn)
        {
            try
            {
                for (int i = 0; i < sMenuArray.Length; i++)
                {
                    // Revoking the command first detaches its handler before the sub-item leaves
                    // the menu; an exception ends the loop, so the remaining sub-items stay in
                    // place.
                    ActApp.RevokeCommand(urn + "/" + sMenuArray[i]);
                    CommandBarControl connectedMenus = 
                        ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn + "/" + sMenuArray[i]];
                    ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[GetParentControlURN(urn + "/" + sMenuArray[i])].RemoveSubItem(connectedMenus);
                }
            }
            catch (Exception ex)
            {
                swriter.Write("RemoveMenuItem EXCEPT= " + ex.ToString() + " \r\n");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Menu command handler without an action.
        /// </summary>
        /// <param name="sDummy">The command argument.</param>
        private void A4AMenuClick(string sDummy)
        {
           
        }

        /// <summary>
        /// Adds the web tab once per layout. A WebInfoTabForm is created only to provide its tab
        /// page; a WebBrowser docked to fill that page loads a fixed page, and the page is added to
        /// the current layout. tabCreated is set only after success, so a failure is retried on the
        /// next view load.
        /// </summary>
        private void CreateWebInfoTab()
        {
            try
            {
                if (!tabCreated)
                {
                    // A new form is made on each creation, and webForm then points at the latest
                    // one.
                    webForm = new WebInfoTabForm();
                    // create the WebBrowser control that loads the page asynchronously
                    WebBrowser webctl = new System.Windows.Forms.WebBrowser();


                    webctl.Parent = webForm.tabWebInfoPage1;

                    webctl.Visible = true;

                    // set dock to fill 
                    webctl.Dock = DockStyle.Fill;

                    webctl.Navigate("http://www.webinfo.example/webinfo_tab3.htm");

                    // Adding the page to the current layout is what makes it appear as a tab in
                    // the contact detail view.
                    ActApp.UILayoutDesignerManager.AddTabToCurrentLayout(webForm.tabWebInfoPage1);                     

                    tabCreated = true;
                }
            }


            catch (Exception ex)
            {
                swriter.Write("CreateWebInfoTab EXCEPT= " + ex.ToString() + " \r\n");
            }
        }
        #endregion

        #region Event handlers  Fields.FieldChanged
        private void Fields_FieldChanged(string fieldName)
        {
        }

        private void CallMoneyCalcsFromMenu(string sDummy)
        {
            // The menu command handlers below ignore their string argument and pass the
            // application to the helper classes.
            CalculationClass1.CallMoneyCalcsFromMenu(ActApp);
        }
        private void CallGlobalAgeUpdateFromMenuClick(string sDummy)
        {
            // alBDateFields is filled in ActApp_Open, so before a database open this passes an
            // empty list.
            AgeCalculationClass1.CallGlobalAgeUpdateFromMenuClick(ActApp, alBDateFields);
        }

        private void ContainsLookup(string sDummy)
        {
            LookupsClass1.ContainsLookup(ActApp);
        }
        private void LastNameLookup(string sDummy)
        {
            LookupsClass1.LastNameLookup(ActApp);
        }

        private void GlobalMailingAddressUpdate(string sDummy)
        {
            try
            {
                // The helper is given the same log writer before it runs, so its own logging goes
                // to the same file.
                MailingAddressClass1.swriter = swriter;
                MailingAddressClass1.GlobalMailingAddressUpdate(ActApp);
            }
            catch (Exception ex)
            {
                swriter.Write("GlobalMailingAddressUpdate EXCEPT= " + ex.ToString() + " \r\n");
            }
        }
       
        /// <summary>
        /// Recalculates dependent fields when the user leaves a hooked field, and is replayed by
        /// the timer with e set to null. The field name comes from the control's AccessibleName,
        /// set by IterateControls; the shown text comes from a child control. The switch then
        /// either recalculates an age slot or fills spouse name fields on cStored. Errors are
        /// logged, and the handler returns without changes when the text is "...".
        /// </summary>
        private void MyTextLeave(object Sender, EventArgs e)
        {
            if (!bLoaded) return;

            string sControl = "";

            string sFieldValue = "";

            string accName = "";

            int iCindex = -1;

            try
            {
                try
                {
                    UserControl NUP = Sender as UserControl;

                    // Anything that is not a UserControl is logged and ignored.
                    if (NUP == null) { swriter.Write("MyLeave EXCEPT NUP == null \r\n"); return; }

                    // With no child controls the text stays the container's ToString or the
                    // parent's text.
                    accName = NUP.Parent.Text;

                    if (NUP.GetContainerControl() != null) accName = NUP.GetContainerControl().ToString();

                    Control ctlTest = null;
                    sControl = NUP.AccessibleName;
                    int iCount = NUP.Controls.Count;

                    // The text is taken from child 0 for the two spouse name fields and from child
                    // 1 for the others; a control with only one child gives child 0's text.
                    for (int i = 0; i < iCount; i++)
                    {
                        ctlTest = NUP.Controls[i];
                        accName = ctlTest.Text;
                        if (i == 0 && (sControl == "TBL_CONTACT.CUST_SpouseLastName_095746096" || sControl == "TBL_CONTACT.SPOUSENAME"))
                        {
                            break;
                        }
                        if (i == 1)
                        {
                            break;
                        }
                    }

                    sFieldValue = accName;

                }
                catch (Exception ex)
                {
                    swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                }

                DateTime dtBDate = DateTime.Now;
             
                swriter.Write("MyLeave= " + sControl + " \r\n");

                // An empty or unknown name gives no descriptor, which is logged and ends the
                // handler.
                ContactFieldDescriptor cfd = ActApp.ActFramework.Contacts.GetContactFieldDescriptor(sControl);
                if (cfd == null) { swriter.Write("MyLeave= Could NOT get fielddescrp: " + sControl + " \r\n"); return; }

                // Age slot of this field: its position in alBDateFields, or -1 for a field that is
                // not a birthdate.
                iCindex = alBDateFields.IndexOf(cfd);

                // A missing contact is only logged; the case code below still runs with cStored
                // null.
                if (cStored == null)
                {
                    swriter.Write("MyLeave= Could NOT get Current Contact:  \r\n");
                }

                // "..." is taken as an empty pick-list display and leaves every field unchanged.
                if (sFieldValue == "...")
                {
                    swriter.Write("MyLeave= sFieldValue=NULL:  \r\n");
                    return;
                }

                // Matches on the column name without its table prefix; any column not listed here
                // changes nothing.
                switch (cfd.ColumnName)
                {
                    case "CUST_SpouseLastName_095746096":
                        // The name cases are skipped during the timer replay, so a replay never
                        // rewrites names.
                        if (bDateOnly) return;
                        // When the spouse last name is empty, the three spouse name parts are
                        // cleared and saved at once with Update.
                        if (cfd.GetValue(cStored) == null)
                        {
                            MailingAddressClass1.sFirst.SetValue(cStored, string.Empty);
                            MailingAddressClass1.sMiddle.SetValue(cStored, string.Empty);
                            MailingAddressClass1.sSal.SetValue(cStored, string.Empty);
                            cStored.Update();
                        }
                        break;
                    case "BIRTHDATE": //"TBL_CONTACT.BIRTHDATE":
                        // The old age is blanked before parsing, so text that cannot be read
                        // leaves the age empty.
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        // The comparison with "1/1/0001", DateTime.MinValue in a month/day/year
                        // short date, decides whether a date was entered. An empty text makes
                        // Convert.ToDateTime throw FormatException, which the outer catch logs;
                        // "3/15/1960" passes and the age and retirement age are recalculated.
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            // if value, then do things
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                if (alBDateFields == null) { swriter.Write("MyLeave EXCEPT alBDateFields==null \r\n"); }
                                // GetCurrentAge gets the slot index, so each birthdate updates its
                                // own age field.
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }

                            if (cfd.ColumnName == "BIRTHDATE")
                            {
                                try
                                {
                                    // Argument 1 selects the contact's retirement age; the spouse
                                    // case passes 2.
                                    AgeCalculationClass1.GetRetireAge(ActApp, cStored, dtBDate, 1);
                                }
                                catch (Exception ex)
                                {
                                    swriter.Write("MyLeave EXCEPT GetRetireAge= " + ex.ToString() + " \r\n");
                                }
                            }
                            if (cfd.ColumnName == "CUST_BirthDateSpouse_114720659")
                            {
                                AgeCalculationClass1.GetRetireAge(ActApp, cStored, dtBDate, 2);
                            }
                        }

                        break;
                    case "CUST_BirthDateSpouse_114720659":
                        // Same steps as the contact's birthdate, with the spouse's retirement age,
                        // number 2.
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            // if value then do things
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                if (alBDateFields == null) { swriter.Write("MyLeave EXCEPT alBDateFields==null \r\n"); }
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }

                            if (cfd.ColumnName == "CUST_BirthDateSpouse_114720659")
                            {
                                try
                                {
                                    AgeCalculationClass1.GetRetireAge(ActApp, cStored, dtBDate, 2);
                                }
                                catch (Exception ex)
                                {
                                    swriter.Write("MyLeave EXCEPT GetRetireAge= " + ex.ToString() + " \r\n");
                                }
                            }
                            if (cfd.ColumnName == "CUST_BirthDateSpouse_114720659")
                            {
                                AgeCalculationClass1.GetRetireAge(ActApp, cStored, dtBDate, 2);
                            }
                        }
                        break;
                    case "CUST_Child1DOB_080800655":
                        // The child dates only get their current age; no retirement age is
                        // computed for them.
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }
                        }
                        break;
                    case "CUST_Child2DOB_080826530":
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }
                        }
                        break;
                    case "CUST_Child3DOB_080838045":
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }
                        }
                        break;
                    case "CUST_Child4DOB_080857592":
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }

                        }
                        break;
                    case "CUST_1Child5DOB_080915888":
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }

                        }
                        break;
                    case "CUST_1Child6DOB_080930404":
                        AgeCalculationClass1.BlankCurrentAge(cStored, iCindex);
                        if (System.Convert.ToDateTime(sFieldValue).ToShortDateString() != "1/1/0001")
                        {
                            // if value then do things
                            try
                            {
                                dtBDate = System.Convert.ToDateTime(sFieldValue);
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT dtBDate= " + ex.ToString() + " \r\n");
                            }

                            try
                            {
                                AgeCalculationClass1.GetCurrentAge(cStored, dtBDate, alBDateFields.IndexOf(cfd));
                            }
                            catch (Exception ex)
                            {
                                swriter.Write("MyLeave EXCEPT GetCurrentAge= " + ex.ToString() + " \r\n");
                            }

                        }
                        break;

                    // Keeps the spouse last name (sLast) and salutation (sSal) in step with the
                    // spouse name text. Example with sLast empty and text "Pat": the contact's
                    // last name goes into sLast and "Pat" into sSal if sSal is empty. With empty
                    // text, the last step clears sLast, sMiddle and sSal.
                    case "SPOUSENAME":
                        if (bDateOnly) return;

                        // A spouse last name already present means the salutation is overwritten
                        // with the current spouse name text.
                        if (MailingAddressClass1.sLast.GetValue(cStored) != null)
                        {
                            // we have a last name so save the old spousename
                            MailingAddressClass1.sSal.SetValue(cStored, sFieldValue);
                        }

                        if (MailingAddressClass1.sLast.GetValue(cStored) == null)
                        {
                            // This branch also runs for empty text, and the final step below then
                            // clears what it set.
                            if ((cfd.GetValue(cStored) != null || sFieldValue.Length <= 0))
                            {
                                // move the existing last name to the last name column in case it is
                                // left in spousename rather than last name
                                MailingAddressClass1.sLast.SetValue(cStored, cStored.LastName);
                                // then copy the spousename to sal if it is empty
                                if (MailingAddressClass1.sSal.GetValue(cStored) == null)
                                {
                                    MailingAddressClass1.sSal.SetValue(cStored, sFieldValue);
                                }
                            }   
                        }

                        if (cfd.GetValue(cStored) != null || sFieldValue.Length > 0)
                        {
                            // A spouse last name already there is kept.
                            if (MailingAddressClass1.sLast.GetValue(cStored) == null) MailingAddressClass1.sLast.SetValue(cStored, cStored.LastName);
                            if (MailingAddressClass1.sSal.GetValue(cStored) == null)  MailingAddressClass1.sSal.SetValue(cStored, sFieldValue);
                        }

                        // An empty spouse name clears the three dependent name parts.
                        if (sFieldValue.Length <= 0)
                        {
                            MailingAddressClass1.sLast.SetValue(cStored, string.Empty);
                            MailingAddressClass1.sMiddle.SetValue(cStored, string.Empty);
                            MailingAddressClass1.sSal.SetValue(cStored, string.Empty);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                swriter.Write("MyLeave EXCEPT= " + ex.ToString() + " \r\n");
            }
        }
        #endregion

        #region NuPickControl Manipulation
        /// <summary>
        /// Gets the value property of the control.
        /// </summary>
        private string GetPropertyValue(string pName, Control control)
        {
            // Reads a property by name through reflection and returns its text; a null property
            // value makes ToString throw to the caller. IterateControls uses it to read FieldName.
            Type viewType = control.GetType();
            return viewType.InvokeMember(pName,
                System.Reflection.BindingFlags.GetProperty, null, control, null).ToString();
        }

        private TextBox GetTextBoxPropertyValue(string pName, Control control)
        {
            // Like GetPropertyValue, but returns the property value as a TextBox, or null when it
            // is not one.
            Type viewType = control.GetType();
            return viewType.InvokeMember(pName,
                System.Reflection.BindingFlags.GetProperty, null, control, null) as TextBox;
        }
        #endregion

        /// <summary>
        /// With bKill false, replays MyTextLeave over every hooked control, returning early unless
        /// bLoaded is set; with bKill true, which skips that check, it unhooks the Leave handlers,
        /// empties CtlArray and takes the browser off the tab page.
        /// </summary>
        private void UpdateControls(bool bKill)
        {
            if (!bLoaded && !bKill) return;

            IEnumerator iTor = CtlArray.GetEnumerator();

            while (iTor.MoveNext())
            {
                // Each control has its own try, so one failing control does not stop the rest.
                UserControl fieldControl = iTor.Current as UserControl;

                try
                {
                    // remove the event handler for Leave events
                    if (bKill) fieldControl.Leave -= new System.EventHandler(MyTextLeave);
                    else MyTextLeave(fieldControl, null);
                }
                catch (Exception ex)
                {
                    swriter.Write("EXCEPT UpdateArray " + ex.ToString() + "\r\n");
                }
            }

            if (bKill)
            {
                // Emptied after the unhook loop, so the loop still sees every control.
                CtlArray.Clear();

                // Each child of the tab page is cast to WebBrowser; failures inside the try are
                // ignored, and Dispose runs after it.
                int iL = webForm.tabWebInfoPage1.Controls.Count;

                for (int i = 0; i < iL; i++)
                {
                    // remove the WebBrowser control that loads the page asynchronously
                    WebBrowser webctl = webForm.tabWebInfoPage1.Controls[i] as WebBrowser;
                    try
                    {
                        System.Reflection.FieldInfo fi =
                            typeof(AxHost).GetField("oleSite", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        object oleSite = fi.GetValue(webctl);
                        System.GC.SuppressFinalize(oleSite);
                        webForm.tabWebInfoPage1.Controls.Remove(webForm.tabWebInfoPage1.Controls[i]);
                    }
                    catch { }
                    webctl.Dispose();
                    webctl = null;
                }
            }
        }

        /// <summary>
        /// Walks the whole control tree depth first and hooks every pick-list control whose
        /// FieldName is one of the ten target fields. The control type is matched by its full type
        /// name string. A matched control gets exactly one MyTextLeave handler, its field name in
        /// AccessibleName for MyTextLeave to read, and one entry in CtlArray.
        /// </summary>
        private void IterateControls(Control parent, bool bDialog)
        {
            // Get the control type
            string strControlType = "";

            UserControl uc = null;

            // Iterate through the controls
            foreach (Control child in parent.Controls)
            {
                // Setting up the event listeners.
                // Determine which control type.
                strControlType = child.GetType().ToString();

                // Pick-list controls are recognised only by their full type name.
                if (strControlType == "Act.UI.PickList.NuPicklistControl")
                {
                    string myAccName = "";

                    try
                    {
                        Type viewType = child.GetType();

                        // iterate over the list
                        System.Reflection.PropertyInfo[] properties = viewType.GetProperties();

                        myAccName = "";
                        foreach (System.Reflection.PropertyInfo membr in properties)
                        {
                            // Only a string property named FieldName is used; without one the name
                            // stays empty and nothing is hooked.
                            if (membr.Name == "FieldName" && membr.PropertyType == typeof(string))
                            {
                                myAccName = GetPropertyValue(membr.Name, child); // found it so move along
                                break;
                            }

                        }

                        // The body runs once per property, but detaching before attaching and the
                        // Contains check leave one handler and one list entry.
                        foreach (System.Reflection.PropertyInfo membr in properties)
                        {
                            if (myAccName.Length > 0)
                            {
                                if (myAccName == sTargetField1 || myAccName == sTargetField2 || myAccName == sTargetField3
                                     || myAccName == sTargetField4 || myAccName == sTargetField5 || myAccName == sTargetField6
                                     || myAccName == sTargetField7 || myAccName == sTargetField8 || myAccName == sTargetField9
                                     || myAccName == sTargetField10)
                                {
                                    uc = child as UserControl;
                                    uc.Leave -= new System.EventHandler(this.MyTextLeave);
                                    uc.Leave += new System.EventHandler(this.MyTextLeave);
                                    uc.AccessibleName = myAccName;
                                    if (!CtlArray.Contains(uc)) CtlArray.Add(uc);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error is shown to the user, and the scan still continues into this
                        // control's children below.
                        MessageBox.Show("IterateControls: (AssignEvents) " + ex.Message);
                    }

                }

                // Recursion also enters matched pick-list controls, so nested pick-lists are found
                // too.
                if (child.Controls.Count > 0)
                {
                    IterateControls(child, bDialog);
                }
            }

        }// end of IterateControls

    }
}
