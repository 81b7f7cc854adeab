/*
 * Keeps a master index that maps each year to the XML file of that year's event set, and routes
 * event queries, additions and deletions to the matching year. Open parses the index and loads
 * every year's set through AddYear. Update saves every set first and then rewrites the index,
 * keeping a ".bak" copy of the index. Close saves and resets the state. LastID, blnValid and
 * lstYears are shared by all the methods, and every method except Open, CreateYear and AddYear
 * expects the database to be open.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace OccUtil
{
	/// <summary>
	/// Summary description for OccEventDB.
	/// </summary>
	public class OccEventDB
	{
		/// <summary>
		/// Counter for event IDs, read from &lt;LastID&gt; and written back by Update. It is -1
		/// while closed, and Open fails unless the file gives a value of 0 or more.
		/// </summary>
		public long LastID;
		/// <summary>
		/// Set only as the last step of a successful Open and cleared by Close. GetEvents and
		/// Update refuse to run while it is false.
		/// </summary>
		public bool blnValid;

		private string fpEventDB;

		/// <summary>
		/// One entry per &lt;EventYear&gt;. Lookups scan the list in order and take the first entry
		/// whose Year matches.
		/// </summary>
		private List<OccEventYear> lstYears;

		public OccEventDB()
		{
			LastID = -1;
			this.fpEventDB = "";
			this.blnValid = false;
		}

		// open event database
		public void Open(string strFile)
		{
			// Opening the path that is already open does nothing, and both paths are trimmed
			// before they are compared. Any other path throws until Close is called.
			if(this.blnValid)
			{
				if(strFile.Trim() == this.fpEventDB.Trim())
					return;
				throw new ArgumentException("EventDB XML file open error: Close current connection first.");
			}
			// The year list is replaced before the file is checked. If Open fails, the years added
			// before the failure stay in the list while blnValid stays false.
			lstYears = new List<OccEventYear>();
			this.fpEventDB = "";

			xElement xmlEventDB;
			StreamReader objStreamReader;
			StringBuilder sbucXMLFile;
			int iIndex;
			int iYear;
			string fpEventSet;

			if(strFile.Trim() == "")
				throw new ArgumentException("EventDB XML file open error: Empty string for file pointer.");
			if(!(File.Exists(strFile)))
				throw new FileNotFoundException("EventDB XML file open error: file <" + strFile + "> not found.");

			try
			{
				objStreamReader = new StreamReader(strFile);
			}
			catch(Exception e)
			{ throw new IOException("Error opening EventDB XML file <" + strFile + "> (" + e.Message + ")."); }

			// Each line is trimmed and appended without a separator, so whitespace at the edges of
			// lines is dropped and element content split over several lines is joined directly.
			sbucXMLFile = new StringBuilder();
			string sz;
			while((sz = objStreamReader.ReadLine()) != null)
			{
				sbucXMLFile.Append(sz.Trim());
			}
			objStreamReader.Close();

			xmlEventDB = new xElement();
			try
			{
				iIndex = xmlEventDB.FromString(sbucXMLFile.ToString(),0);
			}
			catch(Exception e)
			{ throw new InvalidOperationException("Error parsing XML from EventDB XML file (" + e.Message + ")."); }
			// The root element must be <EventDB>. Any other child tags, such as <Count>, are
			// ignored.
			if(xmlEventDB.tag != "EventDB")
			{ throw new InvalidOperationException("Error parsing XML from EventDB XML file: first tag is NOT <EventDB>."); }

			try
			{
				// iterate over xEventDB child elements
				foreach(xElement xEE in xmlEventDB.child)
				{
					if(xEE.tag == "LastID")
					{
						if(!long.TryParse(xEE.content,out LastID))
							throw new InvalidOperationException("Error parsing <LastID> from EventDB XML file <" + xEE.content + ">.");
					}
					else if(xEE.tag == "EventYear")
					{
						// decode each event year: iterate over the EventYear child elements
						iYear = -1;
						// These values are reset for each <EventYear>. If <Year> is missing, iYear
						// stays -1 and AddYear rejects it. If <fpEventSet> is missing, the empty
						// path is rejected too.
						fpEventSet = "";
						foreach(xElement xEY in xEE.child)
						{
							if(xEY.tag == "Year")
							{
								if(!int.TryParse(xEY.content,out iYear))
									throw new InvalidOperationException("Error parsing <Year> from <EventYear> in EventDB XML file <" + xEY.content + ">.");
							}
							else if(xEY.tag == "fpEventSet")
							{
								fpEventSet = xEY.content.Trim();
							}
						}
						// add a new year with an empty set
						try
						{ AddYear(iYear,fpEventSet); }
						catch (Exception e)
						{ throw new Exception("Error adding year to database <" + e.Message + ">"); }
					}
				}
			}

			catch(Exception e)
			{ throw new InvalidOperationException("Error parsing XML from Event Year file (" + e.Message + ")."); }

			// LastID is -1 on entry because of Close or the constructor, so this throw means the
			// file had no usable <LastID>.
			if(LastID < 0)
				throw new InvalidOperationException("Error read EventDB: <LastID> not set.");

			// set database file
			// set the valid flag
			this.fpEventDB = strFile;
			this.blnValid = true;
		}

		/// <summary>
		/// Checks each calendar year from the start year to the end year, inclusive, against every
		/// loaded year. For example, 2019-12-20 to 2020-01-10 queries the 2019 and 2020 sets, and
		/// each set filters by the exact dates. If two entries share a year, both add their events.
		/// </summary>
		public OccEventList GetEvents(DateTime dteStart,DateTime dteEnd)
		{
			if(!this.blnValid)
				throw new ArgumentException("EventDB not open.");

			OccEventList oEvents = new OccEventList();
			if(dteStart > dteEnd)
				return oEvents;

			for (int iy = dteStart.Year; iy <= dteEnd.Year; iy++)
			{
				foreach(OccEventYear oy in this.lstYears)
				{
					if(oy.Year != iy)
						continue;
					try
					{ oy.oSet.GetEvents(oEvents.oEvents,dteStart,dteEnd); }
					catch(Exception e)
					{ throw new Exception("GetEvents error <" + e.Message + ">"); }
				}
			}

			return oEvents;
		}

		// update XML database
		public void Update()
		{
			if(!this.blnValid)
				throw new ArgumentException("EventDB XML file update error: EventDB not open.");
			// With no years loaded, nothing is written, not even the index file.
			if(this.lstYears.Count == 0)
				return;
			// update all year objects
			foreach(OccEventYear oYear in this.lstYears)
			{
				// Every set is written before the index is touched. A failure here leaves the
				// index file unchanged.
				try
				{ oYear.oSet.UpdateXML(); }
				catch(Exception e)
				{throw new Exception("Error updating XML for year " + oYear.Year.ToString() + ": <" + e.Message + ">");}
			}

			// save updated database
			StreamWriter objStreamWriter;
			string fpBackup;
			if(!File.Exists(this.fpEventDB))
				fpBackup = "";
			else
			{
				// The current index is moved aside to "<path>.bak", replacing any older backup, so
				// only one earlier version is kept.
				fpBackup = this.fpEventDB + ".bak";
				if(File.Exists(fpBackup))
					File.Delete(fpBackup);
				File.Move(this.fpEventDB,fpBackup);
			}
			try
			{ objStreamWriter = new StreamWriter(this.fpEventDB); }
			catch(Exception e)
			{
				if(fpBackup != "")
					File.Move(fpBackup,this.fpEventDB);
				throw new IOException("Error Updating EventDB File: unable to create EventDB file. <" + this.fpEventDB + "> (" + e.Message + ").");
			}
			try
			{
				objStreamWriter.WriteLine("<EventDB>");
				// <Count> is written for reference only, because Open does not read it.
				objStreamWriter.WriteLine("    <Count>" + this.lstYears.Count + "</Count>");
				objStreamWriter.WriteLine("    <LastID>" + this.LastID + "</LastID>");
				foreach(OccEventYear oey in this.lstYears)
				{
					objStreamWriter.WriteLine("    <EventYear>");
					objStreamWriter.WriteLine("        <Year>" + oey.Year + "</Year>");
					objStreamWriter.WriteLine("        <fpEventSet>" + oey.fpEventSet + "</fpEventSet>");
					objStreamWriter.WriteLine("    </EventYear>");
				}
				objStreamWriter.WriteLine("</EventDB>");
				objStreamWriter.Close();
			}
			catch(Exception e)
			{
				// On a write failure the partly written index is deleted and the backup is copied
				// back in its place.
				try
				{
					objStreamWriter.Dispose();
					if(File.Exists(this.fpEventDB))
						File.Delete(this.fpEventDB);
					File.Copy(fpBackup,this.fpEventDB);
				}
				catch
				{ throw new Exception("Error updating XML database file <" + e.Message + ">. Unable to revert to backup version!"); }
				throw new InvalidOperationException("Error writing new XML database file (" + e.Message + ")");
			}
		}

		// close open event database
		public void Close()
		{
			if(!this.blnValid)
				return; // not connected
			// Close saves through Update first. If Update throws, the database stays open with its
			// state unchanged.
			Update();
			LastID = -1;
			fpEventDB = "";
			this.blnValid = false;
		}

		// Add a new event to the database
		public bool AddEvent(OccEvent oEvent)
		{
			if(oEvent == null)
				throw new ArgumentException("Error adding event to Event Year: null object pointer.");
			// The year comes from DateCal. If that year is not loaded, the method returns false
			// and nothing is changed.
			int iYear = oEvent.DateCal.Year;
			OccEventYear oyFind = null;
			string szDataDir;
			foreach(OccEventYear oy in this.lstYears)
			{
				if(oy.Year != iYear)
					continue;
				oyFind = oy;
				break;
			}
			if(oyFind == null)
				return false;

			// A DateCal in year 1900 is treated as unset.
			if(oEvent.DateCal.Year == 1900)
				throw new ArgumentException("Error adding event to Event Year: DateCal not set.");
			if(oEvent.DateMJD < 0)
				throw new ArgumentException("Error adding event to Event Year: DateMJD not set.");
			if(oEvent.AstNum < 0)
				throw new ArgumentException("Error adding event to Event Year: Asteroid number not set.");
			if(oEvent.AstName.Trim() == "")
				throw new ArgumentException("Error adding event to Event Year: Asteroid name not set.");
			if(oEvent.StarName.Trim() == "")
				throw new ArgumentException("Error adding event to Event Year: Asteroid name not set.");

			// LastID is the last ID used, so the event takes the next one. For example, with
			// LastID 10 the event gets ID 11, and LastID becomes 11 after a successful add below.
			// OccEventSet.AddEvent rejects IDs below 1.
			oEvent.EventID = LastID + 1;
			if(oyFind.oSet.GetEvent(oEvent.EventID) != null)
				throw new Exception("EventID already exists for this Event Year");

			// establish data directory
			szDataDir = String.Format("{0:0000}\\{1:MM MMM}\\{1:MM_dd} {2} {3} {4}\\",iYear,oEvent.DateCal,oEvent.AstNum,oEvent.AstName,oEvent.EventID);
			// BaseDir is either empty or ends in a backslash, so simple concatenation builds a
			// valid path. The directory is created before the add, so it remains if the add fails.
			oEvent.EventDir = oyFind.oSet.BaseDir + szDataDir;
			if(!(Directory.Exists(oEvent.EventDir)))
				Directory.CreateDirectory(oEvent.EventDir);
			// With blnSort true and the three-argument overload's default update, the set writes
			// the event file and rewrites its own XML. The index itself is only rewritten by
			// Update.
			try
			{ oyFind.oSet.AddEvent(oEvent,true); }
			catch(Exception e)
			{ throw new Exception("Error adding new event to the Year <" + e.Message + ">"); }
			LastID++;
			return true;
		}

		// Remove the event from the database;
		public void DeleteEvent(OccEvent oEvent)
		{
			int iYear = oEvent.DateCal.Year;
			OccEventYear oyFind = null;
			foreach(OccEventYear oy in this.lstYears)
			{
				if(oy.Year != iYear)
					continue;
				oyFind = oy;
				break;
			}
			// Unlike AddEvent, a missing year throws here. The set's DeleteEvent also throws if
			// the ID is not in that year.
			if(oyFind == null)
				throw new Exception("EventSet for year not present!");
			try
			{ oyFind.oSet.DeleteEvent(oEvent.EventID,true); }
			catch(Exception e)
			{ throw new Exception("Error deleting event <" + e.Message + ">."); }
		}

		/// <summary>
		/// The year's XML file must already exist. Use CreateYear to make a new one. The set's
		/// links are loaded right away, and nothing checks whether the year is already in the list.
		/// </summary>
		public void AddYear(int iYear,string fpYearXML)
		{
			if(iYear <= 0)
				throw new Exception("Error: Year must be > 0.");
			if(fpYearXML.Trim() == String.Empty)
				throw new Exception("Error: no pointer to XML file.");
			if(!(File.Exists(fpYearXML)))
				throw new Exception("Error: Year XML file doesn't exist.");
			OccEventYear eyTemp = new OccEventYear();
			eyTemp.Year = iYear;
			eyTemp.fpEventSet = fpYearXML;
			try
			{ eyTemp.oSet = new OccEventSet(fpYearXML,iYear.ToString(),"",""); }
			catch(Exception e)
			{ throw new Exception("Error creating Set for Year " + iYear.ToString() + " : <" + e.Message + ">"); }

			// load XML for the event set
			try
			{ eyTemp.oSet.LoadXML(); }
			catch(Exception e)
			{ throw new Exception("Error loading XML for event set from file [" + eyTemp.fpEventSet + "], error = <" + e.Message + ">"); }

			// add the year to the database
			this.lstYears.Add(eyTemp);
		}
		/// <summary>
		/// Creates a brand-new empty set for a year and writes its XML immediately, so the file
		/// exists for AddYear when the index is opened later. Only DataDir is created on disk, not
		/// BaseDir. An existing year is not checked for.
		/// </summary>
		public void CreateYear(int iYear,string fpEventSetXML,string BaseDir,string DataDir)
		{
			if(iYear <= 0)
				throw new Exception("Year must be > 0");
			if(fpEventSetXML.Trim() == String.Empty)
				throw new ArgumentException("No fpEventSetXML specified.");
			if(BaseDir.Trim() == String.Empty)
				throw new ArgumentException("No BaseDir specified.");
			if(DataDir.Trim() == String.Empty)
				throw new ArgumentException("No DataDir specified.");

			if(!(BaseDir.EndsWith("\\")))
				BaseDir += "\\";
			if(!(DataDir.EndsWith("\\")))
				DataDir += "\\";

			if(!(Directory.Exists(DataDir)))
				Directory.CreateDirectory(DataDir);

			OccEventYear oYear = new OccEventYear();
			oYear.Year = iYear;
			oYear.fpEventSet = fpEventSetXML;
			// The constructor trims these values again and adds a trailing backslash where one is
			// missing.
			oYear.oSet = new OccEventSet(oYear.fpEventSet,oYear.Year.ToString(),BaseDir,DataDir);
			try
			{ oYear.oSet.UpdateXML(); }
			catch(Exception e)
			{ throw new Exception("Error writing XML file for new year <" + e.Message + ">"); }

			// add the year to the database
			this.lstYears.Add(oYear);
		}

	}

#region internal class OccEventYear definition
	// a link between an event year and the XML file where the year's events are stored
	// year -> xmlfile (relative path) -> eventset
	internal class OccEventYear
	{
		/// <summary>
		/// Year links to the loaded set in oSet and to its XML path in fpEventSet, which Update
		/// writes into the index.
		/// </summary>
		public int Year;
		public OccEventSet oSet;
		public string fpEventSet;

		public OccEventYear()
		{ this.Year = -1;}

		/// <summary>
		/// Loads the set as soon as the object is built. Open, AddYear and CreateYear use the
		/// parameterless constructor and fill in the fields themselves.
		/// </summary>
		public OccEventYear(int in_Year,string fpEventSet)
		{
			if(fpEventSet.Trim() == String.Empty)
				throw new ArgumentException("File pointer for event set is empty.");
			Year = in_Year;
			this.fpEventSet = fpEventSet;
			oSet = new OccEventSet(fpEventSet,Year.ToString(),"","");
			try
			{ oSet.LoadXML(); }
			catch(Exception e)
			{ throw new Exception("Error loading XML for event set from file [" + fpEventSet + "], error = <" + e.Message + ">"); }
		}
	}

#endregion

}
