// Stand-in for the host CRM's SDK, written from the plug-in's calls: the database, held in memory,
// read from a fields file and a contacts file and saved back to the contacts file.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.PickLists;
using Act.Framework.SupplementalFiles;

namespace Act.Framework
{
    public class ActFramework
    {
        private ContactManager contacts;
        private LookupManager lookups;
        private PickListManager pickLists;
        private User currentUser;
        private ActDatabase actDatabase = new ActDatabase();
        private SupplementalFileManager supplementalFileManager;
        internal string contactsFile;

        public ContactManager Contacts { get { return contacts; } }
        public LookupManager Lookups { get { return lookups; } }
        public PickListManager PickLists { get { return pickLists; } }
        public User CurrentUser { get { return currentUser; } }
        public ActDatabase ActDatabase { get { return actDatabase; } }
        public SupplementalFileManager SupplementalFileManager { get { return supplementalFileManager; } }

        /// <summary>
        /// Fields file: Name, DisplayName, Type, PickList (items split by ';'), tab-separated.
        /// Contacts file: first row the field names, then one row per contact.
        /// </summary>
        internal void Open(string fieldsFile, string contactsFile, string userName)
        {
            this.contactsFile = contactsFile;
            contacts = new ContactManager();
            lookups = new LookupManager(contacts);
            pickLists = new PickListManager();
            foreach (string line in File.ReadAllLines(fieldsFile))
            {
                if (line.Trim().Length == 0) continue;
                string[] cols = line.Split('\t');
                ContactFieldDescriptor cfd = new ContactFieldDescriptor(cols[0], cols[1], cols[2]);
                contacts.AddField(cfd);
                if (cols.Length > 3 && cols[3].Length > 0) pickLists.Add(cfd, cols[3].Split(';'));
            }
            string[] rows = File.ReadAllLines(contactsFile);
            string[] names = rows[0].Split('\t');
            for (int r = 1; r < rows.Length; r++)
            {
                if (rows[r].Trim().Length == 0) continue;
                string[] cells = rows[r].Split('\t');
                Contact contact = new Contact(this);
                for (int c = 0; c < names.Length && c < cells.Length; c++)
                {
                    if (cells[c].Length == 0) continue;
                    ContactFieldDescriptor cfd = contacts.GetContactFieldDescriptor(names[c]);
                    contact.values[cfd.Name] = cfd.FromFile(Unescape(cells[c]));
                }
                contacts.all.Add(contact);
            }
            currentUser = new User(userName);
            actDatabase.activeUsers = 1;
            supplementalFileManager = new SupplementalFileManager(Path.GetDirectoryName(Path.GetFullPath(contactsFile)));
        }

        /// <summary>Writes every contact back to the contacts file.</summary>
        internal void Save()
        {
            ContactFieldDescriptor[] fields = contacts.GetContactFieldDescriptors();
            StringBuilder sb = new StringBuilder();
            for (int f = 0; f < fields.Length; f++) sb.Append((f > 0 ? "\t" : "") + fields[f].Name);
            sb.Append("\n");
            foreach (Contact contact in contacts.all)
            {
                for (int f = 0; f < fields.Length; f++)
                {
                    object value = contact.values[fields[f].Name];
                    sb.Append((f > 0 ? "\t" : "") + (value == null ? "" : Escape(ToFileText(value))));
                }
                sb.Append("\n");
            }
            File.WriteAllText(contactsFile, sb.ToString());
        }

