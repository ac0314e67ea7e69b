// The host's part: creates the stand-in host window, loads the plug-in, logs on and runs the
// window. The first argument names a contacts file; without one the sample beside it is used.
using System;
using System.IO;
using System.Windows.Forms;
using Act.UI;
using _welvoDor;

namespace ActHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string contactsFile = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(dir, "contacts.tsv");

            ActApplication app = new ActApplication();
            AdvisorsPlugin plugin = new AdvisorsPlugin();
            plugin.OnLoad(app);
            app.Logon(Path.Combine(dir, "A4AFields.tsv"), contactsFile, Path.Combine(dir, "A4ALayout.tsv"), Environment.UserName);
            Application.Run(app);
            plugin.OnUnLoad();
        }
    }
}
