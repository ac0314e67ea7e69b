/*
 * Looks up Act contact field descriptors for ten policies' worth of custom fields and, when a
 * policy field is found empty on the current contact, offers to wipe every field of that policy.
 * GetPolicyFields has to run first. It resolves the field names into descriptors and returns the
 * ten note-field descriptors as a list. As a side effect it fills ten static 13-slot arrays, one
 * per policy. ClearEm later picks one of those shared arrays by policy number 1 to 10, asks the
 * user with a Yes/No MessageBox, sets each resolved field to an empty string, then updates the
 * contact and refreshes the current view. Any lookup that throws is swallowed, so its slot stays
 * unset and clearing passes over it if null.
 */
using System.Collections;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.UI;
using Act.UI.ContactViewer;


namespace _welvoDor
{
    /// <summary>
    /// All members are static, so the descriptor arrays are shared by every caller in the process;
    /// an instance made with the constructor carries no state of its own.
    /// </summary>
    public class ClearPolicyRecordClass1
    {
        /// <summary>
        /// One array per policy. Index N holds the descriptor for name N of that policy's list in
        /// GetPolicyFields. Slots stay null until that method resolves them, and stay null for
        /// names whose lookup throws. ClearEm selects one of these arrays by policy number and
        /// clears every non-null slot.
        /// </summary>
        private static ContactFieldDescriptor[] cfdPolFlds1 = new ContactFieldDescriptor[13];
        /// <summary>
        /// The numeric suffix of each array matches the case label in ClearEm that selects it, so
        /// cfdPolFlds2 is used for policy number 2 and so on up to cfdPolFlds10.
        /// </summary>
        private static ContactFieldDescriptor[] cfdPolFlds2 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds3 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds4 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds5 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds6 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds7 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds8 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds9 = new ContactFieldDescriptor[13];
        private static ContactFieldDescriptor[] cfdPolFlds10 = new ContactFieldDescriptor[13];

        /// <summary>
        /// Ten note field names, one per policy in order. Each name is also entry 0 of the matching
        /// policy list in GetPolicyFields, so the same field is both returned to the caller and
        /// cleared with its policy.
        /// </summary>
        private static string[] sPolicyNote = {"CUST_ContactsTable1_053316.CUST_1acct1note_054048109",
                                             "CUST_ContactsTable1_053316.CUST_1acct2note_054058343",
                                             "CUST_ContactsTable1_053316.CUST_1acct3note_054108781",
                                             "CUST_ContactsTable1_053316.CUST_1acct4note_054118890",
                                             "CUST_ContactsTable1_053316.CUST_1acct5note_054127375",
                                             "CUST_ContactsTable1_053316.CUST_1acct6note_054135234",
                                             "CUST_ContactsTable1_053316.CUST_1acct7note_054143062",
                                             "CUST_ContactsTable1_053316.CUST_1acct8note_054150687",
                                             "CUST_ContactsTable1_053316.CUST_1acct9note_054157984",
                                             "CUST_ContactsTable1_053316.CUST_1acct10note_054208312"};

        /// <summary>
        /// Empty constructor; nothing in the class depends on an instance.
        /// </summary>
        public ClearPolicyRecordClass1()
        {
        }
        /// <summary>
        /// Returns only the note descriptors, in policy order minus any whose lookup threw, so the
        /// list can hold fewer than ten items. A position in it need not equal policy number minus
        /// one. The per-policy arrays are filled as a side effect, and ClearEm relies on them.
        /// Calling it again overwrites slots whose lookup succeeds and leaves the earlier value in
        /// slots whose lookup throws.
        /// </summary>
        public static ArrayList GetPolicyFields(ActApplication ActApp)
        {
            // One counter is reused by all ten fill loops; each loop resets it to zero in its own
            // initializer, so no loop depends on where the previous one stopped.
            int iCountFields = 0;
            ArrayList alNoteFields = new ArrayList();
            // Lookups run in the order of sPolicyNote, so the returned list follows policy order.
            foreach (string sNoteField in sPolicyNote)
            {
                // Any exception from a lookup is swallowed and that name is simply not added. For
                // example, if the third lookup throws, the list holds nine entries and the fourth
                // policy's note sits at position 2.
                try
                {
                    // Whatever the lookup returns is added as is, without a null check, so callers
                    // walking the list should not assume every element is usable.
                    alNoteFields.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(sNoteField, true));
                }
                catch {}
            }
            //hmm... pre-populate an array w/ the values from ontop of the stupid field list and then loop through them?
            string[] Pol1Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct1note_054048109",
                                      "CUST_ContactsTable2_043854.CUST_1Policy1_122918247",
                                      "CUST_ContactsTable2_043854.CUST_1Policy1Co_030852010", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy1Date_024624258",
                                      "CUST_ContactsTable2_043854.CUST_1Policy1Insured_030538331",
                                      "CUST_ContactsTable4_115644.CUST_1Policy1Note_031743430", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy1Amt_072032078", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy1CV_115345015", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy1Prem_072336218",
                                      "CUST_ContactsTable3_040854.CUST_1Policy1Type_042851218", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy1UDa_115522125", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy1UDb_115538343",
                                      "CUST_ContactsTable2_043854.CUST_1Policy1UDc_115546078"};
            
