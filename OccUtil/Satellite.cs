/*
 * Holds the extra orbit and ephemeris values of a satellite occultation, together with the
 * OccEvent that carries its path, and saves or loads them as an xElement tree. Each property
 * setter marks the object changed only when the value really differs. A true flag rises to the
 * parent event, and clearing the flag passes down to the satellite event. CopyFrom deep-copies the
 * satellite event, ToXMLe writes its path only when it has path data, and FromXMLe reads that path
 * back through SetPropPath. ToXMLe drops a trailing backslash from the base directory and FromXMLe
 * adds one, so either form may be passed in.
 */
using System;
using System.Linq;

namespace OccUtil
{
    // This class is stored as property data within an OccEvent object
    // used to represent a satellite occultation.  The path data are stored
    // in EventSat.  The remainder is used to store extra orbit/ephem data.
    //

    public class Satellite
    {
        /// <summary>
        /// Init writes this field directly, which skips propagation; every other change goes
        /// through blnModified.
        /// </summary>
        private bool _blnModified;

        public bool blnModified
        {
            get { return _blnModified; }
            set
            {
                // Because of this early return, a parent is told only on a false-to-true change,
                // and an object that is already marked does not mark its parent again.
                if (_blnModified == value) return;
                _blnModified = value;
                // Each direction reaches only one neighbour: true goes up to EventParent, and
                // false goes down to EventSat. Clearing never touches the parent, and marking
                // never touches the satellite event.
                if (value)
                {
                    if (_EventParent != null)
                    {
                        _EventParent.blnModified = true;
                    }
                }
                if (!value)
                {
                    if (_EventSat != null)
                    {
                        _EventSat.blnModified = false;
                    }
                }
            }
        }

        private OccEvent _EventSat;
        public OccEvent EventSat
        {
            get { return _EventSat; }
            set
            {
                // ReferenceEquals compares identity, so assigning an equal but separate OccEvent
                // still counts as a change.
                if (!ReferenceEquals(_EventSat, value)) blnModified = true;
                _EventSat = value;
                // The back link is set even when the same object is reassigned, and CopyFrom sets
                // the same link on its copy, so every EventSat this object holds points back to
                // it.
                _EventSat.oParent = this;
            }
        }

        // the satellite event will reference the parent event, but not the
        // other way around, so we have to set the parent link for the sat here
        private OccEvent _EventParent;
        public OccEvent EventParent
        {
            get { return _EventParent; }
            set
            {
                // Only the reference is stored; no link is set on the parent event, and CopyFrom
                // and Init both leave this field as it is.
                if (!ReferenceEquals(_EventParent, value)) blnModified = true;
                _EventParent = value;
            }
        }


