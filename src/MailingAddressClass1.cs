/*
 * Copies one of a contact's stored addresses (home, alternate, business or spouse work) into its
 * mailing address fields and a label memo, and records the chosen one in the mail preference
 * field. GetTheMailAddressFields must run first: it resolves the field descriptors into the static
 * fields and builds alMAddress, the ordered list of mailing targets that the other methods index
 * by position. SetPreferredAddress loads the chosen source fields into alAddress, copies them with
 * SetPreferredMailAddressFields, then builds the label text from the result.
 * GlobalMailingAddressUpdate reapplies the stored preference to the current contact list and shows
 * a progress window that can abort the pass.
 */
using System;
using System.Windows.Forms;
using Act.UI;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Shared;
using System.IO;
using System.Collections;
using System.Text;

namespace _welvoDor
{
	/// <summary>
	/// Contains methods for administering preferred addresses.
	/// </summary>
	public class MailingAddressClass1
	{
		/// <summary>
		/// Set by GlobalMailingAddressUpdate and cleared by button1_Click and after the single
		/// pass; the contact loop itself stops only on the progress form's bAbort flag.
		/// </summary>
		static bool bContinue = false;

		// These objects describe the person field information that will be captured from the lookup.
		// The address fields are added in the loop that tests for the new contact field.
		static Act.Framework.Contacts.ContactFieldDescriptor sContN = null;
		static Act.Framework.Contacts.ContactFieldDescriptor sContM = null;
		static Act.Framework.Contacts.ContactFieldDescriptor sContL = null;
		/// <summary>
		/// sFirst, sMiddle and sLast resolve the same three spouse name fields as sContN, sContM
		/// and sContL.
		/// </summary>
		static public Act.Framework.Contacts.ContactFieldDescriptor sMiddle = null;
		static public Act.Framework.Contacts.ContactFieldDescriptor sFirst = null;
		static public Act.Framework.Contacts.ContactFieldDescriptor sLast = null;
		static public Act.Framework.Contacts.ContactFieldDescriptor sSal = null;
		/// <summary>
		/// cfdPrefMail holds the one-letter preference code (H, A, S, W or X); cfdPrefUpdate is the
		/// 1MailUpdate field, whose text must read False for the global pass to touch a contact.
		/// </summary>
		static public Act.Framework.Contacts.ContactFieldDescriptor cfdPrefMail = null;
		static public Act.Framework.Contacts.ContactFieldDescriptor cfdPrefUpdate = null;
		/// <summary>
		/// Receives the multi-line label text built by SetLabelMemoField.
		/// </summary>
		static ContactFieldDescriptor labelMemo = null;
		static ContactFieldDescriptor sSpouseCompany = null;
		static ContactFieldDescriptor sCompany = null;

		/// <summary>
		/// GlobalMailingAddressUpdate writes to this at once, so it must be assigned before that
		/// method runs.
		/// </summary>
		static public StreamWriter swriter = null;

		static ArrayList alAddress = new ArrayList();
		static ArrayList alMAddress = new ArrayList();

		static string[] sSpouseWork = {"CUST_ContactsTable1_053316.CUST_1CompanySpouse_085252250",
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_LINE1",
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_LINE2", 
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_LINE3",
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_CITY",
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_STATE",
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_POSTALCODE", 
										 "TBL_CONTACT.SPOUSE_WORK_ADDRESS_COUNTRYNAME"};

		static string[] sBusiness = {"TBL_CONTACT.COMPANYNAME",
										 "TBL_CONTACT.BUSINESS_LINE1",
										 "TBL_CONTACT.BUSINESS_LINE2", 
										 "TBL_CONTACT.BUSINESS_LINE3",
										 "TBL_CONTACT.BUSINESS_CITY",
										 "TBL_CONTACT.BUSINESS_STATE",
										 "TBL_CONTACT.BUSINESS_POSTALCODE", 
										 "TBL_CONTACT.BUSINESS_COUNTRYNAME"};

