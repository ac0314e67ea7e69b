using System;
using System.Data;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using Act.Framework.Contacts;
using Act.Shared.Collections;
using Act.UI.Core;
namespace _welvoDor
    {
    public class AgeCalculationClass1
        {

        private static bool bStop = false;
        static string[] sBDateFldNames = new string[]{ "TBL_CONTACT.BIRTHDATE",
                                   "TBL_CONTACT.CUST_BirthDateSpouse_114720659",
                                   "TBL_CONTACT.CUST_Child1DOB_080800655",
                                   "TBL_CONTACT.CUST_Child2DOB_080826530",
                                   "TBL_CONTACT.CUST_Child3DOB_080838045",
                                   "TBL_CONTACT.CUST_Child4DOB_080857592",
                                   "TBL_CONTACT.CUST_1Child5DOB_080915888",
                                   "TBL_CONTACT.CUST_1Child6DOB_080930404"
                               };
        static string[] sAgeFldNames = new string[]{
                                       "TBL_CONTACT.CUST_Age_104429368",
                                       "TBL_CONTACT.CUST_AgeSpouse_104442962",
                                       "TBL_CONTACT.CUST_1Child1age_094300501",
                                       "TBL_CONTACT.CUST_1Child2age_094319157",
                                       "TBL_CONTACT.CUST_1Child3age_094333281",
                                       "TBL_CONTACT.CUST_1Child4age_094344217",
                                       "TBL_CONTACT.CUST_1Child5age_094355902",
                                       "TBL_CONTACT.CUST_1Child6age_094425897"
                                   };

        public static ContactFieldDescriptor cReqDisDate = null;
        public static ContactFieldDescriptor sReqDisDate = null;
        public static ArrayList alAgeFields = new ArrayList();

        // Returns an Array of Birthdate Fields given an Act application
        public static ArrayList GetBirthdateFields(Act.UI.ActApplication ActApp)
            {
            ArrayList alBDateFlds = new ArrayList();

			// A field that fails to resolve keeps its place as null, so each birthdate stays paired
			// by position with its age field.
			for (int x = 0; x < sBDateFldNames.Length; x++)
				{
				try
					{
					alBDateFlds.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(sBDateFldNames[x], true));
					}
				catch{ alBDateFlds.Add(null); }
				}
            // These lookups have no try/catch, so a missing birth text field throws to the caller.
            cfdBirthTextC = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1BirthText_061033343", true);
            cfdBirthTextS = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1BirthTextSpouse_061055390", true);
            return alBDateFlds;
            }

        // Fills the list of age fields given an Act application
        public static void GetAgeFields(Act.UI.ActApplication ActApp)
            {
            cReqDisDate = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1ReqDistributionDate_054231484");
            sReqDisDate = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1ReqDistributionDateSpou_054242625");

			alAgeFields.Clear();
			for (int x = 0; x < sAgeFldNames.Length; x++)
				{
				try
					{
					// The list is cleared first and a field that fails to resolve keeps its place as
					// null, so the list lines up with this database's birthdate list.
					alAgeFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(sAgeFldNames[x], true));
					}
				catch{ alAgeFields.Add(null); }
				}
            }


        // Update ages and retire dates in entire database through custom menu item.
        public static void CallGlobalAgeUpdateFromMenuClick(Act.UI.ActApplication ActApp, ArrayList alBDateFlds)
            {
            AgeCalculationClass1.bStop = false;
            ProgressForm frmProgressBar = new ProgressForm();
            frmProgressBar.Show();
            frmProgressBar.button1.Refresh();
            // Saves pending edits to the current contact before the loop reads and overwrites its
            // fields.
            if (ActApp.ApplicationState.CurrentContact != null) ActApp.ApplicationState.CurrentContact.Update();          //save the current contact

            ContactList cCurrentContactRecords = null;                //Get the record list
            ContactFieldDescriptor cBDateFld = null;
            ContactFieldDescriptor cAgeFld = null;

            //Hook the progress form button to the kill calcs method
            frmProgressBar.button1.Click += new EventHandler(AgeCalculationClass1.KillCalcs);

            frmProgressBar.progressBar1.Step = 1; //Set the value for each step of the progress bar.
            cCurrentContactRecords = ActApp.ApplicationState.CurrentContactList;
            // With an empty list the loop is skipped; the form is still disposed and the message
            // shown.
            if (cCurrentContactRecords.Count > 0)
                {
                frmProgressBar.progressBar1.Maximum = cCurrentContactRecords.Count;
                for (int i = 0; i < cCurrentContactRecords.Count; i++)
                    {
                    // bStop is set from the cancel dialog; checking it in both loops stops work
                    // within the current field.
                    if (AgeCalculationClass1.bStop == true) break;
                    for (int iBDateFld = 0; iBDateFld < alBDateFlds.Count; iBDateFld++)
                        {
                        if (AgeCalculationClass1.bStop == true) break;
                        cBDateFld = (ContactFieldDescriptor)alBDateFlds[iBDateFld];
                        // Age fields are matched to birthdate fields by position. A pair with a
                        // field that failed to load in either lookup is skipped.
                        cAgeFld = (ContactFieldDescriptor)AgeCalculationClass1.alAgeFields[iBDateFld];
                        if (cBDateFld == null || cAgeFld == null) continue;
                        // An empty birthdate is expected to convert to DateTime.MinValue, which
                        // routes the field to the blanking branch below.
                        DateTime dtContactBDate = Convert.ToDateTime(cBDateFld.GetValue(cCurrentContactRecords[i]));

                        // Only do age updates/retire date changes if a birthdate exists
                        if (dtContactBDate != DateTime.MinValue)
                            {
                            AgeCalculationClass1.GetCurrentAge(cCurrentContactRecords[i], dtContactBDate, iBDateFld);

                            // Only the contact and spouse birthdates drive the distribution date
                            // and birth month text. Children get an age only.
                            if (cBDateFld.ColumnName == "BIRTHDATE")
                                AgeCalculationClass1.GetRetireAge(ActApp, cCurrentContactRecords[i], dtContactBDate, 1);
                            if (cBDateFld.ColumnName == "CUST_BirthDateSpouse_114720659")
                                AgeCalculationClass1.GetRetireAge(ActApp, cCurrentContactRecords[i], dtContactBDate, 2);
                            }
                        else
                            {
                            AgeCalculationClass1.SetCurrentAgeBlank(cCurrentContactRecords[i], iBDateFld);
                            }
                        }
                    frmProgressBar.progressBar1.PerformStep();  //Increment progress bar
                    // Lets the progress form's button run KillCalcs between contacts.
                    Application.DoEvents();
                    // Saves each contact after all of its fields are set, so a cancel mid-contact
                    // still saves the fields already changed.
                    cCurrentContactRecords[i].Update();
                    } //end with contact records
                } // end if count(contactlist) > 0

            // Finish progress bar by disposing of form, messaging user backend is complete and refreshing the current view.
            frmProgressBar.Dispose();
            MessageBox.Show("Age update complete", "welvoDor");
            ActApp.CurrentView.RefreshView(); //Force current view to refresh
            } // end method


        // Calculates and sets the age 70 1/2 distribution date and the birth month text.
     	public static void GetRetireAge(Act.UI.ActApplication ActApp, Act.Framework.Contacts.Contact curContact, DateTime contactBDate, int iWhichFld)
            {
            int ContactBdateMonth = contactBDate.Month;
            ContactFieldDescriptor curFld = null;
            ContactFieldDescriptor BirthdateAbrev = null;
            string strBirthMonthAbrev = contactBDate.ToString("m");

            if (iWhichFld == 1)
                {
                curFld = AgeCalculationClass1.cReqDisDate;
                BirthdateAbrev = AgeCalculationClass1.cfdBirthTextC;
                }
            else
                {
                curFld = AgeCalculationClass1.sReqDisDate;
                BirthdateAbrev = AgeCalculationClass1.cfdBirthTextS;
                }
            try
                {
                if (contactBDate.Month > 6)
                    {
                    // Birth months July to December land at 71 years minus 6 months and January to
                    // June at 70 years plus 6 months, so each case is half a year past the 70th
                    // birthday. For example 1950-08-15 gives 2021-02-15 and 1950-03-10 gives
                    // 2020-09-10.
                    contactBDate = contactBDate.AddYears(71);
                    contactBDate = contactBDate.AddMonths(-6);
                    }
                else
                    {
                    contactBDate = contactBDate.AddYears(70);
                    contactBDate = contactBDate.AddMonths(6);
                    }

                // Only a Feb 29 birthdate reaches this check. Adding 70 years then 6 months lands
                // in August, so Day is no longer 29 and this step does not run.
                if ((ContactBdateMonth == 2) && (contactBDate.Day == 29) && (!DateTime.IsLeapYear(contactBDate.Year)))
                    contactBDate = contactBDate.Subtract(new TimeSpan(1,0,0,0));
                }
            catch {};

            // Runs even if the date arithmetic above threw, in which case the unshifted birthdate
            // is written.
            curFld.SetValue(curContact, contactBDate);

              try
                {
                // Birth month text is written only while the field is empty, so a value already
                // entered is kept. The "m" format gives month and day in the thread's current
                // culture.
                if (BirthdateAbrev.GetValue(curContact) == null)
                    BirthdateAbrev.SetValue(curContact, strBirthMonthAbrev);
                }
            catch{}
     	}


        // Calculates, sets and changes the value of age for previously calculated age.
     	public static void GetCurrentAge(Act.Framework.Contacts.Contact curContact, DateTime contactBdate, int iAgeIndex)
            {
            ContactFieldDescriptor curFld = (ContactFieldDescriptor)AgeCalculationClass1.alAgeFields[iAgeIndex];
     		int intBirthYear = contactBdate.Year;
 			int intBirthMonth = contactBdate.Month;
			int intBirthDay = contactBdate.Day;
			int intAge = 0;
			DateTime curdate = System.DateTime.Today;

            // A future birthdate shows a message for each field and contact and leaves the age
            // unchanged.
            if (contactBdate > curdate)
                {
                MessageBox.Show("The birthdate is in the future.  Please adjust.", "welvoDor");
                }
            else
                {
                int intCurYear = curdate.Year;
                int intCurMonth = curdate.Month;
                int intCurDay = curdate.Day;

                intAge = intCurYear - intBirthYear;
                // Subtracts one year if this year's birthday has not yet come. For example, a
                // birth on 1980-05-20 gives age 44 on 2025-05-19 and 45 on 2025-05-20.
                if ((intCurMonth < intBirthMonth)||((intCurMonth == intBirthMonth) && (intCurDay < intBirthDay)))
                    {
                    intAge = intCurYear - intBirthYear - 1;
                    }
                else
                    {
                    intAge = intCurYear - intBirthYear;
                    }

                // Ages of four or more digits are reported instead of stored, and the field keeps
                // its previous value.
                if (intAge.ToString().Length > 3)
                    {
                    MessageBox.Show("The calculated age exceeds 3 characters.  Check the birthdate for " + curContact.FullName, "welvoDor");
                    }
                else
                    {
                    curFld.SetValue(curContact, intAge.ToString());
                    }
                }
            }

        // Blanks fields if one exists.
     	public static void BlankCurrentAge(Act.Framework.Contacts.Contact curContact, int iAgeIndex)
            {
            ContactFieldDescriptor curFld = (ContactFieldDescriptor)AgeCalculationClass1.alAgeFields[iAgeIndex];
            curFld.SetValue(curContact, "");
            }

        public static void SetCurrentAgeBlank(Act.Framework.Contacts.Contact cContact, int iAgeIndex)
            {
            ContactFieldDescriptor curFld = (ContactFieldDescriptor)AgeCalculationClass1.alAgeFields[iAgeIndex];
            // Sets the age to null, where BlankCurrentAge writes an empty string.
            curFld.SetValue(cContact, null);
            }


        // Are you sure?  Do you want to kill the calculations?  button action method.
        static void KillCalcs(Object sender, EventArgs e)
            {
            // Runs on the UI thread between steps of the loop. Answering No lets the update
            // continue.
            DialogResult dialogResult = MessageBox.Show("Cancel?", "welvoDor", MessageBoxButtons.YesNo);

            if (dialogResult == DialogResult.Yes)
                {
                AgeCalculationClass1.bStop = true;
                }
            }


        public static ContactFieldDescriptor cfdBirthTextC = null;
        public static ContactFieldDescriptor cfdBirthTextS = null;
        } // end class
    } // end namespace
