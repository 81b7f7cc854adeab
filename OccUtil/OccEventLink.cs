/*
 * Ties an event ID and date to the event's XML file inside a parent set. It loads the event from
 * that file, writes the event back to it, and converts itself to and from an <EventLink> element.
 * Paths come from the parent set: DataDir for the event file and BaseDir for the event. A loaded
 * event's save callback points back to UpdateEvent, so edits return to the same file.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;

namespace OccUtil
{
	/// <summary>
	/// Summary description for OccEventLink.
	/// </summary>

	// OccEventLink - connect between the file path and the event set
	internal class OccEventLink : IComparable<OccEventLink>
	{
		public long EventID;
		public DateTime DateCal;
		/// <summary>
		/// File name relative to the parent's DataDir, for example "45.xml" for event 45.
		/// </summary>
		public string fpXML;
		public OccEventSet Parent;

		public OccEventLink(long in_EventID, string in_fpXML, DateTime in_DateCal, OccEventSet in_Parent)
		{
			this.Parent = in_Parent;
			this.EventID = in_EventID;
			this.fpXML = in_fpXML;
			this.DateCal = in_DateCal;
		}

		public OccEventLink(xElement xmlEventLink,OccEventSet in_Parent)
		{
			if(in_Parent == null)
				throw new ArgumentException("No Parent EventSet specified.");
			this.Parent = in_Parent;
			FromXMLe(xmlEventLink);
		}

		/// <summary>
		/// Orders links by DateCal only, so two links with the same time compare equal regardless
		/// of EventID.
		/// </summary>
		public int CompareTo(OccEventLink otherEvent)
		{
			return this.DateCal.CompareTo(otherEvent.DateCal);
		}

		public OccEvent GetEvent()
		{
			StreamReader objStreamReader;
			StringBuilder sbXMLFile;
			xElement xEventIn;
			OccEvent oEvent;
			string szTemp,szLine;

			if(this.fpXML.Trim() == "")
				throw new ArgumentException("EventLink element not initialized.");
			if(this.Parent == null)
				throw new Exception("No parent EventSet specified for this EventLink object.");

			szTemp = Parent.BaseDir;
			try
			{
				// The event file is read from the parent's DataDir joined with fpXML, with lines
				// trimmed and concatenated as in the set file.
				using(objStreamReader = new StreamReader(this.Parent.DataDir + this.fpXML))
				{
					sbXMLFile = new StringBuilder();
					try
					{
						while((szLine = objStreamReader.ReadLine()) != null)
						{ sbXMLFile.Append(szLine.Trim()); }
					}
					catch(Exception e)
					{ throw new IOException("Error reading Event XML file <" + this.fpXML + "> (" + e.Message + ")."); }
				}
			}
			catch(Exception e)
			{ throw new IOException("Error opening Event XML file <" + this.fpXML + "> (" + e.Message + ")."); }
			xEventIn = new xElement();
			try
			{ xEventIn.FromString(sbXMLFile.ToString(),0); }
			catch(Exception e)
			{ throw new Exception("Error parsing XML from Event XML file (" + e.Message + ")."); }
			if(xEventIn.tag != "Event")
			{ throw new Exception("Root element of event.xml file is not <Event>."); }
			// CONTAINS THE EVENT AS XML ELEMENT

			// decode the element into an Event object
			try
			{
				oEvent = new OccEvent();
				oEvent.FromXMLe(xEventIn,szTemp);
			}
			catch(Exception e)
			{ throw new Exception("Error parsing XML for event (" + e.Message + ")."); }

			// add members for updating the XML file
			oEvent.EventSaver = new OccEventSaverDelegate(this.UpdateEvent);
			oEvent.BaseDir = szTemp;

			return oEvent;
		}

		/// <summary>
		/// Rejects an event whose ID differs from the link's. It then writes the event file under
		/// DataDir, keeping a ".bak" copy, and also copies the file into the event's EventDir when
		/// that directory already exists.
		/// </summary>
		public void UpdateEvent(OccEvent oEvent)
		{
			if(this.EventID != oEvent.EventID)
				throw new Exception("EventLink.EventID does not match EventID in event object.");
			if(this.Parent == null)
				throw new Exception("No parent EventSet specified for this EventLink object.");
			StreamWriter objStreamWriter;
			string szTemp,fpXML;
			xElement xEventOut;

			// generate the string to write
			try
			{ xEventOut = oEvent.ToXMLe(this.Parent.BaseDir); }
			catch(Exception e)
			{ throw new Exception("Error generating XML object for event <" + e.Message + ">"); }

			try
			{ szTemp = xEventOut.ToString(""); }
			catch(Exception e)
			{ throw new Exception("Error generating string from XML object for event <" + e.Message + ">"); }
			// szTemp contains the XML data to be written to the file

			fpXML = Parent.DataDir + this.fpXML;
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
			{ throw new Exception("Error creating XML file [" + fpXML + "] for event <" + e.Message + ">"); }

			// copy the file to the event data directory
			if(oEvent.EventDir.Trim() != String.Empty)
			{
				if(Directory.Exists(oEvent.EventDir))
				{
					try
					{ File.Copy(fpXML,oEvent.EventDir + Path.GetFileName(fpXML),true); }
					catch(Exception e)
					{ throw new Exception("Error copying XML file [" + fpXML + "] to EventDir <" + e.Message + ">"); }
				}
			}
		}

		/// <summary>
		/// EventID, DateCal and fpXML must all be present. Unknown tags are ignored, and a repeated
		/// tag keeps its last value.
		/// </summary>
		public void FromXMLe(xElement xmlEventLink)
		{
			if(this.Parent == null)
				throw new Exception("Parent EventSet object not specified");
			if(xmlEventLink.tag != "EventLink")
				throw new ArgumentException("XML object is not an EventLink element.");
			if(xmlEventLink.child == null)
				throw new ArgumentException("EventLink element has no child elements.");
			if(xmlEventLink.child.Count == 0)
				throw new ArgumentException("EventLink element has no child elements.");
			bool blnFoundEventID,blnFoundDateCal,blnFoundXMLPtr;

			// decode the xmlEventLink and extract the data elements
			blnFoundDateCal = blnFoundEventID = blnFoundXMLPtr = false;
			foreach(xElement xTemp in xmlEventLink.child)
			{
				switch(xTemp.tag)
				{
					case "EventID":
						if(!(long.TryParse(xTemp.content,out this.EventID)))
							throw new ArgumentException("Invalid value for EventID <" + xTemp.content + ">");
						blnFoundEventID = true;
						break;
					case "fpXML":
						this.fpXML = xTemp.content;
						blnFoundXMLPtr = true;
						break;
					case "DateCal":
						// Read with the invariant culture, month first, as ToXMLe writes it.
						if(!(DateTime.TryParse(xTemp.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out this.DateCal)))
							throw new ArgumentException("Invalid value for DateCal xml content.<" + xTemp.content + ">");
						blnFoundDateCal = true;
						break;
				}
			}

			if(blnFoundDateCal == false)
				throw new ArgumentException("No DateCal element found.");
			if(blnFoundXMLPtr == false)
				throw new ArgumentException("No fpXML element found.");
			if(blnFoundEventID == false)
				throw new ArgumentException("No EventID element found.");
		}

		public xElement ToXMLe()
		{
			xElement eTemp;
			xElement eEvent = new xElement();
			eEvent.tag = "EventLink";

			eTemp = new xElement();
			eTemp.tag = "EventID";
			eTemp.content = this.EventID.ToString();
			eEvent.child.Add(eTemp);

			eTemp = new xElement();
			eTemp.tag = "DateCal";
			// Fractional seconds are dropped, so a reloaded DateCal can be slightly earlier than
			// the one written.
			eTemp.content = this.DateCal.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
			eEvent.child.Add(eTemp);

			eTemp = new xElement();
			eTemp.tag = "fpXML";
			eTemp.content = this.fpXML;
			eEvent.child.Add(eTemp);

			return eEvent;
		}
	}

}