        private long _EventID;
        public long EventID
        {
            get { return _EventID; }
            set
            {
                // Every setter below follows the same pattern: compare, mark changed on a
                // difference, then store.
                if (_EventID != value) blnModified = true;
                _EventID = value;
            }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value) blnModified = true;
                _Name = value;
            }
        }

        private double? _DiamKM;
        public double? DiamKM { 
            get { return _DiamKM;}
            set
            {
                // The lifted != on double? treats null and null as equal and treats null and any
                // number as different, so setting 2.5 over null marks the object changed.
                if (_DiamKM != value) blnModified = true;
                _DiamKM = value;
            }
        }

        private double? _MassRatio;
        public double? MassRatio { 
            get { return _MassRatio;}
            set
            {
                if (_MassRatio != value) blnModified = true;
                _MassRatio = value;
            }
        }

        private double? _EphemSigma;
        public double? EphemSigma
        {
            get { return _EphemSigma; }
            set
            {
                if (_EphemSigma != value) blnModified = true;
                _EphemSigma = value;
            }
        }

        private double? _EphemStartMJD;
        public double? EphemStartMJD
        {
            get { return _EphemStartMJD; }
            set
            {
                if (_EphemStartMJD != value) blnModified = true;
                _EphemStartMJD = value;
            }
        }

        private double? _EphemStep;
        public double? EphemStep
        {
            get { return _EphemStep; }
            set
            {
                if (_EphemStep != value) blnModified = true;
                _EphemStep = value;
            }
        }

        private double? _dx1;
        public double? dx1
        {
            get { return _dx1;}
            set
            {
                if (_dx1 != value) blnModified = true;
                _dx1 = value;
            }
        }

        private double? _dy1;
        public double? dy1
        {
            get { return _dy1;}
            set
            {
                if (_dy1 != value) blnModified = true;
                _dy1 = value;
            }
        }

        private double? _dx2;
        public double? dx2
        {
            get { return _dx2;}
            set
            {
                if (_dx2 != value) blnModified = true;
                _dx2 = value;
            }
        }

        private double? _dy2;
        public double? dy2
        {
            get { return _dy2;}
            set
            {
                if (_dy2 != value) blnModified = true;
                _dy2 = value;
            }
        }

        private double? _dx3;
        public double? dx3
        {
            get { return _dx3;}
            set
            {
                if (_dx3 != value) blnModified = true;
                _dx3 = value;
            }
        }

        private double? _dy3;
        public double? dy3
        {
            get { return _dy3;}
            set
            {
                if (_dy3 != value) blnModified = true;
                _dy3 = value;
            }
        }

        /// <summary>
        /// _EventParent is cleared here rather than in Init, so a later Init call keeps the link to
        /// the parent event.
        /// </summary>
        public Satellite()
        {
            _EventParent = null;
            Init();
        }

        /// <summary>
        /// Resets every value without marking anything changed, because the fields are written
        /// directly; EventID starts at -1.
        /// </summary>
        public void Init()
        {
            _EventSat = null;
            _EventID = -1;
            _Name = string.Empty;
            _DiamKM = null;
            _MassRatio = null ;
            _EphemSigma = null;
            _EphemStartMJD = null;
            _EphemStep = null;
            _dx1 = null;
            _dy1 = null;
            _dx2 = null;
            _dy2 = null;
            _dx3 = null;
            _dy3 = null;
            _blnModified = false;
        }

        public void CopyFrom(Satellite oeFrom)
        {
            if (oeFrom == null)
            {
                ArgumentException oex = new ArgumentException("Satellite.CopyFrom called on null object.");
                throw oex;
            }

            // Fields are copied directly, bypassing the setters. The single blnModified = true at
            // the end marks the whole copy as one change and informs the parent event if this
            // object was not already marked. EventParent is not copied, so this object stays
            // attached to its own parent.
            _EventID = oeFrom.EventID;
            _Name = oeFrom.Name;
            _DiamKM = oeFrom.DiamKM;
            _MassRatio = oeFrom.MassRatio;
            _EphemSigma = oeFrom.EphemSigma;
            _EphemStartMJD = oeFrom.EphemStartMJD;
            _EphemStep = oeFrom.EphemStep;
            _dx1 = oeFrom.dx1;
            _dy1 = oeFrom.dy1;
            _dx2 = oeFrom.dx2;
            _dy2 = oeFrom.dy2;
            _dx3 = oeFrom.dx3;
            _dy3 = oeFrom.dy3;
            if (oeFrom.EventSat == null)
            {
                _EventSat = null;
            }
            else
            {
                // A fresh OccEvent receives the source's data, so the two Satellites never share a
                // satellite event; the copy is then linked back to this object.
                _EventSat = new OccEvent();
                _EventSat.CopyFrom(oeFrom.EventSat);
                _EventSat.oParent = this;
            }

            blnModified = true;
        }

        // method to convert (this) event to an xml element tree
        // 
        // strBaseDir - base directory path for xml file location "..\path\"
        //      point output file to this directory
        //      point infile  for this event relative to this directory

        public xElement ToXMLe(string strBaseDir)
        {
            xElement xmlOccEvent = new xElement();
            xElement xel;
            xmlOccEvent.tag = "Satellite";

            // Example: "..\path\" becomes "..\path" after Trim and the backslash removal, and a
            // blank string becomes empty and stays so.
            strBaseDir = strBaseDir.Trim();
            if (strBaseDir.Length > 0)
            {
                if (strBaseDir.EndsWith("\\"))
                {
                    strBaseDir = strBaseDir.Substring(0, (strBaseDir.Length - 1));
                }
            }


            // EventID and Name are always written, even at their Init values of -1 and empty. The
            // other values appear only when not null, so a null value survives the round trip as a
            // missing element.
            xel = new xElement(); xel.tag = "EventID"; xel.content = EventID.ToString(); xmlOccEvent.child.Add(xel);
            xel = new xElement(); xel.tag = "Name"; xel.content = Name; xmlOccEvent.child.Add(xel);
            // Fixed formats round the stored text: a DiamKM of 12.37 is written as 12.4, MassRatio
            // and the two ephemeris times keep four decimals, and EphemSigma and the offsets keep
            // three.
            if (DiamKM!=null) { xel = new xElement(); xel.tag = "DiamKM"; xel.content = ((double)DiamKM).ToString("0.0"); xmlOccEvent.child.Add(xel); }
            if (MassRatio!=null) { xel = new xElement(); xel.tag = "MassRatio"; xel.content = ((double)MassRatio).ToString("0.0000"); xmlOccEvent.child.Add(xel); }
            if (EphemSigma != null) { xel = new xElement(); xel.tag = "EphemSigma"; xel.content = ((double)EphemSigma).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            if (EphemStartMJD!=null) { xel = new xElement(); xel.tag = "EphemStartMJD"; xel.content = ((double)EphemStartMJD).ToString("0.0000"); xmlOccEvent.child.Add(xel); }
            if (EphemStep!=null) { xel = new xElement(); xel.tag = "EphemStep"; xel.content = ((double)EphemStep).ToString("0.0000"); xmlOccEvent.child.Add(xel); }
            if (dx1 != null) { xel = new xElement(); xel.tag = "dx1"; xel.content = ((double)dx1).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            if (dy1 != null) { xel = new xElement(); xel.tag = "dy1"; xel.content = ((double)dy1).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            if (dx2 != null) { xel = new xElement(); xel.tag = "dx2"; xel.content = ((double)dx2).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            if (dy2 != null) { xel = new xElement(); xel.tag = "dy2"; xel.content = ((double)dy2).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            if (dx3 != null) { xel = new xElement(); xel.tag = "dx3"; xel.content = ((double)dx3).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            if (dy3 != null) { xel = new xElement(); xel.tag = "dy3"; xel.content = ((double)dy3).ToString("0.000"); xmlOccEvent.child.Add(xel); }
            
            // Path data are added as the last child only when there is a satellite event and it
            // reports them. A failure in PathToXML is rethrown with its message wrapped, and the
            // original exception type is lost.
            if (EventSat != null && EventSat.blnPath) {
                try
                {
                    xel = EventSat.PathToXML(strBaseDir);
                }
                 catch (Exception oex) {
                     throw new Exception("Error creating XML for satellite path data <" + oex.Message + ">");
                 }
                xmlOccEvent.child.Add(xel);
            }

            return xmlOccEvent;
        }

        public void FromXMLe(xElement xmlSat, string strBaseDir)
        {
            long lngTemp;
            double dblTemp;

            if (xmlSat.tag != "Satellite")
            {
                ArgumentException oex = new ArgumentException("XML object is not a Satellite.");
                throw oex;
            }

            // Adds the trailing backslash that ToXMLe strips, so "..\path" becomes "..\path\"; an
            // empty base directory stays empty.
            if (strBaseDir.Length > 0)
            {
                if (!strBaseDir.EndsWith("\\")) { strBaseDir = strBaseDir + "\\"; }
            }

            // A null child list and an empty one are both rejected before EventSat is touched, so
            // such an element leaves this object unchanged.
            if (xmlSat.child == null) { throw new ArgumentException("XML object has no properties for Satellite."); }
            if (xmlSat.child.Count == 0) { throw new ArgumentException("XML object has no properties for Satellite."); }

            // Creating the event through the property marks this object changed and sets the
            // event's back link. BaseDir is set even when no Path element follows.
            if (EventSat == null) { EventSat = new OccEvent(); }
            EventSat.BaseDir = strBaseDir;
            

            // Children may come in any order, and each value goes through its property setter, so
            // only a differing value marks the object changed. Values absent from the XML keep
            // whatever this object held before, because nothing is reset first.
            foreach (xElement xel in xmlSat.child)
            {
                // Tags not listed below are skipped without error.
                switch (xel.tag)
                {
                    case "EventID":
                        // A parse failure throws at once and leaves in place the values already
                        // applied from earlier children.
                        if (!long.TryParse(xel.content, out lngTemp)) { throw new ArgumentException("Invalid value for EventID xml content."); }
                        this.EventID = lngTemp;
                        break;
                    case "Name":
                        this.Name = xel.content;
                        break;
                    case "DiamKM":
                        if (!double.TryParse(xel.content, out dblTemp)) { throw new ArgumentException("Invalid value for DiamKM xml content."); }
                        this.DiamKM = dblTemp;
                        break;
                    case "MassRatio":
                        if (!double.TryParse(xel.content, out dblTemp)) { throw new ArgumentException("Invalid value for MassRatio xml content."); }
                        this.MassRatio = dblTemp;
                        break;
                    case "EphemSigma":
                        if (!double.TryParse(xel.content, out dblTemp)) { throw new ArgumentException("Invalid value for EphemSigma xml content."); }
                        this.EphemSigma = dblTemp;
                        break;
                    case "EphemStartMJD":
                        if (!double.TryParse(xel.content, out dblTemp)) { throw new ArgumentException("Invalid value for EphemStartMJD xml content."); }
                        this.EphemStartMJD = dblTemp;
                        break;
                    case "EphemStep":
                        if (!double.TryParse(xel.content, out dblTemp)) { throw new ArgumentException("Invalid value for EphemStep xml content."); }
                        this.EphemStep = dblTemp;
                        break;
                    case "dx1":
                        if (!double.TryParse(xel.content, out dblTemp)) { ArgumentException oex = new ArgumentException("Invalid value for dx1 xml content."); throw oex; }
                        this.dx1 = dblTemp;
                        break;
                    case "dy1":
                        if (!double.TryParse(xel.content, out dblTemp)) { ArgumentException oex = new ArgumentException("Invalid value for dy1 xml content."); throw oex; }
                        this.dy1 = dblTemp;
                        break;
                    case "dx2":
                        if (!double.TryParse(xel.content, out dblTemp)) { ArgumentException oex = new ArgumentException("Invalid value for dx2 xml content."); throw oex; }
                        this.dx2 = dblTemp;
                        break;
                    case "dy2":
                        if (!double.TryParse(xel.content, out dblTemp)) { ArgumentException oex = new ArgumentException("Invalid value for dy2 xml content."); throw oex; }
                        this.dy2 = dblTemp;
                        break;
                    case "dx3":
                        if (!double.TryParse(xel.content, out dblTemp)) { ArgumentException oex = new ArgumentException("Invalid value for dx3 xml content."); throw oex; }
                        this.dx3 = dblTemp;
                        break;
                    case "dy3":
                        if (!double.TryParse(xel.content, out dblTemp)) { ArgumentException oex = new ArgumentException("Invalid value for dy3 xml content."); throw oex; }
                        this.dy3 = dblTemp;
                        break;

                    // blnPath is set only after SetPropPath succeeds, so a failed path load throws
                    // without flagging the event as having a path.
                    case "Path":
                        try
                        {
                            EventSat.SetPropPath(xel, strBaseDir);
                        }
                        catch (Exception oex) {
                            throw new Exception("Error setting path properties for Satellite event from XML <"+oex.Message+">");
                        }
                        EventSat.blnPath = true;
                        break;
                }
            }
        }

    }
}
