using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace AstRepToXML.Tests
{
    /// <summary>
    /// Runs a menu handler as a user would answer it: each window it opens is first passed to fill
    /// (when given), then accepted with its own accept button (OK or Yes, Open or Save with the file
    /// name shown). Returns the text of each window in turn (a message box's message).
    /// </summary>
    public static class Dialogs
    {
        public static List<string> Accept(System.Windows.Forms.Form main, Action handler, Action<System.Windows.Forms.Form> fill = null)
        {
            var seen = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                {
                    if (f == main || !f.Visible) continue;
                    var text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    seen.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    if (fill != null) fill(f);
                    if (f.Visible && f.AcceptButton != null) ((Button)f.AcceptButton).PerformClick();
                }
            };
            timer.Start();
            try { handler(); }
            finally { timer.Dispose(); }
            return seen;
        }
    }
}
