/*
 * Represents one occultation event (its date and hour, star, asteroid, optional added and edited
 * dates, and observer reports) and converts it to and from an xElement tree. The parsing
 * constructor checks that the element is an <Event> with children and calls Init so every field
 * and the report list start empty. It then walks the children by tag, splitting values with
 * StringUtil.ParsePSV and handing each <Observer> to OccObsReport. ToXMLe builds the reverse tree
 * and renumbers the reports as it goes. CopyFrom returns an event with its own report list, which
 * can be edited without touching this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstRepToXML
{
    // ==================================================================================
    // ----------------------------------------------------------------------------------
    // Holds a list of reports for a given event

    public class OccObsEvent
    {
        public DateTime dteEventDay;                    // UTC datetime of the start of the event day (at midnight)
        public double EventHr;                          // UTC hour of the event (eg 01:45 => 1.75)
        public string Star_Catalog;
        public string Star_Number;
        public string Ast_Number;
        public string Ast_Name;
        /// <summary>
        /// Reports are kept in the order read from &lt;Observations&gt;, and ToXMLe numbers them
        /// from 1 in this order.
        /// </summary>
        public List<OccObsReport> lstReports;

        /// <summary>
        /// Null means no date. ToXMLe writes &lt;Added&gt; or &lt;LastEdited&gt; only when a value
        /// is present.
        /// </summary>
        public DateTime? dteAdded;
        public DateTime? dteLastEdited;

        // ==============================================================
        // Constructor for empty
        public OccObsEvent()
        {
            Init();
        }

        // ==============================================================
        // Parses the info from an XML include for <Event>
        public OccObsEvent(xElement xIn)
        {
            // Sanity check
            if (xIn == null)
                throw new ArgumentException("null input for xElement");
            if (xIn.tag != "Event")
                throw new ArgumentException("XML object is not an Event.");
            if (xIn.child == null)
                throw new ArgumentException("XML object has no properties for Event [" + xIn.content + "].");
            if (xIn.child.Count == 0)
                throw new ArgumentException("XML object has no properties for Event [" + xIn.content + "].");

            // Init must run before the loop: it creates lstReports, which the <Observations> case
            // adds to, and it leaves the string fields empty when their elements are absent.
            // Without a <Date> element, dteEventDay and EventHr keep their default values.
            Init();

            OccObsReport oReport;

            int yr, mon, day;
            double hr;
            List<string> strs;

            // Tags are matched exactly, and any tag not listed is skipped. A repeated tag
            // overwrites earlier values, except <Observations>, whose reports accumulate.
            foreach (xElement xProp in xIn.child)
            {
                switch (xProp.tag)
                {
                case "Date":
                    strs = StringUtil.ParsePSV(xProp.content);
                    if (strs.Count < 4)
                        throw new ArgumentException("Not enough PSV fields in <Date> element of <Event>: [" + xProp.content + "]");

                    try
                    {
                        // Fields are year, month, day and decimal hour; 2021|03|14|1.75 gives 14
                        // March 2021 and EventHr 1.75. double.Parse follows the current culture's
                        // decimal separator. Non-numeric text or an impossible date such as month
                        // 13 throws, and the catch turns it into one ArgumentException quoting the
                        // content.
                        yr = int.Parse(strs[0]);
                        mon = int.Parse(strs[1]);
                        day = int.Parse(strs[2]);
                        hr = double.Parse(strs[3]);
                        dteEventDay = new DateTime(yr, mon, day);
                        EventHr = hr;
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("Error parsing <Date> fields of <Event>: [" + xProp.content + "]");
                    }

                    break;

                case "Added":
                    strs = StringUtil.ParsePSV(xProp.content);
                    if (strs.Count < 3)
                        throw new ArgumentException("Not enough PSV fields in <Added> element of <Event>: [" + xProp.content + "]");

                    try
                    {
                        yr = int.Parse(strs[0]);
                        mon = int.Parse(strs[1]);
                        day = int.Parse(strs[2]);

                        // A zero in any of year, month or day marks the date as unset, so 0|0|0
                        // gives null. Only the first three fields are read, so no time of day is
                        // kept.
                        if (yr == 0 || mon == 0 || day == 0)
                            dteAdded = null;
                        else
                            dteAdded = new DateTime(yr, mon, day);
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("Error parsing <Added> fields of <Event>: [" + xProp.content + "]");
                    }

                    break;

                case "LastEdited":
                    strs = StringUtil.ParsePSV(xProp.content);
                    if (strs.Count < 3)
                        throw new ArgumentException("Not enough PSV fields in <LastEdited> element of <Event>: [" + xProp.content + "]");

                    try
                    {
                        yr = int.Parse(strs[0]);
                        mon = int.Parse(strs[1]);
                        day = int.Parse(strs[2]);

                        if (yr == 0 || mon == 0 || day == 0)
                            dteLastEdited = null;
                        else
                            dteLastEdited = new DateTime(yr, mon, day);
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("Error parsing <LastEdited> fields of <Event>: [" + xProp.content + "]");
                    }

                    break;

                case "Details":

                    // A null child list and an empty one are both rejected, so <Details> must hold
                    // at least one element. Children other than Star and Asteroid are ignored.
                    if (xProp.child == null)
                        throw new ArgumentException("XML object has no elements under <Details>: [" + xProp.content + "]");

                    if (xProp.child.Count == 0)
                        throw new ArgumentException("XML object has no elements under <Details>: [" + xProp.content + "]");

                    foreach (xElement xEl in xProp.child)
                    {
                        switch (xEl.tag)
                        {
                        case "Star":
                            strs = StringUtil.ParsePSV(xEl.content);
                            if (strs.Count < 16)
                                throw new ArgumentException("Not enough PSV fields in <Star> element of <Event>: [" + xEl.content + "]");

                            // Only the first two of the sixteen required fields are stored; the
                            // rest are counted but not kept.
                            Star_Catalog = strs[0].Trim();
                            Star_Number = strs[1].Trim();

                            break;
                        case "Asteroid":
                            strs = StringUtil.ParsePSV(xEl.content);
                            if (strs.Count < 12)
                                throw new ArgumentException("Not enough PSV fields in <Asteroid> element of <Event>. <" + xEl.content + ">");
 
                            Ast_Number = strs[0].Trim();
                            Ast_Name = strs[1].Trim();

                            break;
                        }
                    }

                    break;

                case "Observations":

                    if (xProp.child == null)
                        throw new ArgumentException("XML object has no elements under <Observations>: [" + xProp.content + "]");

                    if (xProp.child.Count == 0)
                        throw new ArgumentException("XML object has no elements under <Observations>: [" + xProp.content + "]");

 
                    foreach (xElement xEl in xProp.child)
                    {
                        switch (xEl.tag)
                        {
                        case "Observer":
                            // Each <Observer> is parsed by OccObsReport's own constructor, and an
                            // exception from it ends the whole Event parse. Other tags under
                            // <Observations> are ignored.
                            oReport = new OccObsReport(xEl);
                            lstReports.Add(oReport);
                            break;
                        }
                    }

                    break;
                }
            }
        }
        // ==============================================================
        // Sets up empty data
        private void Init()
        {
            Star_Catalog = string.Empty;
            Star_Number = string.Empty;
            Ast_Number = string.Empty;
            Ast_Name = string.Empty;
            dteAdded = null;
            dteLastEdited = null;

            lstReports = new List<OccObsReport>();
        }
        // ==============================================================
        // Makes a deep copy of this object
        public OccObsEvent CopyFrom()
        {
            // Starts from the empty constructor and then overwrites every field. Strings and dates
            // can be assigned directly because they are immutable or value types, but the report
            // list is rebuilt.
            OccObsEvent oCopy = new OccObsEvent();

            oCopy.dteEventDay = dteEventDay;
            oCopy.EventHr = EventHr;
            oCopy.Star_Catalog = Star_Catalog;
            oCopy.Star_Number = Star_Number;
            oCopy.Ast_Number = Ast_Number;
            oCopy.Ast_Name = Ast_Name;
            oCopy.dteAdded = dteAdded;
            oCopy.dteLastEdited = dteLastEdited;
            oCopy.lstReports = new List<OccObsReport>();

            foreach (OccObsReport oRep in lstReports)
            {
                // Reports are added in the same order as the results of OccObsReport.CopyFrom, not
                // as this event's own report references.
                oCopy.lstReports.Add(oRep.CopyFrom());
            }

            return oCopy;
        }

        // ==============================================================
        // Creates an AstRepToObs compatible XML element for the Event
        public xElement ToXMLe()
        {
            // Make the base node
            xElement xev = new xElement();
            xev.tag = "Event";
            xElement xprop;

            // The date
            xprop = new xElement();
            xprop.tag = "Date";
            // Yields text such as 2021|03|14|1.8. The hour is written with one decimal, so an
            // EventHr of 1.75 is written as 1.8.
            xprop.content = string.Format("{0:yyyy}|{0:MM}|{0:dd}|{1:0.0}", this.dteEventDay, this.EventHr);
            xev.child.Add(xprop);

            // The date for Added
            if (this.dteAdded.HasValue)
            {
                xprop = new xElement();
                xprop.tag = "Added";
                // Produces text such as 2021|03|14|09:30 from the date's value, the pipe fields
                // the constructor reads back.
                xprop.content = string.Format("{0:yyyy}|{0:MM}|{0:dd}|{0:HH}:{0:mm}", this.dteAdded);
                xev.child.Add(xprop);
            }

            // The data for LastEdited
            if (this.dteLastEdited.HasValue)
            {
                xprop = new xElement();
                xprop.tag = "LastEdited";
                xprop.content = string.Format("{0:yyyy}|{0:MM}|{0:dd}|{0:HH}:{0:mm}", this.dteLastEdited);
                xev.child.Add(xprop);
            }


            // The details element and children
            xElement xel = new xElement();
            xel.tag = "Details";
            // xel is added to the tree before its children. Because the tree holds the reference,
            // the Star and Asteroid elements added below still appear under <Details>.
            xev.child.Add(xel);

            // Star PSV
            xprop = new xElement();
            xprop.tag = "Star";
            // Only catalog and number are filled. The trailing pipes pad the line to 16 fields,
            // the count the constructor requires of <Star>.
            xprop.content = string.Format("{0}|{1}||||||||||||||", this.Star_Catalog, this.Star_Number);
            xel.child.Add(xprop);

            // Asteroid PSV
            xprop = new xElement();
            xprop.tag = "Asteroid";
            // Number and name are followed by empty fields up to 12, the count the constructor
            // requires of <Asteroid>.
            xprop.content = string.Format("{0}|{1}||||||||||", this.Ast_Number, this.Ast_Name);
            xel.child.Add(xprop);

            // And the list of observations
            xElement xobs = new xElement();
            xobs.tag = "Observations";
            int iCount = 1;
            // SeqNum is overwritten on the report objects themselves, so calling ToXMLe changes
            // this event's reports. With three reports they become 1, 2 and 3; after removing the
            // first and exporting again, the remaining two become 1 and 2.
            foreach (OccObsReport oRep in this.lstReports)
            {
                // Generate observational sequence number
                oRep.SeqNum = iCount;

                // Create a sub tree from the observation
                xprop = oRep.ToXMLe();

                // Now add it to the list
                xobs.child.Add(xprop);

                // bump the number of observations
                iCount++;
            }
            // Now add observations
            xev.child.Add(xobs);


            // And return the whole tree
            return xev;
        }
    }
}
