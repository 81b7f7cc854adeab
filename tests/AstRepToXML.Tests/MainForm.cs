/*
 * Drives the program's real main form from tests by reflection. It creates and shows the form,
 * invokes private methods, reads private fields, and runs menu handlers through Dialogs so that
 * each window they open is accepted. It also writes files into fresh temp folders. The assembly
 * attribute turns off parallel test runs: Dialogs looks at every open form in the process, so it
 * could otherwise accept a window belonging to another test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AstRepToXML.Tests
{
    /// <summary>Builds and shows the program's real main form (under Xvfb) and calls its private members.</summary>
    public static class MainForm
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static AstRepToXML New()
        {
            var form = new AstRepToXML();
            // Show raises the form's Load event, so whatever the form sets up there is in place
            // before a test calls its members.
            form.Show();
            return form;
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                // The method is looked up by name only, so the name must match exactly one method;
                // an unknown name gives null here and a NullReferenceException.
                return target.GetType().GetMethod(method, Members).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets tests check the program's own exception type
                // and message, rather than the reflection wrapper.
                throw e.InnerException;
            }
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }

        /// <summary>Runs a menu handler, accepting each window it opens (see Dialogs).</summary>
        public static List<string> Run(AstRepToXML form, string handler, Action<System.Windows.Forms.Form> fill = null)
        {
            // Menu handlers take (sender, EventArgs); they are called here with a null sender.
            return Dialogs.Accept(form, () => Call(form, handler, null, EventArgs.Empty), fill);
        }

        /// <summary>File > Import, with the given files typed into the file dialog.</summary>
        public static List<string> Import(AstRepToXML form, params string[] files)
        {
            return Run(form, "importReportsFromExcelFileToolStripMenuItem_Click", f =>
            {
                // Only a window whose active control is a combo box, such as a file dialog's name
                // box, is filled. Each path is quoted and the paths are joined with spaces, which
                // is how several files are typed into one dialog.
                if (f.ActiveControl is ComboBox) f.ActiveControl.Text = string.Join(" ", files.Select(x => "\"" + x + "\""));
            });
        }

        public static List<ReportEntry> Reports(AstRepToXML form)
        {
            return Field<List<ReportEntry>>(form, "lstReports");
        }

        public static ListView List(AstRepToXML form)
        {
            return Field<ListView>(form, "lvReports");
        }

        public static string TempDir()
        {
            // A random name gives each call its own new folder, so files written by one test never
            // meet another's.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string WriteTemp(string text, string ext)
        {
            return Write(TempDir(), "report" + ext, text);
        }

        public static string Write(string dir, string name, string text)
        {
            string fp = Path.Combine(dir, name);
            File.WriteAllText(fp, text);
            return fp;
        }
    }
}