		static string[] sHome = {"TBL_CONTACT.HOME_LINE1",
									 "TBL_CONTACT.HOME_LINE2", 
									 "TBL_CONTACT.HOME_LINE3",
									 "TBL_CONTACT.HOME_CITY",
									 "TBL_CONTACT.HOME_STATE",
									 "TBL_CONTACT.HOME_POSTALCODE", 
									 "TBL_CONTACT.HOME_COUNTRYNAME"};

		static string[] sAlt = {"TBL_CONTACT.ALTERNATE_ADDRESS_LINE1",
								   "TBL_CONTACT.ALTERNATE_ADDRESS_LINE2", 
								   "TBL_CONTACT.ALTERNATE_ADDRESS_LINE3",
								   "TBL_CONTACT.ALTERNATE_ADDRESS_CITY",
								   "TBL_CONTACT.ALTERNATE_ADDRESS_STATE",
								   "TBL_CONTACT.ALTERNATE_ADDRESS_POSTALCODE", 
								   "TBL_CONTACT.ALTERNATE_ADDRESS_COUNTRYNAME"};

		public MailingAddressClass1(){}

		/// <summary>
		/// Changes only contacts whose 1MailUpdate text is exactly False. For each of these whose
		/// preference field holds a recognized code, it reapplies that preference so the mailing
		/// fields match it.
		/// </summary>
		static public void GlobalMailingAddressUpdate(ActApplication ActApp)
		{
			object oMailPref = null;
			Contact aContact = null; 
			string sMailPref = "False";

			swriter.Write("GlobalMailingAddressUpdate\r\n");
			
			// The progress form's button raises button1_Click, which clears bContinue.
			ProgressForm pForm = new ProgressForm();
			pForm.Show();
			pForm.button1.Click += new System.EventHandler(button1_Click);

			ContactList cList = ActApp.ApplicationState.CurrentContactList;
			if(cList == null)
			{
				swriter.Write("GlobalMailingAddressUpdate cList = null EXCEPT=  \r\n");
				pForm.Close();
				return;
			}

			// Gives one step per contact, but contacts whose 1MailUpdate is not False are skipped
			// without advancing the bar.
			pForm.progressBar1.Maximum = cList.Count;
			pForm.progressBar1.Step = 1;
			pForm.Refresh();
			
			bContinue = true;
			string sMailAssignment = string.Empty;
			// The while body runs once, because bContinue is cleared right after the for loop
			// finishes or breaks.
			while(bContinue)
			{
				for(int j=0;j<cList.Count; j++)
				{
					try
					{
						aContact = cList[j];
						if(aContact == null)
						{
							swriter.Write("aContact == null  \r\n");
							continue;
						}

						// If the field value is null, ToString throws and the catch treats the
						// contact as False, so an empty 1MailUpdate counts as eligible.
						oMailPref = cfdPrefUpdate.GetValue(aContact);
						sMailPref = oMailPref.ToString();
					}
					catch(Exception ex)
					{
						swriter.Write("GlobalMailingAddressUpdate cfdPrefUpdate.GetValue EXCEPT= " + ex.ToString() + " \r\n");
						sMailPref = "False";
					}

					if(sMailPref == "False")
					{
						if(cfdPrefMail.GetValue(aContact) != null)
						{
							try
							{
								sMailAssignment = cfdPrefMail.GetValue(aContact).ToString();
								// Lowercase codes and any other value are left untouched here,
								// even though SetPreferredAddress upper-cases its argument.
								if(sMailAssignment == "H" || sMailAssignment == "A" || sMailAssignment == "S" || sMailAssignment == "W" || sMailAssignment == "X")
								{
									SetPreferredAddress(ActApp, aContact, sMailAssignment);
								}
							}
							catch(Exception ex)
							{
								swriter.Write("GlobalMailingAddressUpdate SetPreferredAddress EXCEPT= " + ex.ToString() + " \r\n");
							}
						}

						// Pumps window messages so the progress form repaints and its abort button
						// can set bAbort during the pass.
						Application.DoEvents();
						if(pForm.bAbort == true)
						{
							bContinue = false;
							break;
						}

						pForm.progressBar1.PerformStep();
					}
				}
				bContinue = false;
			}

			pForm.Close();

			MessageBox.Show("Global preferred mailing address update complete.", "welvoDor");
			ActApp.CurrentView.RefreshView();
		}

