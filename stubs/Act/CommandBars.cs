// Stand-in for the host CRM's SDK, written from the plug-in's calls: command bars shown as the
// window's menu strip, and the commands that their items run by URN.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Act.UI.Core
{
    public delegate void CommandHandler(string urn);

    public enum RegisterType
    {
        Both
    }

    public class CommandBarCollection
    {
        private Hashtable bars = new Hashtable();
        internal void Add(CommandBar bar) { bars[bar.Name] = bar; }
        public CommandBar this[string name] { get { return bars[name] as CommandBar; } }
    }

    /// <summary>A command bar, kept in step with the tool strip that shows it.</summary>
    public class CommandBar
    {
        private string name;
        private CommandBarControlCollection controls;
        internal CommandHandler run;

        internal CommandBar(string name, ToolStrip strip, CommandHandler run)
        {
            this.name = name;
            this.run = run;
            controls = new CommandBarControlCollection(this, null, strip.Items);
        }

        internal string Name { get { return name; } }
        public CommandBarControlCollection ControlCollection { get { return controls; } }
    }

    public class CommandBarControlCollection : IEnumerable
    {
        private ArrayList list = new ArrayList();
        private ToolStripItemCollection items;
        internal CommandBar bar;
        internal CommandBarControl owner;

        internal CommandBarControlCollection(CommandBar bar, CommandBarControl owner, ToolStripItemCollection items)
        {
            this.bar = bar;
            this.owner = owner;
            this.items = items;
        }

        public void Add(CommandBarControl control)
        {
            list.Add(control);
            control.parent = this;
            items.Add(control.item);
        }

        public void Remove(CommandBarControl control)
        {
            if (control == null) return;
            list.Remove(control);
            items.Remove(control.item);
            control.parent = null;
        }

        public void RemoveAt(int index)
        {
            Remove((CommandBarControl)list[index]);
        }

        public int IndexOf(CommandBarControl control) { return list.IndexOf(control); }

        /// <summary>The control with this URN at any depth, or null.</summary>
        public CommandBarControl Find(string urn)
        {
            foreach (CommandBarControl c in list)
            {
                if (c.Urn == urn) return c;
                CommandBarControl sub = c.subItems.Find(urn);
                if (sub != null) return sub;
            }
            return null;
        }

        public CommandBarControl this[string urn] { get { return Find(urn); } }

        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class CommandBarControl
    {
        public enum ItemDisplayStyle
        {
            Icon,
            IconAndText
        }

        internal ToolStripMenuItem item = new ToolStripMenuItem();
        internal CommandBarControlCollection parent;
        internal CommandBarControlCollection subItems;
        private string urn;
        private ItemDisplayStyle displayStyle = ItemDisplayStyle.IconAndText;

        protected CommandBarControl(string text, string urn)
        {
            this.urn = urn;
            item.Text = text;
            subItems = new CommandBarControlCollection(null, this, item.DropDownItems);
            item.Click += new EventHandler(ItemClick);
        }

        public string Text { get { return item.Text; } set { item.Text = value; } }
        internal string Urn { get { return urn; } }
        /// <summary>The collection that holds this control.</summary>
        public CommandBarControlCollection Parent { get { return parent; } }

        /// <summary>Menus show the icon beside the text in either style.</summary>
        public ItemDisplayStyle DisplayStyle
        {
            get { return displayStyle; }
            set { displayStyle = value; }
        }

        public void AddSubItem(CommandBarControl control) { subItems.Add(control); }
        public void RemoveSubItem(CommandBarControl control) { subItems.Remove(control); }

        // Clicking an item runs the command registered for its URN, found through the bar.
        private void ItemClick(object sender, EventArgs e)
        {
            CommandBarControlCollection c = parent;
            while (c != null && c.bar == null) c = c.owner == null ? null : c.owner.parent;
            if (c != null) c.bar.run(urn);
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string text, string toolTipText, Image image, string urn, Icon icon)
            : base(text, urn)
        {
            item.ToolTipText = toolTipText;
            if (image != null) item.Image = image;
            if (icon != null) item.Image = icon.ToBitmap();
        }

        public CommandBarButton(string text, string toolTipText, Image image, string urn, Icon icon, string category, string name)
            : this(text, toolTipText, image, urn, icon)
        {
            item.Name = name;
        }
    }
}
