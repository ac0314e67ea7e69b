// Stand-in for the host CRM's SDK, written from the plug-in's calls: the contact detail view built
// from a layout file, and its field controls bound to the shown contact.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.UI.PickList;

namespace Act.Framework.ComponentModel
{
    public interface IContactFieldBoundControl
    {
        ContactFieldDescriptor ContactFieldDescriptor { get; }
    }
}

namespace Act.UI.ContactViewer
{
    /// <summary>
    /// Layout file: one control per line, "field TAB TABLE.COLUMN" or "radio TAB Name TAB Text".
    /// </summary>
    public class ContactDetailView : ContainerControl
    {
        private ActApplication app;
        private Contact contact;
        private ArrayList fieldControls = new ArrayList();
        private FlowLayoutPanel fieldsPanel = new FlowLayoutPanel();
        internal TabControl tabs = new TabControl();

        internal ContactDetailView(ActApplication app, string layoutFile)
        {
            this.app = app;
            Name = "ContactDetailView";
            Dock = DockStyle.Fill;
            fieldsPanel.Dock = DockStyle.Fill;
            fieldsPanel.FlowDirection = FlowDirection.TopDown;
            fieldsPanel.AutoScroll = true;
            tabs.Dock = DockStyle.Bottom;
            tabs.Height = 180;

            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 30;
            Button previous = new Button();
            previous.Text = "< Previous";
            previous.Name = "PreviousContact";
            previous.SetBounds(4, 3, 90, 24);
            previous.Click += new EventHandler(PreviousClick);
            Button next = new Button();
            next.Text = "Next >";
            next.Name = "NextContact";
            next.SetBounds(98, 3, 90, 24);
            next.Click += new EventHandler(NextClick);
            top.Controls.Add(previous);
            top.Controls.Add(next);

            foreach (string line in File.ReadAllLines(layoutFile))
            {
                string[] cols = line.Split('\t');
                if (cols[0] == "field")
                {
                    ContactFieldDescriptor cfd = app.ActFramework.Contacts.GetContactFieldDescriptor(cols[1]);
                    Panel row = new Panel();
                    row.Size = new Size(360, 26);
                    Label label = new Label();
                    label.Text = cfd.DisplayName;
                    label.SetBounds(0, 4, 170, 20);
                    NuPicklistControl ctl = new NuPicklistControl(cfd);
                    ctl.Location = new Point(172, 0);
                    row.Controls.Add(label);
                    row.Controls.Add(ctl);
                    fieldsPanel.Controls.Add(row);
                    fieldControls.Add(ctl);
                }
                else if (cols[0] == "radio")
                {
                    RadioButton radio = new RadioButton();
                    radio.Name = cols[1];
                    radio.Text = cols[2];
                    radio.Size = new Size(360, 24);
                    fieldsPanel.Controls.Add(radio);
                }
            }
            Controls.Add(fieldsPanel);
            Controls.Add(tabs);
            Controls.Add(top);
            fieldsPanel.BringToFront();
        }

        /// <summary>Binds the view to the contact, so values set on it show at once.</summary>
        internal void ShowContact(Contact contact)
        {
            if (this.contact != null) this.contact.ValueChanged -= new ContactValueChangedHandler(ValueChanged);
            this.contact = contact;
            if (contact != null) contact.ValueChanged += new ContactValueChangedHandler(ValueChanged);
            RefreshView();
        }

        /// <summary>Shows the current contact's values again.</summary>
        public void RefreshView()
        {
            foreach (NuPicklistControl ctl in fieldControls) ctl.ShowValue(contact);
        }

        private void ValueChanged(string fieldName)
        {
            foreach (NuPicklistControl ctl in fieldControls)
                if (ctl.FieldName == fieldName) ctl.ShowValue(contact);
        }

        private void PreviousClick(object sender, EventArgs e)
        {
            MoveBy(-1);
        }

        private void NextClick(object sender, EventArgs e)
        {
            MoveBy(1);
        }

        private void MoveBy(int step)
        {
            ContactList list = app.ApplicationState.CurrentContactList;
            int i = list.IndexOf(contact) + step;
            if (i >= 0 && i < list.Count) app.UIContactManager.ShowContact(list[i]);
        }
    }
}

namespace Act.UI.PickList
{
    /// <summary>
    /// Field control. Child 0 is the editor, child 1 shows the stored value, or "..." when the
    /// field has none. Typing stores the value at once, parsed by the field's type.
    /// </summary>
    public class NuPicklistControl : UserControl, IContactFieldBoundControl
    {
        private ContactFieldDescriptor cfd;
        private Contact contact;
        private TextBox editor = new TextBox();
        private Label shown = new Label();
        private bool bShowing = false;
        private bool bEditing = false;

        public NuPicklistControl(ContactFieldDescriptor cfd)
        {
            this.cfd = cfd;
            Name = cfd.Name;
            Size = new Size(186, 24);
            editor.SetBounds(0, 0, 110, 20);
            shown.SetBounds(114, 3, 72, 20);
            shown.Text = "...";
            Controls.Add(editor);
            Controls.Add(shown);
            editor.TextChanged += new EventHandler(EditorTextChanged);
        }

        public string FieldName { get { return cfd.Name; } }
        public ContactFieldDescriptor ContactFieldDescriptor { get { return cfd; } }

        internal void ShowValue(Contact contact)
        {
            this.contact = contact;
            object value = contact == null ? null : cfd.GetValue(contact);
            shown.Text = value == null ? "..." : Format(value);
            if (bEditing) return;
            bShowing = true;
            editor.Text = value == null ? "" : Format(value);
            bShowing = false;
        }

        private static string Format(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToShortDateString();
            return Convert.ToString(value);
        }

        private void EditorTextChanged(object sender, EventArgs e)
        {
            if (bShowing || contact == null) return;
            bEditing = true;
            try
            {
                cfd.SetValue(contact, cfd.Parse(editor.Text));
            }
            finally
            {
                bEditing = false;
            }
        }
    }
}