		/// <param name="wAddress">Will be one of H, A, S, W, or X, where X clears the mailing address fields.
		/// Any other value only sets the preference to X.</param>
		static public void SetPreferredAddress(ActApplication ActApp, Contact contact, string wAddress)
		{
			// Every case writes the matching letter to cfdPrefMail. S and W also pass a company
			// name, so they use the three-argument copy and the eight-field source lists.
			Cursor.Current = Cursors.WaitCursor;
			string sContactName = string.Empty;
			string sCompanyName = string.Empty;
			string sSpouseName = string.Empty;

			string wAddressUpper = wAddress.ToUpper();

			switch(wAddressUpper)
			{
				// Spouse mail goes out under the spouse's assembled name rather than
				// contact.FullName.
				case "S":
					sSpouseName = SetSpouseNameForPreferred(contact);
					if(sSpouseCompany.GetValue(contact) != null)
						sCompanyName = sSpouseCompany.GetValue(contact).ToString();
					alAddress = GetFields(ActApp, sSpouseWork);
					SetPreferredMailAddressFields(contact, sSpouseName, sCompanyName);
					SetLabelMemoField(contact, sSpouseName);
					cfdPrefMail.SetValue(contact, "S");
					break;

				case "W":
					sContactName = contact.FullName;
					if(sCompany.GetValue(contact) != null)
						sCompanyName = sCompany.GetValue(contact).ToString();
					alAddress = GetFields(ActApp, sBusiness);
					SetPreferredMailAddressFields(contact, sContactName, sCompanyName);
					SetLabelMemoField(contact, sContactName);
					cfdPrefMail.SetValue(contact, "W");
					break;

				case "H":
					sContactName = contact.FullName;
					alAddress = GetFields(ActApp, sHome);
					SetPreferredMailAddressFields(contact, sContactName);
					SetLabelMemoField(contact, sContactName);
					cfdPrefMail.SetValue(contact, "H");
					break;

				case "A":
					sContactName = contact.FullName;
					alAddress = GetFields(ActApp, sAlt);
					SetPreferredMailAddressFields(contact, sContactName);
					SetLabelMemoField(contact, sContactName);
					cfdPrefMail.SetValue(contact, "A");
					break;

				// Clears every target in alMAddress, including the name field at index 0, and the
				// label memo; no source fields are read.
				case "X":
					ContactFieldDescriptor cfd = null;
					for(int i=0; i<alMAddress.Count; i++)
					{
						cfd = (ContactFieldDescriptor)alMAddress[i];
						cfd.SetValue(contact, string.Empty);
					}
					labelMemo.SetValue(contact, string.Empty);
					cfdPrefMail.SetValue(contact, "X");
					contact.Update();
					break;

				// An unrecognized code, such as Q, is replaced with X without clearing the mailing
				// fields or calling contact.Update.
				default:
					cfdPrefMail.SetValue(contact, "X");
					break;
			}

			Cursor.Current = Cursors.Default;
		}

