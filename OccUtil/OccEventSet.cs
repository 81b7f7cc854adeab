/*
 * Holds one year's list of event links, each pointing to a per-event XML file, and reads and
 * writes that list as an <EventSet> XML file. LoadXML rebuilds the links and the date range from
 * the file. UpdateXML writes them back, keeping a ".bak" copy. Lookups read event files from disk
 * through the links. AddEvent and DeleteEvent change the list and, unless told otherwise, save it
 * at once.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace OccUtil
{
	/// <summary>
	/// Summary description for OccEventSet.
	/// </summary>
	public class OccEventSet
	{
		public string Name;
		/// <summary>
		/// The earliest and latest link dates. They are set in LoadXML and widened by AddEvent;
		/// DeleteEvent leaves them unchanged.
		/// </summary>
		private DateTime? _DateStart;
		private DateTime? _DateEnd;

		private string fpXML;
		/// <summary>
		/// Each is either empty or ends in a backslash. DataDir is put in front of each link's file
		/// name, and BaseDir is handed to events and used for event directories.
		/// </summary>
		internal string BaseDir;
		internal string DataDir;

		// collection of event links
		private List<OccEventLink> lstLinks;

		// read only properties
		public int Count { get { return this.lstLinks.Count; } }
		public DateTime? DateStart { get { return this._DateStart; } }
		public DateTime? DateEnd { get { return this._DateEnd; } }

		// constructor
		public OccEventSet(string in_fpXML,string in_Name,string in_BaseDir,string in_DataDir)
		{
			if(in_fpXML.Trim() == String.Empty)
				throw new ArgumentException("No XML file specified for EventSet.");
			fpXML = in_fpXML.Trim();
			_DateStart = null;
			_DateEnd = null;
			this.Name = in_Name.Trim();
			this.BaseDir = in_BaseDir.Trim();
			if(BaseDir != String.Empty)
				if(!(BaseDir.EndsWith("\\")))
					BaseDir += "\\";
			this.DataDir = in_DataDir.Trim();
			if(DataDir != String.Empty)
				if(!(DataDir.EndsWith("\\")))
					DataDir += "\\";
			this.lstLinks = new List<OccEventLink>();
		}

		/// <summary>
		/// Reads only the set file and link headers. Event files are read later, on demand, by
		/// OccEventLink.GetEvent.
		/// </summary>
		public void LoadXML()
		{
			StreamReader objStreamReader;
			string sz;
			StringBuilder sbucXMLFile;
			xElement eTemp;
			OccEventLink oEvent;
			int iCount;

			// decode XML file (BUT DOES NOT OPEN EVENT FILES)
			// open xml file
			try
			{
				using(objStreamReader = new StreamReader(fpXML))
				{
					sbucXMLFile = new StringBuilder();
					while((sz = objStreamReader.ReadLine()) != null)
					{ sbucXMLFile.Append(sz.Trim()); }
				}
			}
			catch(Exception e)
			{ throw new IOException("Error accessing EventSet file [" + fpXML + "], error <" + e.Message + ">"); }

			// decode xml and interpret it
			eTemp = new xElement();
			try
			{
				eTemp.FromString(sbucXMLFile.ToString(),0);
			}
			catch(Exception e)
			{ throw new Exception("Error decoding EventSet XML text: " + e.Message); }
			if(eTemp.tag != "EventSet")
			{ throw new Exception("Error: XML file root element is not an EventSet element."); }

			// reset the object
			_DateStart = null;
			_DateEnd = null;
			lstLinks.Clear();

			// set the file names and read the event headers
			foreach(xElement xe in eTemp.child)
			{
				switch(xe.tag)
				{
					case "Name":
						Name = xe.content.Trim();
						break;
					// A value in the file replaces the one passed to the constructor and gets the
					// same trailing-backslash rule.
					case "BaseDir":
						BaseDir = xe.content.Trim();
						if(BaseDir != String.Empty)
							if(!(BaseDir.EndsWith("\\")))
								BaseDir += "\\";
						break;
					case "DataDir":
						DataDir = xe.content.Trim();
						if(DataDir != String.Empty)
							if(!(DataDir.EndsWith("\\")))
								DataDir += "\\";
						break;
					// Count is checked only for being an integer. The list size comes from the
					// EventLink elements actually present.
					case "Count":
						if(!(int.TryParse(xe.content,out iCount)))
							throw new Exception("Error parsing Count element [" + xe.content + "]");
						break;
					case "EventLink":
						try
						{ oEvent = new OccEventLink(xe,this); }
						catch(Exception e)
						{ throw new Exception("Error creating OccEventLink object from EventLink xml element <" + e.Message + ">"); }
						lstLinks.Add(oEvent);
						// The date range is the minimum and maximum over all links. For example,
						// links dated 3 Jan, 1 Jan and 9 Jan give a range of 1 Jan to 9 Jan.
						if(_DateStart == null)
							_DateStart = oEvent.DateCal;
						else
							if(oEvent.DateCal < _DateStart)
								_DateStart = oEvent.DateCal;
						if(_DateEnd == null)
							_DateEnd = oEvent.DateCal;
						else
							if(oEvent.DateCal > _DateEnd)
								_DateEnd = oEvent.DateCal;
						break;
				}
			}
		}

		/// <summary>
		/// Adds matching events to the caller's list, so results from several sets can be gathered
		/// into one list.
		/// </summary>
		public void GetEvents(List<OccEvent> lstEvents, DateTime dteStart, DateTime dteEnd)
		{
			if(lstEvents == null)
				throw new ArgumentException("lstEvents is null.");
			if(dteStart > dteEnd)
				return;

			OccEvent oFind;

			// filter by start and end time of all events in the set
			if(dteEnd < _DateStart || dteStart > _DateEnd)
				return;

			// iterate over the event pointers and place the event in the return list
			foreach(OccEventLink el in this.lstLinks)
			{
				// Both bounds are inclusive. Each match reads and parses its event file, and any
				// failure stops the whole query.
				if((el.DateCal < dteStart || el.DateCal > dteEnd))
					continue;
				try
				{ oFind = el.GetEvent(); }
				catch(Exception e)
				{ throw new Exception("Error retrieving event data from EventLink object <" + e.Message + ">"); }
				lstEvents.Add(oFind);
			}
		}

		public OccEvent GetEvent(long EventID)
		{
			OccEventLink oel;
			OccEvent oeFind;

			if(this.lstLinks.Count == 0)
				return null;
			// Takes the first link with this ID and reads its event file anew on every call.
			// Returns null when there is no match.
			oel = this.lstLinks.Find(delegate(OccEventLink oeF) { return oeF.EventID == EventID; });
			if(oel == null)
				return null;
			try
			{ oeFind = oel.GetEvent(); }
			catch(Exception e)
			{ throw new Exception("Error retrieving event data from EventLink object <" + e.Message + ">"); }
			return oeFind;
		}

		public void UpdateXML()
		{
			StreamWriter objStreamWriter;
			xElement xEventOut;
			xElement xTemp;
			string szTemp;

			xEventOut = new xElement();
			xEventOut.tag = "EventSet";

			xTemp = new xElement();
			xTemp.tag = "Name";
			xTemp.content = this.Name;
			xEventOut.child.Add(xTemp);

			xTemp = new xElement();
			xTemp.tag = "BaseDir";
			xTemp.content = this.BaseDir;
			xEventOut.child.Add(xTemp);

			xTemp = new xElement();
			xTemp.tag = "DataDir";
			xTemp.content = this.DataDir;
			xEventOut.child.Add(xTemp);

			xTemp = new xElement();
			xTemp.tag = "Count";
			xTemp.content = this.lstLinks.Count.ToString();
			xEventOut.child.Add(xTemp);

			foreach(OccEventLink oel in this.lstLinks)
			{
				try
				{ xTemp = oel.ToXMLe(); }
				catch(Exception e)
				{ throw new Exception("Error generating XML object for OccEventLink <" + e.Message + ">"); }
				xEventOut.child.Add(xTemp);
			}

			try
			{ szTemp = xEventOut.ToString(""); }
			catch(Exception e)
			{ throw new Exception("Error generating string from EventSet XML object <" + e.Message + ">"); }

			// generate the new updated file
			if(File.Exists(fpXML))
				File.Copy(fpXML,fpXML + ".bak",true);
			try
			{
				using(objStreamWriter = new StreamWriter(fpXML))
				{
					try
					{ objStreamWriter.WriteLine(szTemp); }
					catch(Exception e)
					{ throw new Exception("Error writing data to XML file <" + e.Message + ">"); }
				}
			}
			catch(Exception e)
			{ throw new IOException("Error opening XML file [" + fpXML + "] for EventSet <" + e.Message + ">"); }
		}

		/// <summary>
		/// Saves at once: the event file and then the set XML.
		/// </summary>
		public void AddEvent(OccEvent oEvent,bool blnSort)
		{
			AddEvent(oEvent,blnSort,true);
		}

		public void AddEvent(OccEvent oEvent,bool blnSort,bool blnUpdate)
		{
			if(oEvent.EventID < 1)
				throw new ArgumentException("Event ID must be > 0");
			string fpEvent;
			OccEventLink oNew;

			fpEvent = oEvent.EventID.ToString() + ".xml";
			oNew = new OccEventLink(oEvent.EventID,fpEvent,oEvent.DateCal,this);
			// Gives the event a save callback bound to its new link, so later saves write to this
			// set's DataDir.
			oEvent.EventSaver = new OccEventSaverDelegate(oNew.UpdateEvent);
			oEvent.BaseDir = this.BaseDir;

			if(blnUpdate == true)
			{
				// The event file is written before the link is added, so a write failure leaves
				// the list unchanged.
				try
				{ oNew.UpdateEvent(oEvent); }
				catch(Exception e)
				{ throw new Exception("Error writing event.xml file <" + e.Message + ">"); }
			}
			if(blnSort == false)
				lstLinks.Add(oNew);
			else
			{
				// BinarySearch orders by DateCal through OccEventLink.CompareTo and assumes the
				// list is already in date order. Links loaded out of order, or appended with
				// blnSort false, break that assumption.
				int iPos = lstLinks.BinarySearch(oNew);
				// A non-negative result means a link with the same DateCal already exists; the new
				// link is inserted beside it.
				if(iPos < 0)
				{
					iPos = ~iPos;
				}
				lstLinks.Insert(iPos,oNew);
			}
			if(_DateStart == null || oEvent.DateCal < _DateStart)
				_DateStart = oEvent.DateCal;
			if(_DateEnd == null || oEvent.DateCal > _DateEnd)
				_DateEnd = oEvent.DateCal;
			if(blnUpdate == true)
			{
				try
				{ UpdateXML(); }
				catch(Exception e)
				{ throw new Exception("Error updating XML for the EventSet <" + e.Message + ">"); }
			}
		}

		/// <summary>
		/// Removes only the link. The event's XML file and its EventDir are left on disk. With
		/// blnUpdate false the change exists only in memory until UpdateXML runs.
		/// </summary>
		public void DeleteEvent(long EventID,bool blnUpdate)
		{
			if(lstLinks.Count == 0)
				throw new Exception("Error Event ID <" + EventID.ToString() + "> not found in EventSet.");
			int i;
			for(i=0;i<lstLinks.Count;i++)
			{
				if(lstLinks[i].EventID == EventID)
					break;
			}
			if(i >= lstLinks.Count)
				throw new Exception("Error Event ID <" + EventID.ToString() + "> not found in EventSet.");

			try
			{ lstLinks.RemoveAt(i); }
			catch(Exception e)
			{ throw new Exception("Error deleting event from EventLink list <" + e.Message + ">."); }

			if(blnUpdate == false)
				return;
			try
			{ UpdateXML(); }
			catch(Exception e)
			{ throw new Exception("Error updating XML for the EventSet <" + e.Message + ">"); }
		}
	}
}