            // Each policy list uses the same order: the policy's acct note field first, then the
            // bare Policy field, Co, Date, Insured, Note, Amt, CV, Prem, Type and UDa, UDb and
            // UDc. That makes thirteen names to fill the thirteen slots of its array.
            string[] Pol2Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct2note_054058343",
                                      "CUST_ContactsTable2_043854.CUST_1Policy2_122941435",
                                      "CUST_ContactsTable2_043854.CUST_1Policy2Co_030923678", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy2Date_024643085",
                                      "CUST_ContactsTable2_043854.CUST_1Policy2Insured_030601140",
                                      "CUST_ContactsTable4_115644.CUST_1Policy2Note_031813715", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy2Amt_072045031", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy2CV_115416234", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy2Prem_072356437",
                                      "CUST_ContactsTable3_040854.CUST_1Policy2Type_042926421", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy2UDa_115556953", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy2UDb_115609921",
                                      "CUST_ContactsTable2_043854.CUST_1Policy2UDc_115622468"};
            
            // This list holds twelve names and has no UDa entry. UDb and UDc therefore land in
            // slots 10 and 11, and slot 12 of cfdPolFlds3 is never written here. It stays null,
            // and ClearEm's null check skips it.
            string[] Pol3Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct3note_054108781",
                                      "CUST_ContactsTable2_043854.CUST_1Policy3_122949669",
                                      "CUST_ContactsTable2_043854.CUST_1Policy3Co_030929959", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy3Date_024656303",
                                      "CUST_ContactsTable2_043854.CUST_1Policy3Insured_030611202",
                                      "CUST_ContactsTable4_115644.CUST_1Policy3Note_031837503", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy3Amt_072059781", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy3CV_115429937", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy3Prem_072410125",
                                      "CUST_ContactsTable3_040854.CUST_1Policy3Type_042950140", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy3UDb_115651656", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy3UDc_115659421"};
            
            string[] Pol4Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct4note_054118890",
                                      "CUST_ContactsTable2_043854.CUST_1Policy4_123011653",
                                      "CUST_ContactsTable2_043854.CUST_1Policy4Co_030936067", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy4Date_024709724",
                                      "CUST_ContactsTable2_043854.CUST_1Policy4Insured_030621294",
                                      "CUST_ContactsTable4_115644.CUST_1Policy4Note_031902337", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy4Amt_072119531", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy4CV_115446265", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy4Prem_072425546",
                                      "CUST_ContactsTable3_040854.CUST_1Policy4Type_043008390", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy4UDa_115720015", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy4UDb_115735234",
                                      "CUST_ContactsTable4_115644.CUST_1Policy4UDc_115740578"};
            
            string[] Pol5Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct5note_054127375",
                                      "CUST_ContactsTable2_043854.CUST_1Policy5_123019185",
                                      "CUST_ContactsTable2_043854.CUST_1Policy5Co_030943551", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy5Date_024722083",
                                      "CUST_ContactsTable2_043854.CUST_1Policy5Insured_030634511",
                                      "CUST_ContactsTable4_115644.CUST_1Policy5Note_091736373", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy5Amt_072135281", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy5CV_115501187", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy5Prem_072446515",
                                      "CUST_ContactsTable3_040854.CUST_1Policy5Type_043023140", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy5UDa_115754671", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy5UDb_115807046",
                                      "CUST_ContactsTable4_115644.CUST_1Policy5UDc_115813390"};
            
            string[] Pol6Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct6note_054135234",
                                      "CUST_ContactsTable2_043854.CUST_1Policy6_123029138",
                                      "CUST_ContactsTable2_043854.CUST_1Policy6Co_030955940", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy6Date_024735379",
                                      "CUST_ContactsTable2_043854.CUST_1Policy6Insured_030647666",
                                      "CUST_ContactsTable4_115644.CUST_1Policy6Note_113707904", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy6Amt_072144453", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy6CV_115518359", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy6Prem_072501656",
                                      "CUST_ContactsTable3_040854.CUST_1Policy6Type_043036578", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy6UDa_115826640", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy6UDb_115832062",
                                      "CUST_ContactsTable4_115644.CUST_1Policy6UDc_115847828"};
            
            string[] Pol7Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct7note_054143062",
                                      "CUST_ContactsTable2_043854.CUST_1Policy7_123037669",
                                      "CUST_ContactsTable2_043854.CUST_1Policy7Co_031002736", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy7Date_024745347",
                                      "CUST_ContactsTable2_043854.CUST_1Policy7Insured_030659446",
                                      "CUST_ContactsTable4_115644.CUST_1Policy7Note_113746623", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy7Amt_072210156", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy7CV_115537796", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy7Prem_072514468",
                                      "CUST_ContactsTable3_040854.CUST_1Policy7Type_043051812", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy7UDa_115902937", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy7UDb_115909703",
                                      "CUST_ContactsTable4_115644.CUST_1Policy7UDc_115914625"};
            
            string[] Pol8Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct8note_054150687",
                                      "CUST_ContactsTable2_043854.CUST_1Policy8_123047216",
                                      "CUST_ContactsTable2_043854.CUST_1Policy8Co_031008845", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy8Date_024755018",
                                      "CUST_ContactsTable2_043854.CUST_1Policy8Insured_030710163",
                                      "CUST_ContactsTable4_115644.CUST_1Policy8Note_113810123", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy8Amt_072229156", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy8CV_115606328", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy8Prem_072527156",
                                      "CUST_ContactsTable3_040854.CUST_1Policy8Type_043105078", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy8UDa_115928312", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy8UDb_115935015",
                                      "CUST_ContactsTable4_115644.CUST_1Policy8UDc_115940156"};
            
            string[] Pol9Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct9note_054157984",
                                      "CUST_ContactsTable2_043854.CUST_1Policy9_123057544",
                                      "CUST_ContactsTable2_043854.CUST_1Policy9Co_031015906", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy9Date_024808533",
                                      "CUST_ContactsTable2_043854.CUST_1Policy9Insured_030726364",
                                      "CUST_ContactsTable4_115644.CUST_1Policy9Note_113832186", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy9Amt_072242890", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy9CV_115622390", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy9Prem_072549765",
                                      "CUST_ContactsTable3_040854.CUST_1Policy9Type_043127578", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy9UDa_120002140", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy9UDb_120008484",
                                      "CUST_ContactsTable4_115644.CUST_1Policy9UDc_120014953"};
            
            string[] Pol10Fields = {
                                      "CUST_ContactsTable1_053316.CUST_1acct10note_054208312",
                                      "CUST_ContactsTable2_043854.CUST_1Policy10_123103857",
                                      "CUST_ContactsTable2_043854.CUST_1Policy10Co_031022312", 
                                      "CUST_ContactsTable2_043854.CUST_1Policy10Date_024818001",
                                      "CUST_ContactsTable2_043854.CUST_1Policy10Insured_030736410",
                                      "CUST_ContactsTable4_115644.CUST_1Policy10Note_113856545", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy10Amt_072304656", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy10CV_115635343", 
                                      "CUST_ContactsTable3_040854.CUST_1Policy10Prem_072603906",
                                      "CUST_ContactsTable3_040854.CUST_1Policy10Type_043144078", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy10UDa_120026703", 
                                      "CUST_ContactsTable4_115644.CUST_1Policy10UDb_120032109",
                                      "CUST_ContactsTable4_115644.CUST_1Policy10UDc_120046796"};

            // The loop bound comes from the name list, not the array. A list of thirteen fills
            // slots 0 to 12. Extra names beyond thirteen would be dropped, because the
            // out-of-range SetValue throws inside the try and is swallowed.
            for (iCountFields = 0; iCountFields<Pol1Fields.Length; iCountFields++)
            {
                try
                {
                    // Array.SetValue(value, index) stores the descriptor at position iCountFields.
                    // If GetContactFieldDescriptor throws, SetValue never runs, so the slot keeps
                    // what it held before, which is null on the first call.
                    cfdPolFlds1.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol1Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            // Same pattern for policy 2. Each of the ten loops pairs list PolNFields with array
            // cfdPolFldsN, and pairing the wrong list and array would make ClearEm clear another
            // policy's fields for that number.
            for (iCountFields = 0; iCountFields<Pol2Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds2.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol2Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }

            // Runs twelve times for policy 3, since its list is one name short, leaving the last
            // slot as it was.
            for (iCountFields = 0; iCountFields<Pol3Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds3.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol3Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            // Policy 4 fill. From here on the UD names sit under ContactsTable4, while policies 1
            // and 2 name them under ContactsTable2; the lookup takes the full table-qualified
            // name.
            for (iCountFields = 0; iCountFields<Pol4Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds4.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol4Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            for (iCountFields = 0; iCountFields<Pol5Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds5.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol5Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            for (iCountFields = 0; iCountFields<Pol6Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds6.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol6Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            for (iCountFields = 0; iCountFields<Pol7Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds7.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol7Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            for (iCountFields = 0; iCountFields<Pol8Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds8.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol8Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            for (iCountFields = 0; iCountFields<Pol9Fields.Length; iCountFields++)
            {
                try
                {
                    cfdPolFlds9.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol9Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            for (iCountFields = 0; iCountFields<Pol10Fields.Length; iCountFields++)
            {
                try
                {
                    // This is the last fill. Once it finishes, all ten arrays reflect this run's
                    // lookups and ClearEm can work for every policy number.
                    cfdPolFlds10.SetValue(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(Pol10Fields[iCountFields], true), iCountFields);
                }
                catch {}
            }
            
            // Only the note descriptors go back to the caller; the per-policy descriptors are
            // reachable only through the static arrays.
            return alNoteFields;
        }

        /// <summary>
        /// Meant to be called after a policy field changes; iPolicyNumber runs from 1 to 10.
        /// Nothing happens unless the passed field now reads null on the current contact.
        /// </summary>
        public static void ClearEm(ContactFieldDescriptor cfdPassedField, int iPolicyNumber, ActApplication ActApp)
        {
            //if deleted the policy number, ask if they want to delete the whole record for good and if they say yes, delete all the fields in this record
            if (cfdPassedField.GetValue(ActApp.ApplicationState.CurrentContact) == null)
            {
                // Holds the user's answer. It is only compared against Yes, so any other answer
                // leaves the contact unchanged, with no update and no refresh.
                DialogResult dr;
                // Fallback of thirteen nulls. For an iPolicyNumber outside 1 to 10 no case
                // matches. The prompt still appears, but a Yes clears no field, although the
                // contact is still updated and the view refreshed.
                ContactFieldDescriptor[] cfd = new ContactFieldDescriptor[13];
                //populate the cfd array with the fields of the passed index

                switch (iPolicyNumber)
                {
                    // Assigning cfdPolFlds1 makes cfd refer to the shared static array itself, not
                    // a copy, so this method reads whatever GetPolicyFields last stored. If that
                    // method never ran, every slot is null and nothing is cleared. For example,
                    // iPolicyNumber 4 selects cfdPolFlds4, whose slot 1 holds the Policy4 field.
                    case 1:
                        cfd = cfdPolFlds1;
                        break;
                    case 2:
                        cfd = cfdPolFlds2;
                        break;
                    case 3:
                        cfd = cfdPolFlds3;
                        break;
                    case 4:
                        cfd = cfdPolFlds4;
                        break;
                    case 5:
                        cfd = cfdPolFlds5;
                        break;
                    case 6:
                        cfd = cfdPolFlds6;
                        break;
                    case 7:
                        cfd = cfdPolFlds7;
                        break;
                    case 8:
                        cfd = cfdPolFlds8;
                        break;
                    case 9:
                        cfd = cfdPolFlds9;
                        break;
                    case 10:
                        cfd = cfdPolFlds10;
                        break;
                }
                // The box is modal, so the method waits for the answer before touching any field.
                // The message text is the same for every policy number.
                dr = MessageBox.Show("You've deleted the value from a policy number field.  Do you want to completely remove all information about this policy?","welvoDor",MessageBoxButtons.YesNo);
                // Only an explicit Yes goes on to clear, update and refresh; everything else falls
                // through with the contact unchanged.
                if (dr == DialogResult.Yes)
                {
                    //clear em
                    for (int iFieldCount = 0; iFieldCount < cfd.Length; iFieldCount++)
                    {
                        // Skips slots that are still null: a lookup that threw on the first run, a
                        // lookup that returned null, or a shorter name list, such as slot 12 for
                        // policy 3. Each remaining field is set to an empty string rather than to
                        // null.
                        if (cfd[iFieldCount] != null)
                            cfd[iFieldCount].SetValue(ActApp.ApplicationState.CurrentContact,string.Empty);
                    }
                    // The edits are made on the current contact object first and committed with
                    // one Update call after the loop, once per clear rather than once per field.
                    ActApp.ApplicationState.CurrentContact.Update();
                    // The refresh comes after the update, so the view redraws from the contact
                    // that now holds the emptied fields.
                    ActApp.CurrentView.RefreshView();
                }
                
            }
        }

    }
}