		static public void SetPreferredMailAddressFields(Contact contact, string sContactName, string sCompany)
		{
			ContactFieldDescriptor cfdAddress = null;
			ContactFieldDescriptor cfdMailAddress = null;

			cfdMailAddress = (ContactFieldDescriptor)alMAddress[0];
			if(sContactName != string.Empty)
				cfdMailAddress.SetValue(contact, sContactName);
			else
				cfdMailAddress.SetValue(contact, string.Empty);
			
			for(int i=0; i<alAddress.Count; i++)
			{
				try
				{
					cfdAddress = (ContactFieldDescriptor)alAddress[i];
				}
				catch{}

				if(i < 4)
				{
					try
					{
						cfdMailAddress = (ContactFieldDescriptor)alMAddress[i+1];
					}
					catch{}
				}
				else
				{
					try
					{
						cfdMailAddress = (ContactFieldDescriptor)alMAddress[i];
					}
					catch{}
				}

				// A null source value blanks the target, so text from an earlier preference does
				// not stay behind.
				if(cfdAddress.GetValue(contact) != null)
				{
					try
					{
						cfdMailAddress.SetValue(contact, cfdAddress.GetValue(contact).ToString());
					}
					catch{}
				}
				else
				{
					try
					{
						cfdMailAddress.SetValue(contact, string.Empty);
					}
					catch{}
				}
			}

			contact.Update();
		}

		static public void SetPreferredMailAddressFields(Contact contact, string sContactName)
		{
			ContactFieldDescriptor cfdAddress = null;
			ContactFieldDescriptor cfdMailAddress = null;

			cfdMailAddress = (ContactFieldDescriptor)alMAddress[0];
			if(sContactName != string.Empty)
				cfdMailAddress.SetValue(contact, sContactName);
			else
				cfdMailAddress.SetValue(contact, string.Empty);

			for(int i=0; i<alAddress.Count; i++)
			{
				cfdAddress = (ContactFieldDescriptor)alAddress[i];
				cfdMailAddress = (ContactFieldDescriptor)alMAddress[i+1];

				if(cfdAddress.GetValue(contact) != null)
				{
					cfdMailAddress.SetValue(contact, cfdAddress.GetValue(contact).ToString());
				}
				else
				{
					cfdMailAddress.SetValue(contact, string.Empty);
				}
			}

			contact.Update();
		}

		/// <summary>
		/// Joins the spouse's first, middle and last names with single spaces and skips null parts:
		/// Ann, B, Lee gives Ann B Lee, and with no middle name the result is Ann Lee.
		/// </summary>
		static private string SetSpouseNameForPreferred(Contact contact)
		{
			string sFirst = string.Empty;
			string sMiddle = string.Empty;
			string sLast = string.Empty;
			string sFullName = string.Empty;

			if(sContN.GetValue(contact) != null)
				sFirst = sContN.GetValue(contact).ToString() + " ";
			if(sContM.GetValue(contact) != null)
				sMiddle = sContM.GetValue(contact).ToString() + " ";
			if(sContL.GetValue(contact) != null)
				sLast = sContL.GetValue(contact).ToString();

			sFullName = sFirst + sMiddle + sLast;
			return sFullName;
		}

		static private void SetLabelMemoField(Contact contact, string sContactName)
		{
			ContactFieldDescriptor cfd = null;
			StringBuilder oStr = new StringBuilder();

			labelMemo.SetValue(contact, string.Empty);

			for(int i=0; i<alMAddress.Count; i++)
			{
				cfd = (ContactFieldDescriptor)alMAddress[i];
				// The last index is written as a full line so the country ends the label; the
				// positional tests assume alMAddress holds eight entries.
				if(i < 4 || i == alMAddress.Count - 1)
				{
					if(cfd.GetValue(contact) != null)
					{
						oStr.Append(cfd.GetValue(contact).ToString() + "\r\n");
					}
				}
				else
				{
					if(cfd.GetValue(contact) != null)
					{
						if(i == 4) oStr.Append(cfd.GetValue(contact).ToString());
						if(i == 5) oStr.Append(", " + cfd.GetValue(contact).ToString());
						if(i == 6) oStr.Append("  " + cfd.GetValue(contact).ToString() + "\r\n");
					}
				}
			}

			labelMemo.SetValue(contact, oStr.ToString());
			contact.Update();
		}

