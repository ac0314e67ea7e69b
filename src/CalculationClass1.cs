/*
 * Reads money amounts from custom fields of an Act contact, sums them into asset, liability, net
 * worth and insurance totals, and writes those totals back to the contact. The two Get...Fields
 * methods resolve field descriptors into static fields, and both must run before CalcMoneyTotals
 * or DoInsuranceValueCalcs, which use those descriptors directly. DoInsuranceValueCalcs adds up
 * the policy cash values, stores the sum in the insurance total and annuity fields, then calls
 * CalcMoneyTotals so the asset total picks up the new annuity value. CallMoneyCalcsFromMenu runs
 * both calculations on the current contact and refreshes the view.
 */
using System;
using System.Collections;
using Act.UI;
using Act.UI.UIInterop;
using Act.Framework.Contacts;
using Act.Framework.Logging;

namespace _welvoDor
{
    public class CalculationClass1
    {
        /// <summary>
        /// Every descriptor stays null until a Get...Fields method assigns it. cfdAnnuit and
        /// cfdInsTot are set in GetPolicyCVFields, so CalcMoneyTotals needs both loaders to have
        /// run, or it throws NullReferenceException.
        /// </summary>
        static ContactFieldDescriptor cfdBonds = null;
        static ContactFieldDescriptor cfdAnnuit = null;

        static ContactFieldDescriptor cfdCash = null;
        static ContactFieldDescriptor cfdReal = null;
        static ContactFieldDescriptor cfdStocks = null;
        static ContactFieldDescriptor cfdFunds = null;
        static ContactFieldDescriptor cfdOtherA = null;
        static ContactFieldDescriptor cfdTotAssets = null;

        static ContactFieldDescriptor cfdMortgages = null;
        static ContactFieldDescriptor cfdCreditC = null;
        static ContactFieldDescriptor cfdLoans = null;
        static ContactFieldDescriptor cfdOtherL = null;
        static ContactFieldDescriptor cfdTotLiabs = null;

        static ContactFieldDescriptor cfdNetWorth = null;
        static ContactFieldDescriptor cfdInsTot = null;

        /// <summary>
        /// Qualified names of the ten policy cash value fields, which GetPolicyCVFields resolves in
        /// this order.
        /// </summary>
        static string[] spFieldName = new string[]{
        "CUST_ContactsTable3_040854.CUST_1Policy1CV_115345015", 
        "CUST_ContactsTable3_040854.CUST_1Policy2CV_115416234", 
        "CUST_ContactsTable3_040854.CUST_1Policy3CV_115429937", 
        "CUST_ContactsTable3_040854.CUST_1Policy4CV_115446265", 
        "CUST_ContactsTable3_040854.CUST_1Policy5CV_115501187", 
        "CUST_ContactsTable3_040854.CUST_1Policy6CV_115518359", 
        "CUST_ContactsTable3_040854.CUST_1Policy7CV_115537796", 
        "CUST_ContactsTable3_040854.CUST_1Policy8CV_115606328", 
        "CUST_ContactsTable3_040854.CUST_1Policy9CV_115622390", 
        "CUST_ContactsTable3_040854.CUST_1Policy10CV_115635343"};

        /// <summary>
        /// cfdPolicyCV holds the resolved policy descriptors that DoInsuranceValueCalcs walks.
        /// cfdAssetLiab collects the asset and liability input descriptors that are returned to the
        /// caller.
        /// </summary>
        static ArrayList cfdPolicyCV = new ArrayList();
        static ArrayList cfdAssetLiab = new ArrayList();

        /// <summary>
        /// Totals shared through static fields. Each one is reset to zero after use, so the next
        /// contact's calculation starts from zero.
        /// </summary>
        static decimal crAsset = new decimal(0);
        static decimal crLiab = new decimal(0);
        static decimal dPolicyCVTot = new decimal(0);

        public CalculationClass1()
        {
        }

