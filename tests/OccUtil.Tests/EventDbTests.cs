/*
 * Builds a small event database in a temporary folder and drives OccEventDB through it. The
 * database is an index naming one year, a set file for that year, and the XML of event 3. The
 * tests open the index, list events by date range, add, delete and save events, create a new year,
 * close, and reopen to check what was stored. Database returns the index path and passes back the
 * folder, so tests can look at the files written next to it.
 */
using System;
using System.IO;
using System.Linq;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class EventDbTests
    {
        /// <summary>An index for 2020 with LastID 3, its set, and event 3 on 2020-03-15.</summary>
        static string Database(out string dir, string eventFile = null)
        {
            dir = Files.TempDir();
            string data = Path.Combine(dir, "data");
            Directory.CreateDirectory(data);
            // eventFile lets a test put a broken event in place of event 3.
            Files.Write(data, "3.xml", eventFile ?? Files.EventXml(3, "03/15/2020 04:30:00", 58923.1875));
            // The link gives only "3.xml", which is found again under DataDir.
            string set = Files.Write(dir, "set2020.xml", "<EventSet><Name>2020</Name><BaseDir>" + Path.Combine(dir, "base") +
                "</BaseDir><DataDir>" + data + "</DataDir><Count>1</Count><EventLink><EventID>3</EventID>" +
                "<DateCal>03/15/2020 04:30:00</DateCal><fpXML>3.xml</fpXML></EventLink></EventSet>");
            // LastID 3 is why the first event added gets ID 4.
            return Files.Write(dir, "events.xml", "<EventDB><LastID>3</LastID><EventYear><Year>2020</Year><fpEventSet>" + set +
                "</fpEventSet></EventYear></EventDB>");
        }

        [Fact]
        public void OpensListsAddsDeletesAndCloses()
        {
            // dates are written and read month first whatever the culture
            Files.InCulture("de-DE", () => {
                string dir;
                string index = Database(out dir);
                var db = new OccEventDB();
                db.Open(index);
                // The set stores "03/15/2020" month first; under de-DE it still has to come back
                // as March.
                var march = db.GetEvents(new DateTime(2020, 3, 1), new DateTime(2020, 3, 31)).oEvents;
                Assert.Equal(3, Assert.Single(march).EventID);
                Assert.Equal("Xyz", march[0].AstName);

                var added = Files.NewEvent(new DateTime(2020, 6, 10, 22, 0, 0));
                // AddEvent returns true, sets the event's ID to LastID + 1 = 4 and writes 4.xml
                // into the year's data folder.
                Assert.True(db.AddEvent(added));
                Assert.Equal(4, added.EventID);
                Assert.True(File.Exists(Path.Combine(dir, "data", "4.xml")));
                // an event added outside the loaded date range is listed at once
                Assert.Single(db.GetEvents(new DateTime(2020, 6, 1), new DateTime(2020, 6, 30)).oEvents);

                db.DeleteEvent(march[0]);
                Assert.Empty(db.GetEvents(new DateTime(2020, 3, 1), new DateTime(2020, 3, 31)).oEvents);
                // Close clears blnValid and leaves a .bak copy of the index.
                db.Close();
                Assert.False(db.blnValid);
                Assert.True(File.Exists(index + ".bak"));

                db.Open(index);
                // The raised LastID was saved with the index.
                Assert.Equal(4, db.LastID);
                var june = Assert.Single(db.GetEvents(new DateTime(2020, 1, 1), new DateTime(2020, 12, 31)).oEvents);
                Assert.Equal(4, june.EventID);
                Assert.Equal(new DateTime(2020, 6, 10, 22, 0, 0), june.DateCal);
                // the event folder is saved relative to the base folder and found again
                Assert.True(Directory.Exists(june.EventDir), june.EventDir);
                // The folder name is built from month_day, asteroid number, name and event ID, and
                // ends in a backslash.
                Assert.EndsWith("06_10 1234 Xyz 4\\", june.EventDir);
            });
        }

        [Fact]
        public void LoadedEventSavesThroughItsLink()
        {
            string dir;
            var db = new OccEventDB();
            db.Open(Database(out dir));
            var ev = db.GetEvents(new DateTime(2020, 3, 1), new DateTime(2020, 3, 31)).oEvents[0];
            ev.Comments = "seen";
            // Setting a property alone marks the event as changed.
            Assert.True(ev.blnModified);
            // The save writes back to 3.xml through the event's link, clears the flag, and keeps
            // the old file as 3.xml.bak.
            ev.SaveChanges();
            Assert.False(ev.blnModified);
            Assert.Contains("<Comments>seen</Comments>", File.ReadAllText(Path.Combine(dir, "data", "3.xml")));
            Assert.True(File.Exists(Path.Combine(dir, "data", "3.xml.bak")));
        }

        [Fact]
        public void CreatesNewYear()
        {
            string dir;
            var db = new OccEventDB();
            string index = Database(out dir);
            db.Open(index);
            // The new year gets its own set file and data folder, which the events added below go
            // into.
            db.CreateYear(2021, Path.Combine(dir, "set2021.xml"), Path.Combine(dir, "base"), Path.Combine(dir, "data21"));
            Assert.True(db.AddEvent(Files.NewEvent(new DateTime(2021, 1, 2))));
            // a second event at the same time is kept beside the first
            Assert.True(db.AddEvent(Files.NewEvent(new DateTime(2021, 1, 2))));
            // No year 2022 exists in the database, so the event is not added.
            Assert.False(db.AddEvent(Files.NewEvent(new DateTime(2022, 1, 2))));
            db.Close();
            db.Open(index);
            var evs = db.GetEvents(new DateTime(2021, 1, 1), new DateTime(2021, 12, 31)).oEvents;
            Assert.Equal(2, evs.Count);
            Assert.True(File.Exists(Path.Combine(dir, "data21", evs[1].EventID + ".xml")));
        }

        [Fact]
        public void RefusesIndexWithoutYearAndUnreadableEvent()
        {
            string dir;
            string index = Database(out dir);
            // Removing the Year element is enough for Open to refuse the index.
            File.WriteAllText(index, File.ReadAllText(index).Replace("<Year>2020</Year>", ""));
            var e = Assert.ThrowsAny<Exception>(() => new OccEventDB().Open(index));
            Assert.Contains("Year must be > 0", e.Message);

            var db = new OccEventDB();
            db.Open(Database(out dir, "<Event><EventID>x</EventID></Event>"));
            // Open succeeded on the unreadable event; the error only shows up once GetEvents reads
            // it.
            e = Assert.ThrowsAny<Exception>(() => db.GetEvents(new DateTime(2020, 1, 1), new DateTime(2020, 12, 31)));
            Assert.Contains("Invalid value for EventID", e.Message);
        }
    }
}
