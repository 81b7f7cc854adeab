/*
 * Runs the main form's menu handlers as a user would, through MainForm.Run and MainForm.Import,
 * which accept every window that opens. The tests then check the program's lstReports list, its
 * primaryReport field, the lvReports rows and any XML file written. Most tests start from Loaded,
 * which imports the shared JSON reports to give three entries, the first of them primary. Saved
 * XML is read back with xElement and OccObsEvent to compare event and report fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AstRepToXML.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// A saved file holding one event on 2024-03-14 at hour 19.5, with the same star and
        /// asteroid as JsonTests.Positive. Its single observer is numbered 4, so added reports are
        /// expected to number 5, 6 and 7.
        /// </summary>
        const string ExistingXml =
            "<Observations><Event><Date>2024|03|14|19.5</Date><Details><Star>UCAC4|123-456789||||||||||||||</Star>" +
            "<Asteroid>1234|Xyz||||||||||</Asteroid></Details><Observations><Observer>" +
            "<ID>4|A Old||0|Far|Away|+ 10 30 0|+45 15 0|0| |20|1|a|a</ID><Conditions>1|1|||</Conditions>" +
            "<D>19 30 11|D|||| </D><R>19 30 13|R|||| </R></Observer></Observations></Event></Observations>";

        /// <summary>A form holding a.json (Jane Doe, two events, primary) and n.json (Ann Lee, negative).</summary>
        static AstRepToXML Loaded(out string dir)
        {
            dir = MainForm.TempDir();
            var form = MainForm.New();
            // a.json gives two entries, one per event, and n.json gives one, so three in all.
            MainForm.Import(form, MainForm.Write(dir, "a.json", JsonTests.Positive), MainForm.Write(dir, "n.json", JsonTests.Negative));
            return form;
        }

        /// <summary>Sorts by the Observers column (Ann Lee first) and selects the first row.</summary>
        static ReportEntry SortAndSelectFirst(AstRepToXML form)
        {
            // Column 2 is Observers. A first click sorts it ascending, which brings "Ann Lee, Bob
            // Ray, Cy Zed" to the top.
            MainForm.Call(form, "lvReports_ColumnClick", null, new ColumnClickEventArgs(2));
            var lv = MainForm.List(form);
            lv.Items[0].Selected = true;
            // The handlers act on the list view's selection and not on lstReports order, so the
            // selected entry is found by its negative PosNeg rather than by index.
            return MainForm.Reports(form).Single(r => r.oReport.PosNeg == "N");
        }

        [Fact]
        public void ImportMakesFirstEntryPrimaryWarnsOfMismatchAndSkipsBadFile()
        {
            string dir = MainForm.TempDir();
            var form = MainForm.New();
            // The expected total of 5 is 2 from a.json, 0 from the refused bad.json, 1 from the
            // Excel form and 2 from b.json. Only b.json's two entries name asteroid Abc, which
            // accounts for the two mismatch warnings.
            var seen = MainForm.Import(form, MainForm.Write(dir, "a.json", JsonTests.Positive), MainForm.Write(dir, "bad.json", "nonsense"),
                ExcelForm.Write(ExcelForm.Positive()), MainForm.Write(dir, "b.json", JsonTests.Positive.Replace("Xyz", "Abc")));
            Assert.Equal(5, MainForm.Reports(form).Count);
            Assert.Equal(MainForm.Reports(form)[0], MainForm.Field<ReportEntry>(form, "primaryReport"));
            // The window title is expected to show the primary's date, hour, asteroid number and
            // name.
            Assert.EndsWith("EVENT: 2024-03-14 19.5 hrs : (1234) Xyz", form.Text);
            Assert.Contains(seen, m => m.StartsWith(" Error in bad.json"));
            Assert.Equal(2, seen.Count(m => m == "WARNING: Asteroid name for this report does NOT match the primary report."));
            Assert.Equal(5, MainForm.List(form).Items.Count);
        }

        [Fact]
        public void SaveWritesEveryReportUnderThePrimaryEvent()
        {
            string dir;
            var form = Loaded(out dir);
            MainForm.Run(form, "saveReportsToXMLFormatToolStripMenuItem_Click");
            var x = new xElement();
            // No file name is typed in, so the save dialog's own name is accepted. The test
            // expects that name to be built from the date, asteroid number and asteroid name, in
            // the folder of the imported files.
            x.FromString(File.ReadAllText(Path.Combine(dir, "20240314_1234_Xyz_OBS.xml")), 0);
            Assert.Equal("Observations", x.tag);
            var ev = new OccObsEvent(x.child[0]);
            Assert.Equal(new DateTime(2024, 3, 14), ev.dteEventDay);
            Assert.Equal("Xyz", ev.Ast_Name);
            // Reports are expected to be numbered 1 to 3 in list order. The third, from n.json,
            // carries event code M.
            Assert.Equal(new int?[] { 1, 2, 3 }, ev.lstReports.Select(r => r.SeqNum));
            Assert.Equal("M", ev.lstReports[2].D_EventCode);
            // an added date is written in the fields it is read from
            ev.dteAdded = new DateTime(2024, 3, 15, 9, 30, 0);
            // The 09:30 time of day is not expected to survive the round trip; only the date comes
            // back.
            Assert.Equal(new DateTime(2024, 3, 15), new OccObsEvent(ev.ToXMLe()).dteAdded);
        }

        [Fact]
        public void AddNumbersEachAppendedReportOnFromTheFile()
        {
            string dir;
            var form = Loaded(out dir);
            // The file must exist before the handler runs, because the accepted open dialog is
            // expected to offer it.
            string fp = MainForm.Write(dir, "OBS.xml", ExistingXml);
            MainForm.Run(form, "addReportsToExistingXMLFileToolStripMenuItem_Click");
            var x = new xElement();
            x.FromString(File.ReadAllText(fp), 0);
            var ev = new OccObsEvent(x.child[0]);
            // The existing report keeps number 4, and the three loaded entries follow as 5, 6 and
            // 7.
            Assert.Equal(new int?[] { 4, 5, 6, 7 }, ev.lstReports.Select(r => r.SeqNum));
            Assert.Equal("A Old", ev.lstReports[0].Name1);
            Assert.Equal("A Lee", ev.lstReports[3].Name1.Trim());
        }

        /// <summary>
        /// Each case changes one part of ExistingXml. from2 and to2 rename the matching closing tag
        /// so the XML stays well formed, and null skips that second step. The hour case sets 23.5
        /// against the loaded 19.5.
        /// </summary>
        [Theory]
        [InlineData("<Observations><Event>", "<Obs><Event>", "</Event></Observations>", "</Event></Obs>", "top level is not Observations")]
        [InlineData("<Event>", "<Evt>", "</Event>", "</Evt>", "No Event entry")]
        [InlineData("2024|03|14|19.5", "2024|03|15|19.5", null, null, "Event Day")]
        [InlineData("2024|03|14|19.5", "2024|03|14|23.5", null, null, "Event Hr")]
        [InlineData("<Asteroid>1234|", "<Asteroid>1235|", null, null, "Asteroid number")]
        [InlineData("|Xyz|", "|Abc|", null, null, "Asteroid name")]
        [InlineData("</Details><Observations>", "</Details><Obs>", "</Observations></Event>", "</Obs></Event>", "No Observations entry")]
        public void AddLeavesFileThatDoesNotMatchUnchanged(string from, string to, string from2, string to2, string message)
        {
            string dir;
            var form = Loaded(out dir);
            string text = ExistingXml.Replace(from, to);
            if (from2 != null) text = text.Replace(from2, to2);
            string fp = MainForm.Write(dir, "OBS.xml", text);
            var seen = MainForm.Run(form, "addReportsToExistingXMLFileToolStripMenuItem_Click");
            Assert.Contains(seen, m => m.Contains(message));
            // After a refusal the file must be unchanged, character for character.
            Assert.Equal(text, File.ReadAllText(fp));
        }

        [Fact]
        public void EditWritesTheDialogBackToTheSelectedRow()
        {
            string dir;
            var form = Loaded(out dir);
            var selected = SortAndSelectFirst(form);
            MainForm.Run(form, "editSelectedRecordToolStripMenuItem_Click", f =>
            {
                // fill is called for every window, message boxes included, so only the details
                // dialog is filled.
                var dlg = f as dialogDetails;
                if (dlg == null) return;
                Assert.Equal("Hill", MainForm.Field<TextBox>(dlg, "tb_Location").Text);
                MainForm.Field<TextBox>(dlg, "tb_Name2").Text = "C Zed";
                // The surrounding spaces are expected to be trimmed, giving "Hill top".
                MainForm.Field<TextBox>(dlg, "tb_Location").Text = " Hill top ";
                MainForm.Field<TextBox>(dlg, "tb_Region").Text = "Cordillera";
                MainForm.Field<TextBox>(dlg, "tb_StationID").Text = "S1";
                MainForm.Field<TextBox>(dlg, "tb_Comments").Text = "windy";
                // The entry came from three observers with NameExtra "1"; clearing this box is
                // expected to store "0".
                MainForm.Field<CheckBox>(dlg, "cbx_Extra").Checked = false;
                // OK is clicked by a direct call. The dialog is then expected to be closed, so the
                // f.Visible check in Dialogs skips clicking its accept button a second time.
                MainForm.Call(dlg, "CB_OK_Click", null, EventArgs.Empty);
            });
            Assert.Equal("A Lee", selected.oReport.Name1.Trim());
            Assert.Equal("C Zed", selected.oReport.Name2);
            Assert.Equal("0", selected.oReport.NameExtra);
            Assert.Equal("Hill top", selected.oReport.Location);
            Assert.Equal("Cordillera", selected.oReport.Region);
            Assert.Equal("S1", selected.oReport.StationID);
            Assert.Equal("windy", selected.oReport.Comments);
            // Only the selected entry changes; the two a.json entries keep the location "Town".
            Assert.All(MainForm.Reports(form).Where(r => r != selected), r => Assert.Equal("Town", r.oReport.Location));
        }

        [Fact]
        public void RemoveSelectedRemovesTheSelectedRow()
        {
            string dir;
            var form = Loaded(out dir);
            var selected = SortAndSelectFirst(form);
            MainForm.Run(form, "deleteSelectedRecordToolStripMenuItem_Click");
            // Three entries minus the selected one leaves two, both in the list and in the view.
            Assert.Equal(2, MainForm.Reports(form).Count);
            Assert.DoesNotContain(selected, MainForm.Reports(form));
            Assert.Equal(2, MainForm.List(form).Items.Count);
            // removing the primary makes the entry left primary, and the save holds it alone
            var primary = MainForm.Field<ReportEntry>(form, "primaryReport");
            // Each row's Tag holds its ReportEntry, so only the primary's row ends up selected.
            foreach (ListViewItem item in MainForm.List(form).Items) item.Selected = item.Tag == primary;
            MainForm.Run(form, "deleteSelectedRecordToolStripMenuItem_Click");
            // With one entry left, that entry is expected to become the primary.
            Assert.Equal(MainForm.Reports(form).Single(), MainForm.Field<ReportEntry>(form, "primaryReport"));
            MainForm.Run(form, "saveReportsToXMLFormatToolStripMenuItem_Click");
            var x = new xElement();
            x.FromString(File.ReadAllText(Path.Combine(dir, "20240314_1234_Xyz_OBS.xml")), 0);
            Assert.Single(new OccObsEvent(x.child[0]).lstReports);
        }

        [Fact]
        public void SetSelectedAsPrimaryTakesTheSelectedRow()
        {
            string dir;
            var form = Loaded(out dir);
            var selected = SortAndSelectFirst(form);
            MainForm.Run(form, "setSelectedRecordAsPRIMARYToolStripMenuItem_Click");
            Assert.Equal(selected, MainForm.Field<ReportEntry>(form, "primaryReport"));
            // The primary's row is expected to show "*" in its first column.
            Assert.Equal("*", MainForm.List(form).Items.Cast<ListViewItem>().Single(i => i.Tag == selected).Text);
        }

        [Fact]
        public void RemoveAllClearsListAndPrimary()
        {
            string dir;
            var form = Loaded(out dir);
            MainForm.Run(form, "removeALLReportsToolStripMenuItem_Click");
            Assert.Empty(MainForm.Reports(form));
            Assert.Null(MainForm.Field<ReportEntry>(form, "primaryReport"));
            Assert.Empty(MainForm.List(form).Items);
        }

        [Fact]
        public void SetAllCopiesStarAndAsteroidOfPrimary()
        {
            string dir = MainForm.TempDir();
            var form = MainForm.New();
            MainForm.Import(form, MainForm.Write(dir, "a.json", JsonTests.Positive),
                MainForm.Write(dir, "b.json", JsonTests.Positive.Replace("Xyz", "Abc").Replace("1234", "99").Replace("123-456789", "1-2")));
            MainForm.Run(form, "setToPrimaryToolStripMenuItem_Click");
            Assert.All(MainForm.Reports(form), r =>
            {
                Assert.Equal("Xyz", r.oEvent.Ast_Name);
                Assert.Equal("1234", r.oEvent.Ast_Number);
                Assert.Equal("123-456789", r.oEvent.Star_Number);
            });
        }

        [Fact]
        public void ColumnHeaderClickSortsThenReverses()
        {
            string dir;
            var form = Loaded(out dir);
            var lv = MainForm.List(form);
            // Before any sort, rows follow import order, so Jane Doe's entry from a.json comes
            // first.
            Assert.Equal("Jane Doe", lv.Items[0].SubItems[2].Text);
            MainForm.Call(form, "lvReports_ColumnClick", null, new ColumnClickEventArgs(2));
            Assert.Equal("Ann Lee, Bob Ray, Cy Zed", lv.Items[0].SubItems[2].Text);
            // A second click on the same column reverses the order, which puts the n.json row
            // last, at index 2.
            MainForm.Call(form, "lvReports_ColumnClick", null, new ColumnClickEventArgs(2));
            Assert.Equal("Jane Doe", lv.Items[0].SubItems[2].Text);
            Assert.Equal("Ann Lee, Bob Ray, Cy Zed", lv.Items[2].SubItems[2].Text);
        }

        [Fact]
        public void OptionsAndNamesBesideTheExeAreRead()
        {
            // Both files sit beside the running executable and are deleted in finally, so other
            // tests never read them.
            string fpOptions = Path.Combine(Application.StartupPath, "Options.txt");
            string fpNames = Path.Combine(Application.StartupPath, "Names.txt");
            try
            {
                // The options name N and e as the usual values, while the Excel form has S and W,
                // so one warning is expected for each.
                File.WriteAllText(fpOptions, "! settings\n[NorS]\nN\n[EorW]\ne\n");
                File.WriteAllText(fpNames, "[Names]\nJane Doe, J Roe\n");
                var form = MainForm.New();
                var seen = MainForm.Import(form, ExcelForm.Write(ExcelForm.Positive()));
                Assert.Contains("Warning: Latitude is S but N is the usual value.", seen);
                Assert.Contains("Warning: Longitude is W but E is the usual value.", seen);
                // Names.txt maps "Jane Doe" to "J Roe", so that name replaces the
                // initials-and-surname form "J Doe". Name2 is expected as before.
                Assert.Equal("J Roe", MainForm.Reports(form)[0].oReport.Name1.Trim());
                Assert.Equal("J Public", MainForm.Reports(form)[0].oReport.Name2);
            }
            finally
            {
                File.Delete(fpOptions);
                File.Delete(fpNames);
            }
        }

        [Fact]
        public void ClosingTheWindowQuitsExcel()
        {
            var form = MainForm.New();
            // Closing the window is expected to quit Excel. After that the interop stub's
            // Workbooks.Open throws, and the program is expected to report it with its
            // opening-error message.
            form.Close();
            var e = Assert.ThrowsAny<Exception>(() => MainForm.Call(form, "ReadExcel", ExcelForm.Write(ExcelForm.Positive())));
            Assert.Contains("Error opening Excel file", e.Message);
        }
    }
}
