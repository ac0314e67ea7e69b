// Stand-in for the host CRM's SDK, written from the plug-in's calls: the host window, its state,
// its events in logon order and its UI managers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.UI.ContactViewer;
using Act.UI.Core;
using Act.UI.LayoutDesigner;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public class ViewEventArgs : EventArgs
    {
    }

    public class Explorer
    {
        private CommandBarCollection commandBarCollection = new CommandBarCollection();
        public CommandBarCollection CommandBarCollection { get { return commandBarCollection; } }
    }

    /// <summary>The host window: menu strip from the "Connected Menus" bar, contact detail view.</summary>
    public class ActApplication : Form
    {
        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event EventHandler CurrentContactChanged;
        public event EventHandler Open;
        public event ViewEventHandler ViewLoaded;

        private const string ExitUrn = "act-ui://com.act/application/menu/file/exit";

        private ActFramework actFramework;
        private ActApplicationState applicationState;
        private Explorer explorer = new Explorer();
        private Hashtable commands = new Hashtable();
        private MenuStrip menuStrip = new MenuStrip();
        internal ContactDetailView currentView;
        private string currentViewName;
        private UIContactManager uiContactManager;
        private UILookupManager uiLookupManager;
        private UILayoutDesignerManager uiLayoutDesignerManager;
        private UIDatabaseManager uiDatabaseManager;
        internal string fieldsFile;
        internal string layoutFile;
        internal string userName;

        public ActApplication()
        {
            Text = "ActHost";
            Size = new System.Drawing.Size(1100, 720);
            applicationState = new ActApplicationState(this);
            uiContactManager = new UIContactManager(this);
            uiLookupManager = new UILookupManager(this);
            uiLayoutDesignerManager = new UILayoutDesignerManager(this);
            uiDatabaseManager = new UIDatabaseManager(this);

            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            CommandBar bar = new CommandBar("Connected Menus", menuStrip, new CommandHandler(RunCommand));
            explorer.CommandBarCollection.Add(bar);
            CommandBarButton file = new CommandBarButton("&File", "File", null, "act-ui://com.act/application/menu/file", null);
            file.AddSubItem(new CommandBarButton("E&xit", "Close the window", null, ExitUrn, null));
            bar.ControlCollection.Add(file);
            bar.ControlCollection.Add(new CommandBarButton("&Help", "Help", null, "act-ui://com.act/application/menu/help", null));
            RegisterCommand(ExitUrn, new CommandHandler(ExitCommand), RegisterType.Both);
            FormClosing += new FormClosingEventHandler(ActApplication_FormClosing);
        }

        public ActFramework ActFramework { get { return actFramework; } }
        public ActApplicationState ApplicationState { get { return applicationState; } }
        public Explorer Explorer { get { return explorer; } }
        public ContactDetailView CurrentView { get { return currentView; } }
        public string CurrentViewName { get { return currentViewName; } }
        public UIContactManager UIContactManager { get { return uiContactManager; } }
        public UILookupManager UILookupManager { get { return uiLookupManager; } }
        public UILayoutDesignerManager UILayoutDesignerManager { get { return uiLayoutDesignerManager; } }
        public UIDatabaseManager UIDatabaseManager { get { return uiDatabaseManager; } }

        public void RegisterCommand(string urn, CommandHandler handler, RegisterType registerType)
        {
            commands[urn] = handler;
        }

        public void RevokeCommand(string urn)
        {
            commands.Remove(urn);
        }

        private void RunCommand(string urn)
        {
            CommandHandler handler = commands[urn] as CommandHandler;
            if (handler != null) handler(urn);
        }

        private void ExitCommand(string urn)
        {
            Close();
        }

        /// <summary>
        /// Host's part: opens the database, raises AfterLogon, builds the contact detail view,
        /// shows the first contact, then raises ViewLoaded, Open and CurrentContactChanged.
        /// </summary>
        public void Logon(string fieldsFile, string contactsFile, string layoutFile, string userName)
        {
            this.fieldsFile = fieldsFile;
            this.layoutFile = layoutFile;
            this.userName = userName;
            actFramework = new ActFramework();
            actFramework.Open(fieldsFile, contactsFile, userName);
            Text = "ActHost - " + System.IO.Path.GetFileName(contactsFile) + " - " + userName;
            if (AfterLogon != null) AfterLogon(this, EventArgs.Empty);

            BuildView(layoutFile);
            currentViewName = "Act.UI.IContactDetailView";
            applicationState.SetList(new ContactList(new ArrayList(actFramework.Contacts.all)));
            if (ViewLoaded != null) ViewLoaded(this, new ViewEventArgs());
            if (Open != null) Open(this, EventArgs.Empty);
            OnCurrentContactChanged();
        }

        /// <summary>Host's part: raises BeforeLogoff, then saves and closes the database.</summary>
        public void Logoff()
        {
            if (actFramework == null) return;
            if (BeforeLogoff != null) BeforeLogoff(this, EventArgs.Empty);
            actFramework.Save();
            actFramework = null;
            applicationState.SetList(null);
            currentViewName = null;
            if (currentView != null)
            {
                Controls.Remove(currentView);
                currentView.Dispose();
                currentView = null;
            }
        }

        internal void BuildView(string layoutFile)
        {
            if (currentView != null)
            {
                Controls.Remove(currentView);
                currentView.Dispose();
            }
            currentView = new ContactDetailView(this, layoutFile);
            Controls.Add(currentView);
            currentView.BringToFront();
        }

        internal void OnCurrentContactChanged()
        {
            if (CurrentContactChanged != null) CurrentContactChanged(this, EventArgs.Empty);
        }

        private void ActApplication_FormClosing(object sender, FormClosingEventArgs e)
        {
            Logoff();
        }
    }

    public class ActApplicationState
    {
        public delegate void LayoutChangingHandler(LayoutFileInfo layoutFileInfo, CancelEventArgs cea);
        public delegate void LayoutChangeHandler(LayoutFileInfo layoutFileInfo);

        public event LayoutChangingHandler LayoutChanging;
        public event LayoutChangeHandler LayoutChanged;

        private ActApplication app;
        private ContactList currentContactList;
        internal Contact currentContact;

        internal ActApplicationState(ActApplication app) { this.app = app; }

        public Contact CurrentContact { get { return currentContact; } }
        public ContactList CurrentContactList { get { return currentContactList; } }

        // Makes the list current and shows its first contact.
        internal void SetList(ContactList list)
        {
            currentContactList = list;
            currentContact = list != null && list.Count > 0 ? list[0] : null;
            if (app.currentView != null) app.currentView.ShowContact(currentContact);
        }

        public void SetCurrentContactList(ContactList list, IContactSource source, bool keepSelection)
        {
            SetList(list);
            app.OnCurrentContactChanged();
        }

        /// <summary>Host's part: raises LayoutChanging, rebuilds the view, raises LayoutChanged.</summary>
        public void ChangeLayout(string layoutFile)
        {
            LayoutFileInfo info = new LayoutFileInfo();
            CancelEventArgs cea = new CancelEventArgs();
            if (LayoutChanging != null) LayoutChanging(info, cea);
            if (cea.Cancel) return;
            app.layoutFile = layoutFile;
            app.BuildView(layoutFile);
            app.currentView.ShowContact(currentContact);
            if (LayoutChanged != null) LayoutChanged(info);
        }
    }

    public class UIContactManager
    {
        private ActApplication app;
        internal UIContactManager(ActApplication app) { this.app = app; }

        /// <summary>Saves the shown contact, then shows the other one.</summary>
        public void ShowContact(Contact contact)
        {
            if (app.ApplicationState.currentContact != null) app.ApplicationState.currentContact.Update();
            app.ApplicationState.currentContact = contact;
            app.currentView.ShowContact(contact);
            app.OnCurrentContactChanged();
        }
    }

    public class UILookupManager
    {
        private ActApplication app;
        internal UILookupManager(ActApplication app) { this.app = app; }

        /// <summary>Runs the lookup; the contacts found become the current list.</summary>
        public bool LookupContacts(ContactLookup lookup, bool showResults)
        {
            ContactList found = lookup.GetContacts();
            if (found.Count == 0) return false;
            app.ApplicationState.SetCurrentContactList(found, lookup, false);
            return true;
        }
    }

    public class UILayoutDesignerManager
    {
        private ActApplication app;
        internal UILayoutDesignerManager(ActApplication app) { this.app = app; }

        public void AddTabToCurrentLayout(TabPage page)
        {
            app.currentView.tabs.TabPages.Add(page);
        }
    }

    public class UIDatabaseManager
    {
        private ActApplication app;
        internal UIDatabaseManager(ActApplication app) { this.app = app; }

        /// <summary>Logs off and offers the host's open-database dialog.</summary>
        public void OpenDatabase()
        {
            app.Logoff();
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Open database";
            dlg.Filter = "Contacts files (*.tsv)|*.tsv|All files (*.*)|*.*";
            if (dlg.ShowDialog(app) == DialogResult.OK)
                app.Logon(app.fieldsFile, dlg.FileName, app.layoutFile, app.userName);
        }
    }
}

namespace Act.UI.LayoutDesigner
{
    public class LayoutFileInfo
    {
    }
}
