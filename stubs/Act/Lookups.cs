// Stand-in for the host CRM's SDK, written from the plug-in's calls: lookups whose criteria are
// evaluated over the database, and the fields' pick lists.
using System;
using System.Collections;
using Act.Framework.Contacts;

namespace Act.Framework.Lookups
{
    public enum LogicalOperator
    {
        Or,
        End
    }

    public enum OperatorEnum
    {
        BeginsWith
    }

    public class CriteriaColumn
    {
        internal ContactFieldDescriptor field;
        internal CriteriaColumn(ContactFieldDescriptor field) { this.field = field; }
    }

    public class Criteria
    {
        internal LogicalOperator logicalOperator;
        internal CriteriaColumn column;
        internal OperatorEnum op;
        internal object value;

        /// <summary>
        /// logicalOperator joins this criterion to the next one; End closes the expression. The
        /// parenthesis counts are accepted; the expression is read left to right.
        /// </summary>
        public Criteria(LogicalOperator logicalOperator, int openParens, int closeParens, CriteriaColumn column, OperatorEnum op, object value)
        {
            this.logicalOperator = logicalOperator;
            this.column = column;
            this.op = op;
            this.value = value;
        }

        internal bool Matches(Contact contact)
        {
            object fieldValue = column.field.GetValue(contact);
            if (fieldValue == null || value == null) return false;
            switch (op)
            {
                case OperatorEnum.BeginsWith:
                    return fieldValue.ToString().StartsWith(value.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }
    }

    public class ContactLookup : IContactSource
    {
        private ArrayList contacts;
        private Criteria[] criteria;

        internal ContactLookup(ArrayList contacts, Criteria[] criteria)
        {
            this.contacts = contacts;
            this.criteria = criteria;
        }

        /// <summary>Runs the lookup over the whole database.</summary>
        internal ContactList GetContacts()
        {
            ArrayList found = new ArrayList();
            foreach (Contact c in contacts)
            {
                bool result = criteria[0].Matches(c);
                for (int i = 1; i < criteria.Length; i++)
                {
                    if (criteria[i - 1].logicalOperator != LogicalOperator.Or) break;
                    result = result || criteria[i].Matches(c);
                }
                if (result) found.Add(c);
            }
            return new ContactList(found);
        }
    }

    public class LookupManager
    {
        private ContactManager contacts;
        internal LookupManager(ContactManager contacts) { this.contacts = contacts; }

        public CriteriaColumn GetCriteriaColumn(ContactFieldDescriptor field)
        {
            return new CriteriaColumn(field);
        }

        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool includePrivate, bool includeUsers)
        {
            return new ContactLookup(contacts.all, criteria);
        }

        public IContactSource LookupContactsSelected(ContactList list)
        {
            return list;
        }
    }
}

namespace Act.Framework.PickLists
{
    public class PickListItem
    {
        private string value;
        internal PickListItem(string value) { this.value = value; }
        public object Value { get { return value; } }
        public override string ToString() { return value; }
    }

    public class PickListItemCollection
    {
        private ArrayList items = new ArrayList();
        internal void Add(PickListItem item) { items.Add(item); }
        public int Count { get { return items.Count; } }
        public PickListItem this[int index] { get { return (PickListItem)items[index]; } }
    }

    public class PickList
    {
        private PickListItemCollection items = new PickListItemCollection();
        public PickListItemCollection Items { get { return items; } }
    }

    public class PickListManager
    {
        private Hashtable lists = new Hashtable();

        internal void Add(ContactFieldDescriptor field, string[] items)
        {
            PickList pl = new PickList();
            foreach (string s in items) pl.Items.Add(new PickListItem(s));
            lists[field.Name] = pl;
        }

        /// <summary>The field's pick list, or null when it has none.</summary>
        public PickList GetPickList(ContactFieldDescriptor field)
        {
            return lists[field.Name] as PickList;
        }
    }
}