        /// <summary>
        /// Stores each descriptor in its static field and appends the six asset inputs, then the
        /// four liability inputs, to the shared list. The annuity field, also summed as an asset,
        /// is resolved elsewhere.
        /// </summary>
        public static ArrayList GetAssetLiabFields(ActApplication ActApp)
        {
            cfdBonds = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_1BondsAmt_074449375");
            cfdAssetLiab.Add(cfdBonds);

            cfdCash = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable3_040854.CUST_1Cash_083556525");
            cfdAssetLiab.Add(cfdCash);

            cfdReal = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1RealEstate_053715421");
            cfdAssetLiab.Add(cfdReal);

            cfdStocks = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1StocksAmt_061251171");
            cfdAssetLiab.Add(cfdStocks);

            cfdFunds = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1MutualFundAmt_043607046");
            cfdAssetLiab.Add(cfdFunds);

            cfdOtherA = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1OtherAssets_044619640");
            cfdAssetLiab.Add(cfdOtherA);

            cfdMortgages = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1Mortgages_043528125");
            cfdAssetLiab.Add(cfdMortgages);

            cfdCreditC = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1CreditCards_084353093");
            cfdAssetLiab.Add(cfdCreditC);

            cfdLoans = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1Loans_032027531");
            cfdAssetLiab.Add(cfdLoans);

            cfdOtherL = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1OtherLiabilities_044701312");
            cfdAssetLiab.Add(cfdOtherL);

            // These three output fields are only written by CalcMoneyTotals, so they are kept out
            // of the returned list.
            cfdTotLiabs = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1Totalliab_062325312");
            cfdNetWorth = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable1_053316.CUST_1Networth_043738000");
            cfdTotAssets = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1Totalassets_062143687");

            return cfdAssetLiab;
        }

        public static ArrayList GetPolicyCVFields(ActApplication ActApp)
        {
            // A policy field that cannot be resolved is skipped, so the list may hold fewer than
            // ten descriptors. The static list is cleared first, so a second call does not add
            // every field again.
            cfdPolicyCV.Clear();
            foreach (string s in spFieldName)
            {
                try
                {
                    cfdPolicyCV.Add(ActApp.ActFramework.Contacts.GetContactFieldDescriptor(s));
                }
                catch
                {
                    continue;
                }
            }
            // These two lookups sit outside the try block, so a failure here reaches the caller
            // instead of being skipped like a policy field.
            cfdInsTot = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("CUST_ContactsTable2_043854.CUST_1Totalins_062306453");
            cfdAnnuit = ActApp.ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CUST_AnnuitiesandIns_054926234");
            return cfdPolicyCV;
        }

        /// <summary>
        /// Acts on the contact selected in the application, then refreshes the current view so the
        /// new totals show before the message box appears.
        /// </summary>
        public static void CallMoneyCalcsFromMenu(ActApplication ActApp)
        {
            // This first pass uses the annuity value already stored on the contact.
            // DoInsuranceValueCalcs overwrites that value and runs CalcMoneyTotals again, so the
            // final totals reflect the policy sum.
            CalculationClass1.CalcMoneyTotals(ActApp.ApplicationState.CurrentContact);
            CalculationClass1.DoInsuranceValueCalcs(ActApp.ApplicationState.CurrentContact);

            ActApp.CurrentView.RefreshView();
            System.Windows.Forms.MessageBox.Show("Finished calculations", "welvoDor");
        }