		/// <summary>
		/// Attached by GlobalMailingAddressUpdate to the progress form's button.
		/// </summary>
		static void button1_Click(object sender, EventArgs e)
		{
			bContinue = false;
		}
		#region Init
		/// <summary>
		/// Must run before any other method here. Each descriptor lookup is wrapped on its own, so
		/// one missing field does not stop the rest; only a missing 1MailName, 1MailUpdate or mail
		/// preference field is reported. Each call appends to alMAddress without clearing it.
		/// </summary>
		static public void GetTheMailAddressFields(ActApplication ActApp)
		{
			bool bNoMailUpdate = true;
			bool bNoMailName = true;

			try
			{
				sContN = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.SPOUSENAME", true);
			}
			catch{}
			try
			{
				sContM = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseMiddleName_110910295", true);
			}
			catch{}
			try
			{
				sContL = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseLastName_095746096", true);
			}
			catch{}
			try
			{
				sSal = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1SalutationSpouse_025449013", true);
			}
			catch{}
			try
			{
				sFirst = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.SPOUSENAME", true);
			}
			catch{}
			try
			{
				sMiddle = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseMiddleName_110910295", true);
			}
			catch{}
			try
			{
				sLast = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseLastName_095746096", true);
			}
			catch{}

			Act.Framework.Contacts.ContactFieldDescriptor[] cs = ActApp.ActFramework.Contacts.GetContactFieldDescriptors();
			// Matches custom fields by display name rather than table name. Every field named
			// 1MailName is added, so that name must occur once for index 0 to hold the name field.
			for (int i=0;i<cs.Length;i++)
			{
				if(cs[i].DisplayName == "1MailName")
				{
					alMAddress.Add(cs[i]);
					bNoMailName = false;
				}
				if(cs[i].DisplayName == "1MailUpdate")
				{
					cfdPrefUpdate = cs[i];
					bNoMailUpdate = false;
				}
			}

			if(bNoMailName)
			{
				MessageBox.Show("Contact field 1MailName is not added to the database or is named incorrectly.  The program will experience errors until corrected.");
			}
			if(bNoMailUpdate)
			{
				MessageBox.Show("Contact field 1MailUpdate is not added to the database or is named incorrectly.  The program will experience errors until corrected.");
			}

			// The mail address fields are appended after 1MailName in this order, and that order
			// is the index layout the copy and label methods rely on.
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_LINE1", true));
			}
			catch{}
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_LINE2", true));
			}
			catch{}
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_LINE3", true));
			}
			catch{}
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_CITY", true));
			}
			catch{}
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_STATE", true));
			}
			catch{}
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_POSTALCODE", true));
			}
			catch{}
			try
			{
				alMAddress.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MAILADDRESS_COUNTRYNAME", true));
			}
			catch{}

			try
			{
				cfdPrefMail = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1mailpreference_012613263", true);
			}
			catch
			{
				MessageBox.Show("Unable to get property descriptor for 1mailpreference field.");
			}

			try
			{
				labelMemo = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1MailAddressLabel_032145593", true);
			}
			catch{}

			try
			{
				sCompany = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.COMPANYNAME", true);
			}
			catch{}
			try
			{
				sSpouseCompany = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1CompanySpouse_085252250", true);
			}
			catch{}
		}

		/// <summary>
		/// Fields whose lookup throws are dropped, so the result can be shorter than sFieldNames
		/// and later entries move down one position.
		/// </summary>
		static private ArrayList GetFields(ActApplication ActApp, string[] sFieldNames)
		{
			ArrayList alRet = new ArrayList();
			for(int i=0; i<sFieldNames.Length; i++)
			{
				try
				{
					alRet.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(sFieldNames[i], true));
				}
				catch{}
			}

			return alRet;
		}
		#endregion

	}
}