        internal static string ToFileText(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Memo values may hold line breaks and tabs, which the row format needs escaped.
        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public class User
    {
        private string displayName;
        private Role role;

        internal User(string displayName)
        {
            this.displayName = displayName;
            // The one user who opens a database is its administrator.
            role = new Role("Administrator");
        }

        public string DisplayName { get { return displayName; } }
        public Role Role { get { return role; } }
    }

    public class Role
    {
        private string name;
        internal Role(string name) { this.name = name; }
        public string Name { get { return name; } }
    }

    public class ActDatabase
    {
        internal int activeUsers;

        /// <summary>Users logged on to the database.</summary>
        public int GetActiveUsersCount()
        {
            // Always returns the 1 set in Open, whereas the real database reports how many users
            // are actually logged on.
            return activeUsers;
        }
    }

    public class ActEnvironment
    {
        /// <summary>A per-user folder for the host's files; it is created when missing.</summary>
        public static string UserApplicationDirectory
        {
            get
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ActHost");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}

namespace Act.Framework.SupplementalFiles
{
    public enum SupplementalType
    {
        SharedInformation
    }

    public class SupplementalFileManager
    {
        private Workgroup workgroup;
        internal SupplementalFileManager(string path) { workgroup = new Workgroup(path); }
        public Workgroup Workgroup { get { return workgroup; } }
    }

    public class Workgroup
    {
        private string path;
        internal Workgroup(string path) { this.path = path; }
        /// <summary>The folder of the database's contacts file.</summary>
        public string Path { get { return path; } }
    }
}

namespace Act.Framework.Contacts
{
    public class ContactManager
    {
        private ArrayList fields = new ArrayList();
        private Hashtable byName = new Hashtable();
        internal ArrayList all = new ArrayList();

        internal void AddField(ContactFieldDescriptor cfd)
        {
            fields.Add(cfd);
            byName[cfd.Name] = cfd;
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name)
        {
            ContactFieldDescriptor cfd = byName[name] as ContactFieldDescriptor;
            if (cfd == null) throw new ArgumentException("The database has no field " + name, "name");
            return cfd;
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool tableQualified)
        {
            return GetContactFieldDescriptor(name);
        }

        public ContactFieldDescriptor[] GetContactFieldDescriptors()
        {
            return (ContactFieldDescriptor[])fields.ToArray(typeof(ContactFieldDescriptor));
        }

        /// <summary>The contacts with the given IDs, each once, in database order.</summary>
        public ContactList GetContactsByID(object sortCriteria, Guid[] ids, object options)
        {
            ArrayList found = new ArrayList();
            foreach (Contact c in all)
                if (Array.IndexOf(ids, c.ID) >= 0) found.Add(c);
            return new ContactList(found);
        }
    }

    public class ContactFieldDescriptor
    {
        private string name;
        private string displayName;
        private string type;

        internal ContactFieldDescriptor(string name, string displayName, string type)
        {
            this.name = name;
            this.displayName = displayName;
            this.type = type;
        }

        /// <summary>TABLE.COLUMN</summary>
        internal string Name { get { return name; } }
        public string DisplayName { get { return displayName; } }
        public string ColumnName { get { return name.Substring(name.IndexOf('.') + 1); } }
        public object GetValue(Contact contact)
        {
            return contact.values[name];
        }

        public void SetValue(Contact contact, object value)
        {
            if (value == null || (value is string && (string)value == "")) contact.values.Remove(name);
            else contact.values[name] = value;
            if (contact.ValueChanged != null) contact.ValueChanged(name);
        }

        /// <summary>Reads a value as the contacts file writes it.</summary>
        internal object FromFile(string text)
        {
            switch (type)
            {
                case "Date": return DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "Currency": return decimal.Parse(text, CultureInfo.InvariantCulture);
                case "YesNo": return bool.Parse(text);
                default: return text;
            }
        }

        /// <summary>Reads a value as a person types it; null when it does not parse.</summary>
        internal object Parse(string text)
        {
            DateTime dt;
            decimal d;
            bool b;
            if (text.Trim().Length == 0) return null;
            switch (type)
            {
                case "Date": return DateTime.TryParse(text, out dt) ? (object)dt : null;
                case "Currency": return decimal.TryParse(text, NumberStyles.Currency, CultureInfo.CurrentCulture, out d) ? (object)d : null;
                case "YesNo": return bool.TryParse(text, out b) ? (object)b : null;
                default: return text;
            }
        }
    }

    internal delegate void ContactValueChangedHandler(string fieldName);

    public class Contact
    {
        private Guid id = Guid.NewGuid();
        private ActFramework framework;
        internal Hashtable values = new Hashtable();
        internal ContactValueChangedHandler ValueChanged;

        internal Contact(ActFramework framework) { this.framework = framework; }

        public Guid ID { get { return id; } }
        public string FullName { get { return Convert.ToString(values["TBL_CONTACT.FULLNAME"]); } }
        public string LastName { get { return Convert.ToString(values["TBL_CONTACT.LASTNAME"]); } }

        /// <summary>Saves the database to its contacts file.</summary>
        public void Update()
        {
            // Rewrites every contact in the contacts file, whereas the real Update commits only
            // this contact's changes.
            framework.Save();
        }
    }

    public interface IContactSource
    {
    }

    public class ContactList : IContactSource
    {
        private ArrayList items;
        internal ContactList(ArrayList items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Contact this[int index] { get { return (Contact)items[index]; } }
        internal int IndexOf(Contact contact) { return items.IndexOf(contact); }
    }
}