        /// <summary>
        /// An empty (null) field counts as zero, while a value that cannot be converted makes
        /// Convert.ToDecimal throw. For example, with bonds 1000, cash 500 and mortgages 300, total
        /// assets are 1500, total liabilities 300 and net worth 1200.
        /// </summary>
        public static void CalcMoneyTotals(Contact contact)
        {
            decimal decBonds = new decimal(0);
            decimal decAnnu = new decimal(0);
            decimal decCash = new decimal(0);
            decimal decReal = new decimal(0);
            decimal decStocks = new decimal(0);
            decimal decFunds = new decimal(0);
            decimal decOtherA = new decimal(0);
            decimal decMortg = new decimal(0);
            decimal decCred = new decimal(0);
            decimal decLoans = new decimal(0);
            decimal decOtherL = new decimal(0);
            decimal decNW = new decimal(0);

            // Each field is read twice: once to test for null and once to convert.
            if (cfdBonds.GetValue(contact) != null)
                decBonds = Convert.ToDecimal(cfdBonds.GetValue(contact));

            if (cfdAnnuit.GetValue(contact) != null)
                decAnnu = Convert.ToDecimal(cfdAnnuit.GetValue(contact));

            if (cfdCash.GetValue(contact) != null)
                decCash = Convert.ToDecimal(cfdCash.GetValue(contact));

            if (cfdReal.GetValue(contact) != null)
                decReal = Convert.ToDecimal(cfdReal.GetValue(contact));

            if (cfdStocks.GetValue(contact) != null)
                decStocks = Convert.ToDecimal(cfdStocks.GetValue(contact));

            if (cfdFunds.GetValue(contact) != null)
                decFunds = Convert.ToDecimal(cfdFunds.GetValue(contact));

            if (cfdOtherA.GetValue(contact) != null)
                decOtherA = Convert.ToDecimal(cfdOtherA.GetValue(contact));


            crAsset = decBonds + decAnnu + decCash + decReal + decStocks + decFunds + decOtherA;

            // The asset total is saved here, before the liabilities are read. The Update at the
            // end saves the liability total and net worth.
            cfdTotAssets.SetValue(contact, crAsset);
            contact.Update();

            if (cfdMortgages.GetValue(contact) != null)
                decMortg = Convert.ToDecimal(cfdMortgages.GetValue(contact));

            if (cfdCreditC.GetValue(contact) != null)
                decCred = Convert.ToDecimal(cfdCreditC.GetValue(contact));

            if (cfdLoans.GetValue(contact) != null)
                decLoans = Convert.ToDecimal(cfdLoans.GetValue(contact));

            if (cfdOtherL.GetValue(contact) != null)
                decOtherL = Convert.ToDecimal(cfdOtherL.GetValue(contact));


            crLiab = decMortg + decCred + decLoans + decOtherL;

            cfdTotLiabs.SetValue(contact, crLiab);

            // Net worth can be negative when liabilities exceed assets.
            decNW = crAsset - crLiab;

            cfdNetWorth.SetValue(contact, decNW);

            // Clears the shared totals so no value carries over between calls.
            crAsset = new decimal(0);
            crLiab = new decimal(0);

            contact.Update();
        }

        /// <summary>
        /// Unlike CalcMoneyTotals, there is no null check here; Convert.ToDecimal turns a null
        /// object into zero. For example, policies holding 2000 and 3000, with the rest empty,
        /// write 5000 into both the insurance total and the annuity field.
        /// </summary>
        public static void DoInsuranceValueCalcs(Contact contact)
        {
            ContactFieldDescriptor cfd = null;
            for (int i = 0; i < cfdPolicyCV.Count; i++)
            {
                cfd = cfdPolicyCV[i] as ContactFieldDescriptor;
                // Adds into the static accumulator, which holds zero only because it is reset
                // after each call.
                dPolicyCVTot += Convert.ToDecimal(cfd.GetValue(contact));
            }

            cfdInsTot.SetValue(contact, dPolicyCVTot);
            cfdAnnuit.SetValue(contact, dPolicyCVTot);
            contact.Update();
            
            // The reset keeps this contact's policy sum out of the next contact's total.
            dPolicyCVTot = new decimal(0);

            // The annuity field now holds the policy sum, so the asset total and net worth are
            // recomputed to include it.
            CalculationClass1.CalcMoneyTotals(contact);
        }
    }
}
