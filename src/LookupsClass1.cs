/*
 * Provides two contact lookups that run against the host application passed in as ActApp. The
 * last-name lookup prompts for text and asks the framework for contacts whose last name or spouse
 * last name begins with it. The contains lookup reads the field bound to the focused control and
 * offers that field's pick list as suggestions. It then scans the current contact list in memory
 * for a case-insensitive substring match, widening the search to a hard-coded group of sibling
 * fields when the field's display name belongs to one. Matching IDs replace the current contact
 * list; with no matches a message is shown and the list is left alone. No state is kept between
 * calls.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Act.UI;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.PickLists;
using Act.Framework.Lookups;

using FormsClass;

namespace _welvoDor
{
    /// <summary>
    /// Holds only static commands; the constructor does nothing and there are no fields, so each
    /// lookup reads everything it needs from the application object passed to it.
    /// </summary>
    public class LookupsClass1
    {
        public LookupsClass1()
        {
        }

        /// <summary>
        /// Asks for a name prefix and runs a framework lookup for contacts whose last name or
        /// spouse last name begins with it. Cancel, or OK with an empty text box, ends the method
        /// without a lookup. Both field descriptors are fetched before the dialog opens because
        /// their display names build the prompt label.
        /// </summary>
        public static void LastNameLookup(ActApplication ActApp)
        {
            RALVARIALookupForm LNLForm = new RALVARIALookupForm();
            Criteria[] arrCriteria = null;
            CriteriaColumn cColLastName = null;
            CriteriaColumn cColSpouseLastName = null;
            ContactLookup ContactLU = null;
            string sLastNameTest = string.Empty;
            DialogResult DR;
            bool bFound = true;
            // RALVARIA customization: test for spouse last name
            ContactFieldDescriptor cfdLastName = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.LASTNAME", true);
            // The spouse last name is a custom contact field, fetched by its table-qualified
            // column name with the same second argument as the built-in last name.
            ContactFieldDescriptor cfdSpouseLastName = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_SpouseLastName_095746096", true);

            // Example: with display names Last Name and Spouse Last Name, the label reads "Last
            // Name or Spouse Last Name", so the user sees that either field is tested.
            LNLForm.label1.Text = cfdLastName.DisplayName + " or " + cfdSpouseLastName.DisplayName;
            DR = LNLForm.ShowDialog();
            if (DR == DialogResult.OK)
            {
                // Only non-empty text starts a lookup; pressing OK with an empty box ends the
                // method the same way Cancel does.
                if (LNLForm.textBox1.Text != string.Empty)
                {
                    // The text is copied out first because the form is closed and disposed on the
                    // next lines, and its controls are not read again.
                    sLastNameTest = LNLForm.textBox1.Text;

                    // Closing here removes the prompt from the screen before the lookup and its
                    // result view run.
                    LNLForm.Close();
                    LNLForm.Dispose();

                    // ralvaria customization: try for spouse as well
                    cColLastName = ActApp.ActFramework.Lookups.GetCriteriaColumn(cfdLastName);
                    cColSpouseLastName = ActApp.ActFramework.Lookups.GetCriteriaColumn(cfdSpouseLastName);

                    // Two criteria build the condition. The first carries Or to join it to the
                    // next, and the second carries End as the last entry, so a contact matches
                    // when either name begins with the text. Example: typing Sm matches a contact
                    // with last name Smith and also one whose spouse last name is Smythe.
                    arrCriteria = new Criteria[2];
                    arrCriteria[0] = new Criteria(LogicalOperator.Or, 1, 0, cColLastName, OperatorEnum.BeginsWith, sLastNameTest);
                    arrCriteria[1] = new Criteria(LogicalOperator.End, 0, 1, cColSpouseLastName, OperatorEnum.BeginsWith, sLastNameTest);
                    // The framework builds a lookup from the criteria; the UI lookup manager then
                    // applies it and returns whether any contacts came back.
                    ContactLU = ActApp.ActFramework.Lookups.LookupContactsReplace(arrCriteria, false, true);

                    bFound = ActApp.UILookupManager.LookupContacts(ContactLU, true);

                    // A false result only produces this message; nothing else is changed.
                    if (bFound == false) MessageBox.Show("No contacts found that match the specified criteria", "welvoDor");
                }
            }
            // Reached on every path, including Cancel and empty text, so the form is released
            // whichever branch ran.
            LNLForm.Dispose();
        }

        /// <summary>
        /// Searches the focused control's field for contacts whose value contains the entered text
        /// anywhere, ignoring case. When no field-bound control has focus, GetCurrentField returns
        /// null after showing its own message, and nothing more happens. The sibling group is
        /// resolved before the dialog opens, so after OK only the text is still needed.
        /// </summary>
        public static void ContainsLookup(ActApplication ActApp)
        {
            string sFndTxt = string.Empty;
            ArrayList arrItems = new ArrayList();
            PickList plFldItems = null;

            // Null here covers both a view that is not a container and a focused control that is
            // not bound to a contact field.
            ContactFieldDescriptor cfdSrchFld = GetCurrentField(ActApp);

            if (cfdSrchFld != null)
            {
                // Null means the field's display name is in no hard-coded group, which later
                // routes the search to the single-field overload.
                ContactFieldDescriptor[] arrCFDs = GetFieldGroupings(ActApp, cfdSrchFld);

                // ralvaria customization: point to custom form
                ContainsText CTForm = new ContainsText();
                CTForm.label1.Text = "Type a value or select from dropdown for field " + cfdSrchFld.DisplayName;

                // A pick list supplies suggested values; without one, the combo box becomes a
                // plain edit box in the else branch.
                plFldItems = ActApp.ActFramework.PickLists.GetPickList(cfdSrchFld);
                if (plFldItems != null)
                {
                    // Item values are copied as strings into an ArrayList, which then becomes the
                    // combo box data source.
                    for (int i = 0; i < plFldItems.Items.Count; i++)
                        arrItems.Add(plFldItems.Items[i].Value.ToString());

                    // The drop-down shows 1 to 100 items; an empty pick list leaves the text empty.
                    CTForm.comboBox1.MaxDropDownItems = Math.Max(1, Math.Min(plFldItems.Items.Count, 100));
                    // Worked through the clamp above: 7 items show 7 rows, 250 items show 100, and
                    // an empty list still gets 1.
                    CTForm.comboBox1.DataSource = arrItems;
                    // Preselects the first item, so pressing OK straight away searches for that
                    // value.
                    if (plFldItems.Items.Count > 0) CTForm.comboBox1.Text = plFldItems.Items[0].ToString();
                    // Height grows by one pixel per item plus ten while the width is kept; for
                    // example, 7 items add 17 pixels.
                    CTForm.Size = new System.Drawing.Size(CTForm.Size.Width, CTForm.Size.Height + plFldItems.Items.Count + 10);
                }
                else
                {
                    // Simple style shows an edit box with no drop-down arrow, since there are no
                    // items to offer.
                    CTForm.comboBox1.DropDownStyle = ComboBoxStyle.Simple;
                }

                // Only OK starts a search; any other result falls through to the Dispose below.
                DialogResult DR = CTForm.ShowDialog();
                if (DR == DialogResult.OK)
                {
                    // The combo box text holds either the typed value or the selected item, and it
                    // is read before the form closes.
                    sFndTxt = CTForm.comboBox1.Text;
                    CTForm.Close();

                    // RALVARIA customization:  Test other grouped fields

                    if (arrCFDs != null)
                        DoContainsSearch(ActApp, sFndTxt, arrCFDs);
                    else
                        DoContainsSearch(ActApp, sFndTxt, cfdSrchFld);
                    
                }
                // Disposes the form after both OK and Cancel.
                CTForm.Dispose();

            }
        }
        /// <summary>
        /// Scans only the contacts already in the current contact list, not the whole database.
        /// Both the field value and the search text are lowercased, so the test ignores case.
        /// Example: value Smithson and text SON give "smithson".IndexOf("son") = 5, a match. An
        /// empty search text matches every contact whose field has a value, because IndexOf of an
        /// empty string returns 0.
        /// </summary>
        private static void DoContainsSearch(ActApplication ActApp, string sFndTxt, ContactFieldDescriptor cfdSrchFld)
        {
            string s = string.Empty;
            int iIndex = -1;
            ContactList cl = ActApp.ApplicationState.CurrentContactList;
            ContactList clSrchResult = null;
            IContactSource ics = null;
            ArrayList aryRLS = new ArrayList();

            for (int i = 0; i < cl.Count; i++)
            {
                // Contacts whose field value is null are skipped, so an empty field never matches.
                if (cfdSrchFld.GetValue(cl[i]) != null)
                {
                    s = cfdSrchFld.GetValue(cl[i]).ToString().ToLower();
                    iIndex = s.IndexOf(sFndTxt.ToLower());

                    // Only IDs are kept; the contacts are fetched again below as a new list.
                    if (iIndex > -1) aryRLS.Add(cl[i].ID);
                }
            }

            if (aryRLS.Count > 0)
            {
                // The boxed IDs in the ArrayList are copied into the Guid array that
                // GetContactsByID takes.
                Guid[] gIDs = new Guid[aryRLS.Count];
                for (int i = 0; i < aryRLS.Count; i++) gIDs.SetValue(aryRLS[i], i);

                // Null is passed for the other two arguments; the ID array is the only input
                // supplied.
                clSrchResult = ActApp.ActFramework.Contacts.GetContactsByID(null, gIDs, null);
                // The result list is wrapped as a selected-contacts source and installed as the
                // current contact list, so the view then shows only the matches.
                ics = ActApp.ActFramework.Lookups.LookupContactsSelected(clSrchResult);

                ActApp.ApplicationState.SetCurrentContactList(clSrchResult, ics, false);
            }
            else
            {
                // With no match, the current contact list is left as it was.
                MessageBox.Show("No contacts found with specified search string in selected field.", "welvoDor");
            }
        }
        /// <summary>
        /// Runs the same case-insensitive substring scan as the single-field overload, but tests
        /// each contact against every descriptor in the group. A hit in any sibling field selects
        /// the contact. Example: in a ten-field group, text found only in the seventh field still
        /// selects that contact.
        /// </summary>
        private static void DoContainsSearch(ActApplication ActApp, string sFndTxt, ContactFieldDescriptor[] cfdSrchFlds)
        {
            string s = string.Empty;
            int iIndex = 0;
            ContactList cl = ActApp.ApplicationState.CurrentContactList;
            ContactList clSrchResult = null;
            ArrayList aryRLS = new ArrayList();
            IContactSource ics = null;

            for (int i = 0; i < cl.Count; i++)
            {
                for (int j = 0; j < cfdSrchFlds.Length; j++)
                {
                    // Null entries are skipped because GetFieldCollection leaves empty slots at
                    // the end of its array when a name has no field. Null values are skipped as in
                    // the single-field search.
                    if ((cfdSrchFlds[j] != null) && (cfdSrchFlds[j].GetValue(cl[i]) != null))
                    {
                        s = cfdSrchFlds[j].GetValue(cl[i]).ToString().ToLower();
                        iIndex = s.IndexOf(sFndTxt.ToLower());

                        if (iIndex > -1) aryRLS.Add(cl[i].ID);
                    }
                }
            }

            // From here the steps match the single-field overload: copy the IDs into a Guid array,
            // fetch those contacts, and make them the current list.
            if (aryRLS.Count > 0)
            {
                Guid[] gIDs = new Guid[aryRLS.Count];
                for (int j = 0; j < aryRLS.Count; j++) gIDs.SetValue(aryRLS[j], j);

                clSrchResult = ActApp.ActFramework.Contacts.GetContactsByID(null, gIDs, null);
                ics = ActApp.ActFramework.Lookups.LookupContactsSelected(clSrchResult);

                ActApp.ApplicationState.SetCurrentContactList(clSrchResult, ics, false);
            }
            else
            {
                // The message text is the same as in the single-field search, even when several
                // fields were tested.
                MessageBox.Show("No contacts found with specified search string in selected field.", "welvoDor");
            }
        }


        /// <summary>
        /// Returns the descriptor of the field bound to the focused control in the current view, or
        /// null. Two try blocks separate the failures. If the view is not a ContainerControl, cc is
        /// null, the first access throws, the full exception text is shown, and null is returned.
        /// If the focused control is not field-bound, iCFBCntrl is null, the property read throws,
        /// and the user is told to select a field.
        /// </summary>
        private static ContactFieldDescriptor GetCurrentField(ActApplication ActApp)
        {
            bool bCaught = false;
            // The as cast yields null rather than throwing when the current view is not a
            // container control.
            ContainerControl cc = ActApp.CurrentView as ContainerControl;
            IContactFieldBoundControl iCFBCntrl = null;
            ContactFieldDescriptor cfdRetValue = null;

            try
            {
                iCFBCntrl = cc.ActiveControl as IContactFieldBoundControl;
                // Set only after the active control was read without an exception; it gates the
                // second step.
                bCaught = true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.ToString());
            }

            if (bCaught)
            {
                try
                {
                    // Throws when the focused control does not implement the field-bound
                    // interface, because the cast above then left the reference null.
                    cfdRetValue = iCFBCntrl.ContactFieldDescriptor;
                }
                catch
                { MessageBox.Show("You must select a field first."); }
            }

            // Null on either failure, and ContainsLookup treats null as nothing to search.
            return cfdRetValue;
        }

        /// <summary>
        /// Maps a field to the whole group of fields of the same kind by comparing its display name
        /// with hard-coded name lists. Groups are tried in a fixed order, and bFound skips every
        /// later group once one matches, so the first group containing the name wins. Returns null
        /// when no group contains the name.
        /// </summary>
        private static ContactFieldDescriptor[] GetFieldGroupings(ActApplication ActApp, ContactFieldDescriptor cfdField)
        {
            bool bFound = false;


            // customization of contains function...test for other, similar fields
            string[] sArrNotes = {"acct1note", "acct2note", "acct3note", "acct4note", "acct5note", "acct6note", "acct7note", "acct8note",
                                      "acct9note", "acct10note"};
            // Each array is one group of display names, not column names. A field found in a group
            // is searched together with every field GetFieldCollection can resolve from that same
            // array. A field whose display name is changed no longer matches its group.
            string[] sArrActAcct = {"acct1", "acct2", "acct2", "acct3", "acct4", "acct5", "acct6", "acct7", "acct8", "acct9", "acct10"};
            string[] sArrActBook = {"acct1bd", "acct10bd", "acct2bd", "acct3bd", "acct4bd", "acct5bd", "acct6bd",
                                       "acct7bd", "acct8bd", "acct9bd", "acct10bd"};
            string[] sArrActDesc = {"acct1desc", "acct2desc", "acct3desc", "acct4desc", "acct5desc", "acct6desc", "acct7desc",
                                      "acct8desc", "acct9desc", "acct10desc",};
            string[] sArrActWeb = {"acct1web", "acct2web", "acct3web",  "acct4web", "acct5web", "acct6web", "acct7web", "acct8web",
                                      "acct9web", "acct10web"};
            string[] sArrActType = {"acct1type", "acct2type", "acct3type", "acct4type", "acct5type", "acct6type", "acct7type", "acct8type",
                                        "acct9type", "acct10type"};

            // The loan groups hold two names each, so a loan field is searched alongside one
            // sibling.
            string[] sArrLoanAmt = {"Loan1Amount", "Loan2Amount"};
            string[] sArrLoanBal = {"Loan1Balance", "Loan2Balance"};
            string[] sArrLoanDate = {"Loan1Date", "Loan2Date"};
            string[] sArrLoanDesc = {"Loan1Description", "Loan2Description"};
            string[] sArrLoanInt = {"Loan1Interest", "Loan2Interest"};
            string[] sArrLoanNote = {"Loan1Note", "Loan2Note"};
            string[] sArrLoanPmt = {"Loan1Pmt", "Loan2Pmt"};
            string[] sArrLoanType = {"Loan1Type", "Loan2Type"};

            string[] sArrPolicyNum = {"Policy1Num", "Policy2Num", "Policy3Num", "Policy4Num", "Policy5Num", "Policy6Num", "Policy7Num",
                                         "Policy8Num", "Policy9Num", "Policy10Num"};
            string[] sArrPolicy = {"Policy1", "Policy2", "Policy3", "Policy4", "Policy5", "Policy6", "Policy7", "Policy8", "Policy9", "Policy10"};
            string[] sArrPolicyCo = {"Policy1Co", "Policy2Co", "Policy3Co", "Policy4Co", "Policy5Co", "Policy6Co", "Policy7Co", "Policy8Co",
                                        "Policy9Co", "Policy10Co"};
            string[] sArrPolicyDate = {"Policy1Date", "Policy2Date", "Policy3Date",  "Policy4Date", "Policy5Date", "Policy6Date", "Policy7Date",
                                          "Policy8Date", "Policy9Date", "Policy10Date"};
            string[] sArrPolicyIns = {"Policy1Insured", "Policy2Insured", "Policy3Insured", "Policy4Insured", "Policy5Insured", "Policy6Insured",
                                         "Policy7Insured", "Policy8Insured", "Policy9Insured", "Policy10Insured"};
            string[] sArrPolicyNote = {"PolicyNote1", "PolicyNote2", "PolicyNote3", "PolicyNote4", "PolicyNote5", "PolicyNote6", "PolicyNote7",
                                          "PolicyNote8", "PolicyNote9", "PolicyNote10" };
            string[] sArrPolicyAmt = {"Policy1Amt", "Policy2Amt", "Policy3Amt", "Policy4Amt", "Policy5Amt", "Policy6Amt", "Policy7Amt", "Policy8Amt",
                                         "Policy9Amt", "Policy10Amt"};
            string[] sArrPolicyCV = {"Policy1CV", "Policy2CV", "Policy3CV", "Policy4CV", "Policy5CV", "Policy6CV", "Policy7CV", "Policy8CV",
                                        "Policy9CV", "Policy10CV"};
            string[] sArrPolicyPrem = {"Policy1Prem", "Policy2Prem", "Policy3Prem", "Policy4Prem", "Policy5Prem", "Policy6Prem", "Policy7Prem",
                                          "Policy8Prem", "Policy9Prem", "Policy10Prem"};
            string[] sArrPolicyType = {"Policy1Type", "Policy2Type", "Policy3Type", "Policy4Type", "Policy5Type", "Policy6Type", "Policy7Type",
                                           "Policy8Type", "Policy9Type", "Policy10Type"};
            string[] sArrPolicyUDa = {"Policy1UDa", "Policy2UDa", "Policy3UDa", "Policy4UDa", "Policy5UDa", "Policy6UDa", "Policy7UDa",
                                          "Policy8UDa", "Policy9UDa", "Policy10UDa"};
            string[] sArrPolicyUDb = {"Policy1UDb", "Policy2UDb", "Policy3UDb", "Policy4UDb", "Policy5UDb", "Policy6UDb", "Policy7UDb",
                                          "Policy8UDb", "Policy9UDb", "Policy10UDb"};
            string[] sArrPolicyUDc = {"Policy1UDc", "Policy2UDc", "Policy3UDc", "Policy4UDc", "Policy5UDc", "Policy6UDc", "Policy7UDc",
                                         "Policy8UDc", "Policy9UDc", "Policy10UDc"};

            // This group mixes six child fields with the contact and spouse fields, so a search on
            // any one of them covers all eight names.
            string[] sArrSSN = {"Child1SSN", "Child2SSN", "Child3SSN", "Child4SSN", "Child5SSN", "Child6SSN", "SSN Contact", "SSN Spouse"};

            ContactFieldDescriptor[] cfdArrRetValue = null;

            // account page
            if (!bFound)
            {
                foreach (string s in sArrActAcct)
                {
                    // String equality here is exact and case-sensitive; for example, a field
                    // displayed as ACCT1 would not match acct1.
                    if (cfdField.DisplayName == s)
                    {
                        // The whole array is passed, so the result holds the selected field
                        // together with its siblings.
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrActAcct);
                        bFound = true;
                    }
                }
            }
            // Each following block runs only while no earlier group has matched.
            if (!bFound)
            {
                foreach (string s in sArrActBook)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrActBook);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrActDesc)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrActDesc);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrActWeb)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrActWeb);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrActType)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrActType);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrNotes)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrNotes);
                        bFound = true;
                    }
                }
            }

            // loan page
            if (!bFound)
            {
                // The loan groups are tested after all the account groups, in the order listed.
                foreach (string s in sArrLoanAmt)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanAmt);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanBal)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanBal);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanDate)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanDate);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanDesc)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanDesc);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanInt)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanInt);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanNote)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanNote);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanPmt)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanPmt);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrLoanType)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrLoanType);
                        bFound = true;
                    }
                }
            }


            // policy page
            if (!bFound)
            {
                // The policy groups come next and follow the same pattern.
                foreach (string s in sArrPolicyNum)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyNum);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicy)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicy);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                // Example: a field displayed as Policy3Co fails every account, loan and earlier
                // policy group, matches here, and all ten company names are resolved.
                foreach (string s in sArrPolicyCo)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyCo);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyDate)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyDate);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyIns)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyIns);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyNote)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyNote);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyAmt)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyAmt);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyCV)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyCV);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyPrem)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyPrem);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyType)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyType);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyUDa)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyUDa);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyUDb)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyUDb);
                        bFound = true;
                    }
                }
            }
            if (!bFound)
            {
                foreach (string s in sArrPolicyUDc)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrPolicyUDc);
                        bFound = true;
                    }
                }
            }

            // miscellaneous
            if (!bFound)
            {
                // The last group is tested only when every account, loan and policy group failed.
                foreach (string s in sArrSSN)
                {
                    if (cfdField.DisplayName == s)
                    {
                        cfdArrRetValue = GetFieldCollection(ActApp, cfdField, sArrSSN);
                        bFound = true;
                    }
                }
            }


            // Returns the group's descriptors when a group matched. Otherwise it returns null,
            // which sends ContainsLookup to the single-field search.
            if (bFound)
                return cfdArrRetValue;
            else
                return null;
        }

        /// <summary>
        /// Resolves display names to descriptors by comparing each name with every contact field
        /// the framework reports. The returned array has one slot per name, and matches fill it
        /// from slot 0 in name order. Names with no field leave null slots at the end. Example: ten
        /// names of which eight exist once each give eight descriptors followed by two nulls.
        /// </summary>
        private static ContactFieldDescriptor[] GetFieldCollection(ActApplication ActApp, 
                                                                      ContactFieldDescriptor cfdPassedField, string[] sFieldDisplayNames)
        {
            ContactFieldDescriptor[] cfdReturn = new ContactFieldDescriptor[sFieldDisplayNames.Length];
            ContactFieldDescriptor[] cfdArrAll = null;

            // get all contact fields
            try
            {
                // A failure while fetching the descriptors is reported in a message box with its
                // full exception text.
                cfdArrAll = ActApp.ActFramework.Contacts.GetContactFieldDescriptors();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.ToString(), "welvoDor");
            }

            // find the fields with the given display names
            int iCounter = 0;
            foreach (string s in sFieldDisplayNames)
            {
                // Every descriptor is compared against every name, a nested scan of names times
                // fields.
                foreach (ContactFieldDescriptor cfdHere in cfdArrAll)
                {
                    if (cfdHere.DisplayName == s)
                    {
                        cfdReturn.SetValue(cfdHere, iCounter);
                        iCounter++;
                    }
                }
            }

            // The length equals the number of names passed, so any non-empty group returns an
            // array, even one whose slots are all null.
            if (cfdReturn.Length > 0) return cfdReturn; else  return null;
        }
     }
}
