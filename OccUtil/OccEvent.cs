/*
 * Holds one predicted asteroid occultation of a star: the asteroid, an optional Keplerian orbit
 * and satellites, the star's positions, and the path and uncertainty figures. Every property
 * setter raises blnModified when the value really changes. A raised flag climbs to the owning
 * event list and parent, while clearing it pushes the clear down to the owned orbit, star
 * positions, path maps and satellites. ToXMLe and PathToXML write the record as an xElement tree
 * with file paths made relative to a base directory, and FromXMLe rebuilds it through the SetProp
 * helpers, prefixing that directory again and clearing the flag at the end. GenerateSummary writes
 * an 80-column text report built around the occelmnt file, GenerateHTML writes a one-event web
 * page, and SaveChanges passes the event to a supplied saver delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Text;

namespace OccUtil
{
	/// <summary>
	/// This class provides the container definition to store the
	/// key information on an asteroid occultation event.
	/// </summary>
    public class OccEvent : IComparable<OccEvent>
    {
        #region Public Fields

        /// <summary>
        /// The blnModified setter marks this list as modified whenever the event becomes modified.
        /// The constructor sets it to null, and neither Init nor CopyFrom touches it, so a copied
        /// event keeps whatever list link it already had.
        /// </summary>
        public OccEventList EventList = null;		// event list class that owns this event
		/// <summary>
		/// Only an OccEvent or a Satellite stored here is notified by the blnModified setter. An
		/// object of any other type is kept but never told about changes.
		/// </summary>
		public object		oParent = null;			// owning object for this event (OccEvent or Satellite).
		/// <summary>
		/// SaveChanges calls this with the event itself. Init resets it to null, and FromXMLe calls
		/// Init, so a saver assigned before loading from XML is dropped and must be assigned again
		/// afterwards.
		/// </summary>
		public OccEventSaverDelegate EventSaver=null;// delegate to event saver function (when present).

        /// <summary>
        /// Backing field for blnModified. Only Init writes it directly, which clears it without
        /// notifying the list or parent and without touching owned objects. Every other write goes
        /// through the property.
        /// </summary>
        private bool _blnModified;            // set true whenever event is updated.

		/// <summary>
		/// Init empties it, and FromXMLe stores the base directory it was given after making sure
		/// it ends with a separator. CopyFrom copies it. The XML writers do not read this field;
		/// they take their own base argument.
		/// </summary>
		public string BaseDir = "";			// Current Base Dir directory used for all file paths (ended with backslash).
        /// <summary>
        /// Raised by the DateCal setter on any real change, including changes made while loading
        /// XML. Nothing in this class clears it, and Init and CopyFrom leave it as it was.
        /// </summary>
        public bool blnDateChanged;         // if true, indicates a changed in the event date was made (for recal purposes)
		/// <summary>
		/// Saved as "1" or "0" under the blnWebPublish tag. FromXMLe throws on any other text.
		/// </summary>
		private bool _blnWebPublish;			// if true, indicates that asteroid event should publish to web server	
		
		#endregion

		#region private data areas

        /// <summary>
        /// Init sets -1 as the unset marker, and RootFileName throws while it is negative.
        /// </summary>
        private long _EventID;                  // unique numeric id for event
        /// <summary>
        /// Written to XML only when it is not an empty string.
        /// </summary>
        private string _Priority;               // used to flag asteroid for special attention
		/// <summary>
		/// Init sets a placeholder in the year 1900 as the unset value. It is saved as MM/dd/yyyy
		/// HH:mm:ss text and read back with DateTime.TryParse, both in the invariant culture.
		/// </summary>
		private DateTime _DateCal;				// (UT) calendar date (and time only when known)
		/// <summary>
		/// Init sets -1. It is saved rounded to 8 decimals, and CompareTo rounds the same way, so
		/// sorting gives the same order before and after a save and reload.
		/// </summary>
		private double _DateMJD;				// (UT) Modified JD, day+day fraction.
		/// <summary>
		/// Init sets it to the DateCal placeholder. ToXMLe writes it only when its year is after
		/// 2000, so the placeholder itself is never saved.
		/// </summary>
		public DateTime DateAdded;		    // (UT) Date computations were made for event.
		/// <summary>
		/// Held as a full path. ToXMLe requires it to begin with the base directory and saves only
		/// the part after it.
		/// </summary>
		private string _EventDir;				// directory where all event specific files stored
        /// <summary>
        /// Null means unknown. ToXMLe then omits the element, GenerateSummary reports it as a
        /// problem and prints n/a, and GenerateHTML prints "- ".
        /// </summary>
        private double? _DeltaMag;		        // (mag) the mag drop during the event
        /// <summary>
        /// Null means unknown and leaves the duration out of the summary's magnitude-drop sentence.
        /// The value is saved rounded to one decimal.
        /// </summary>
        private double? _MaxDuration;		    // (seconds) the maximum duration at star center
        /// <summary>
        /// Saved with the "0" format, so fractions of a degree do not survive a save: 12.6 is
        /// written as 13.
        /// </summary>
        private double? _MoonDist;				// (degrees) sep of asteroid from moon at closest time 
        /// <summary>
        /// Saved as a whole number like MoonDist. The summary prints "?" when it is null.
        /// </summary>
        private double? _MoonIllum;			    // (percent illuminated) of moon during event
        /// <summary>
        /// Saved as a whole number. The summary prints "?" when it is null.
        /// </summary>
        private double? _SunDist;				// (degrees) sep of asteroid from sun at closest time 
        /// <summary>
        /// Always written to XML, even when empty.
        /// </summary>
        private string _Source;				// (optional) where did we hear about this occultation
		private string _Comments;				// (optional) anything interesting
		/// <summary>
		/// Always written to XML, as are the three State fields below.
		/// </summary>
		private string _Status;				// text status: Predicted/Recorded/Analyzed/Posted/Invalid
		private string _StateStar;				// text status: state of star position refinement
		private string _StateOrbit;				// text status: state of orbit refinement
		private string _StatePath;				// text status: state of path refinement
		/// <summary>
		/// Saved only when it is not blank after trimming.
		/// </summary>
		private string _Lists;					// define all lists for event separated by ";"

		// asteroid data
		private long _AstNum;					// numeric id (0 for unnumbered asteroid)
        /// <summary>
        /// Init does not assign it. SetPropAsteroid throws when it is null or empty after loading.
        /// For unnumbered asteroids, RootFileName uses it with spaces removed.
        /// </summary>
        private string _AstName;				// name (or number) of asteroid
		private string _AstClass;				// text description of the asteroid class
		/// <summary>
		/// When true, the summary prints an extra "multiple bodies" line for the asteroid.
		/// </summary>
		private bool _AstMultiple;				// true if this asteroid designation represents multiple bodies
        /// <summary>
        /// When set, the summary writes the magnitude-drop paragraph. When null, that paragraph is
        /// left out and the value is reported as a problem.
        /// </summary>
        private double? _AstMag;				// (mag) the asteroid magnitude
        private double? _AstDiamKM;				// (km) asteroid diameter
        /// <summary>
        /// The summary prints it multiplied by 0.001, as arcseconds: 85 mas prints as 0.085.
        /// </summary>
        private double? _AstDiamMas;			// (mas) angular size
        /// <summary>
        /// The summary prints "0" when it is null. XML keeps two decimals and omits the element
        /// when it is null.
        /// </summary>
        private double? _AstOffsetRA;			// (mas) asteroid's offset eastward along star's plane
		private double? _AstOffsetDE;			// (mas) asteroid's offset northward along star's plane
		/// <summary>
		/// Assigning through the AstOrbit property also points the orbit's oEvent back at this
		/// event.
		/// </summary>
		private OrbitKepler _AstOrbit;			// optional - asteroid orbital parameters (asteroid data above is redundant)
        /// <summary>
        /// Null when the event has no Satellites element. An empty Satellites element in XML gives
        /// an empty list instead, and ToXMLe writes that back as an empty element.
        /// </summary>
        private List<Satellite> _Satellites;	// optional - satellites of the asteroid

		// star data
		private string _StarName;				// name of star (HIP number if available)
		/// <summary>
		/// Printed in the summary and saved to XML only when it is not blank.
		/// </summary>
		private string _StarAltName;			// name of star
		/// <summary>
		/// A blank constellation is reported as a problem by GenerateSummary and leaves the "in the
		/// constellation" phrase out of the sentence.
		/// </summary>
		private string _StarConst;				// constellation where star is located (Usually taken from Guide Star name first)
		/// <summary>
		/// Not nullable, so it is always written to XML, rounded to two decimals with midpoints
		/// going to the even digit.
		/// </summary>
		private double _StarVMag;				// (mag) star's V magnitude
        private double? _StarBMag;				// (mag) star's B magnitude
        /// <summary>
        /// Saved with one decimal. The summary prints it with two decimals, or n/a when it is null.
        /// </summary>
        private double? _StarDiamMas;			// (mas) star diameter in arc-seconds
        /// <summary>
        /// Saved with 10 decimals. GenerateSummary casts it to double when IndexStarPos is below
        /// zero, so it must be set before that branch runs.
        /// </summary>
        private double? _RA;					// (deg) Astrometric RA of star at star's list epoch (adjusted for some catalogs)
        private double? _DE;					// (deg) Astrometric Dec of star at star's list epoch (adjusted for some catalogs)
        /// <summary>
        /// Saved rounded to one decimal. Together with eDE it fills the summary's standard-error
        /// line, where a null value prints as an empty field.
        /// </summary>
        private double? _eRA;					// (mas) estimated error in RA*sin(Dec) or RA*cos(Dec)
        private double? _eDE;					// (mas) estimated error in Dec
		/// <summary>
		/// Stored in XML as "1" or "0". Any other text makes SetPropStar throw.
		/// </summary>
		private bool _blnMultiple;				// true if star is a known tight double
        /// <summary>
        /// When blnClose is also true, this companion magnitude joins the asteroid's as the light
        /// left during the event in the summary's magnitude drop.
        /// </summary>
        private double? _CompVMag;				// (mag) the companion star magnitude
		/// <summary>
		/// Only has an effect in GenerateSummary, and only together with a non-null CompVMag.
		/// </summary>
		private bool _blnClose;					// true if companion star has been detected close to target star from high resolution imaging
		/// <summary>
		/// This and the chart paths below are saved relative to the base directory. GenerateHTML
		/// links each one by file name only, and only when it is not blank.
		/// </summary>
		private string _fpChartW;				// (optional) full-path of large scale field chart (wide FOV)
		private string _fpChart15;				// (optional) full-path of large scale field chart (15 deg FOV)
		private string _fpChart5;				// (optional) full-path of large scale field chart (5 deg FOV)
		private string _fpChart2;				// (optional) full-path of large scale field chart (2 deg FOV)
		private string _fpChart30m;				// (optional) full-path of large scale field chart (30min FOV)
		/// <summary>
		/// Saved relative to the base directory like the charts, but GenerateHTML does not link it.
		/// </summary>
		private string _fpCatalogInfo;			// (optional) full-path of catalog extract for this star
		/// <summary>
		/// Saved with the MM/dd/yyyy HH:mm:ss pattern, and only when it is not null.
		/// </summary>
		private DateTime? _StarPosDate;			// date star position was last updated/set
		/// <summary>
		/// GenerateSummary adds a data acknowledgement block when this text contains "Gaia". The
		/// test is case-sensitive.
		/// </summary>
		private string _StarSource;				// where the star's position was obtained (Catalog name, Guide, etc.)
		private string _StarComments;			// special information regarding the star.
		/// <summary>
		/// Init sets -1, which means the RA and DE fields are the star position. A value of 0 or
		/// more indexes lstStarPositions.lstPositions. ToXMLe saves every entry up to this index,
		/// so the index still points at the same entry after a reload.
		/// </summary>
		private int _IndexStarPos;				// select which star position dataset to use.
		/// <summary>
		/// Init always creates an empty list, so SetPropStar can append to it and ToXMLe can walk
		/// it without checking for null.
		/// </summary>
		private StarPositionList _lstStarPositions;		// star position data.

		// path data
		private bool _blnPath;					// true if a computed digitial path file exists for this event
		private DateTime _PathDate;				// Time digital path file was created (i.e. date of path computation)
		/// <summary>
		/// Required on load by SetPropPath and by both GenerateSummary and GenerateHTML. The
		/// summary reads the first event of this file and also copies the whole file into the
		/// report.
		/// </summary>
		private string _fpOccFile;              // File path to occelmnts file used to generate path
        /// <summary>
        /// Required on load. PathToXML throws when it does not begin with the base directory, which
        /// includes the case where it is empty and the base is not.
        /// </summary>
        private string _PathDir;				// directory where intermediate files for the path data are saved
		private string _Updater;				// name of person who generated this path
		/// <summary>
		/// A blank value is reported as a problem by GenerateSummary, and the text is inserted
		/// verbatim into both the summary and the HTML row.
		/// </summary>
		private string _Visibility;				// text name(s) of land mass(es) where asteroid is seen to occult star (best guess)
		/// <summary>
		/// GenerateHTML prints it as whole degrees, or "- " when it is null. It is saved with one
		/// decimal inside Path.
		/// </summary>
		private double? _MaxStarAlt;			// (degrees) the maximum altitude of the star during the event's observable path above chosen limiting horizon.
		private double _dRA;					// sky delta in R.A. for predicted path across Earth.  (asteroid RA - star RA)
		private double _dDE;					// sky delta in Dec. for predicted path across Earth.  (asteroid Dec - star Dec)
		/// <summary>
		/// Both outputs show Math.Floor(ORank*100): a rank of 0.8765 prints as 87. It is saved with
		/// four decimals.
		/// </summary>
		private double _ORank;					// (% * 0.01) observing rank: (visibility * dDE^2); max @ 90 deg.
		/// <summary>
		/// The summary prints it rounded to whole kilometres. It is saved with one decimal.
		/// </summary>
		private double _PathWidthKM;			// (km) approximate widths of observable path across Earth.
		private double _PathSigWidth;			// (path width intervals) approximate 1-sigma uncertainty in the path width.
		/// <summary>
		/// This mas value and the other mas fields below are multiplied by 0.001 in the summary, so
		/// they print as arcseconds.
		/// </summary>
		private double _PathSigMajor;			// (mas) Semi-major axis for 1-sigma path/lightcurve uncertainty ellipse
		private double _PathSigMinor;			// (mas) Semi-minor axis for 1-sigma path uncertainty ellipse
		private double _PathSigPA;				// (deg) Position angle of the major axis of the 1-sigma path uncertainty
		private double _PathSigTime;			// (s) approximate 1-sigma uncertainty in final time of event.
		private double _PathSigRA;				// (mas) approximate 1-sigma uncertainty in RA
		private double _PathSigDE;				// (mas) approximate 1-sigma uncertainty in Dec
        /// <summary>
        /// The three ellipse values from Miriade are optional. Each is saved with four decimals
        /// only when it is not null.
        /// </summary>
        private double? _PathMiriadeErrMajor;   // (mas) error ellipse, major axis, from Miriade.
        private double? _PathMiriadeErrMinor;   // (mas) error ellipse, minor axis, from Miriade.
        private double? _PathMiriadeErrPA;      // error ellipse, PA, from Miriade.
		/// <summary>
		/// The four Auto values are always written inside Path, rounded to four decimals (one for
		/// the position angle).
		/// </summary>
		private double _AutoPathSigWidth;		// (path width intervals) the calculated uncertainty in the path width.
		private double _AutoPathSigMajor;		// (mas) the calculated axis for path/lightcurve uncertainty ellipse
		private double _AutoPathSigMinor;		// (mas) the calculated axis for path uncertainty ellipse
		private double _AutoPathSigPA;			// (deg) the calculated PA of the path uncertainty
		/// <summary>
		/// Its lines are copied into the summary only when the path start and end times are both
		/// known.
		/// </summary>
		private string _fpLatLong;				// File path to Lat/Long coordinates for path
		/// <summary>
		/// When either this or PathEndTime is null, the summary says the path center does not land
		/// on Earth instead of giving a time range.
		/// </summary>
		private DateTime? _PathStartTime;		// If PathExists, UT Time Geocentric ephemeris event center crosses Earth
		private DateTime? _PathEndTime;			// If PathExists, UT Time Geocentric ephemeris event center leaves Earth
		/// <summary>
		/// GenerateHTML throws when this is blank, because the page shows this image.
		/// </summary>
		private string _fpMapSmall;				// small path map - always has a path
		private string _fpMapLarge;				// large path map - always has a path
		/// <summary>
		/// Null until a Map element is loaded or a list is assigned. SetPropMap creates the list
		/// when the first map arrives.
		/// </summary>
		private PathMapList _PathMaps;			// Maps containing path (from path json file)
		/// <summary>
		/// Saved inside the Path element, so it is stored only while blnPath is true.
		/// </summary>
		private string _fpEventHTML;			// Contains HTML code for the event; represents primary web page
		/// <summary>
		/// GenerateHTML requires it and links to it by file name. It is saved inside Path like
		/// fpEventHTML.
		/// </summary>
		private string _fpEventDetails;			// Conatins HTML code for the Event Details file generated for event
		private string _PathComments;			// special comments about the expected path.
		#endregion

		#region public properties

		/// <summary>
		/// Event is only considered modified if its day is modified.  This is because Modified is only used as an indication
		/// that this event should be updated in an archive list.
		/// </summary>
		public bool blnModified 
		{
			// Reads the backing field only. The setter below decides which way a change travels.
			get { return _blnModified; }
			set 
			{
				// Returning early on an unchanged value stops repeated notifications. It also ends
				// the walk up a chain of parents once a parent is already marked.
				if(_blnModified == value)
					return;

				_blnModified = value;
				// A true value travels upward only: the owning list and the parent are marked so
				// whatever holds this event knows it must be saved.
				if(value)
				{
					// if modified, automatically notify containing lists and parents
					if(this.EventList != null)
						this.EventList.blnModified = true;
					
					if(this.oParent != null)
					{
						// Each parent type is cast and set separately, because only OccEvent and
						// Satellite are known to carry the flag.
						if(this.oParent is OccEvent)
						{
							OccEvent oe = (OccEvent)this.oParent;
							oe.blnModified = true;
						}
						else if(this.oParent is Satellite)
						{
							Satellite sat = (Satellite)this.oParent;
							sat.blnModified = true;
						}
					}
				}
				else
				{
					// Clear modified flags for all owned objects - reset/discard method
					if(_AstOrbit != null)
						_AstOrbit.blnModified = value;
					
					// Clearing travels downward instead. Path maps are cleared only while blnPath
					// is true, so maps held by an event without a path keep whatever flag they
					// had.
					if(blnPath && _PathMaps != null)
						_PathMaps.blnModified = value;
					
					if(_lstStarPositions != null)
						_lstStarPositions.blnModified = value;
					
					if(_Satellites != null)
					{
						// The satellite list itself has no flag, so each satellite is cleared one
						// by one.
						foreach(Satellite sat in _Satellites)
							sat.blnModified = value;
					}
				}
			}
		}

		/// <summary>
		/// True if this event is to published to the web server
		/// </summary>
		public bool blnWebPublish 
		{
			get { return _blnWebPublish; }
			set 
			{ 
				// As in every setter that follows, the change test runs before the assignment.
				// blnModified is raised only when the stored value actually differs, so assigning
				// the same value leaves the event and its owners untouched.
				if(_blnWebPublish != value) 
					blnModified = true; 
				_blnWebPublish = value; 
			}
		}

 		/// <summary>
		/// Unique numeric id for event
		/// </summary>
		public long EventID 
		{
			get { return _EventID; }
			set 
			{ 
				// RootFileName puts this id at the end of the file name, and -1 is the unset
				// marker.
				if(_EventID != value) 
					blnModified = true; 
				_EventID = value; 
			}
		}

		/// <summary>
		/// Optional text code for setting priority.
		/// </summary>
		public string Priority 
		{
			get { return _Priority; }
			set 
			{ 
				// String != is an ordinal, case-sensitive comparison, and null differs from an
				// empty string. A change of case, or from null to "", therefore marks the event
				// modified.
				if(_Priority != value) 
					blnModified = true; 
				_Priority = value; 
			}
		}

		/// <summary>
		/// (UT) calemdar date (and time only when known)
		/// Whenever changed, notes that a date change was made
		/// </summary>
		public DateTime DateCal 
		{
			get { return _DateCal; }
			set 
			{ 
				// Both flags are raised before the new date is stored. Setting the same date again
				// raises neither flag.
				if(_DateCal != value)
				{
					blnModified = true; 
					blnDateChanged = true;
				}
				_DateCal = value;
			}
		}

		/// <summary>
		/// (UT) Modified JD: day + day fracion.
		/// </summary>
		public double DateMJD
		{
			get{ return _DateMJD; }
			set
			{
				// Plain double comparison. NaN never equals itself, so assigning NaN marks the
				// event modified every time.
				if(_DateMJD != value)
					blnModified = true;
				_DateMJD = value;
			}			
		}

		/// <summary>
		/// (mag) the change in magnitude of the target star when the asteroid completely covers the star assuming a point source model
		/// </summary>
        public double? DeltaMag
		{
			get { return _DeltaMag; }
			set
			{
                // The nullable comparison is lifted. Null against a number counts as a change,
                // null against null does not, and two numbers are compared by value.
                if(_DeltaMag != value) blnModified = true;
				_DeltaMag = value;
			}
		}

		/// <summary>
		/// (seconds) the maximum duration at star center assuming a point source model
		/// </summary>
        public double? MaxDuration
		{
			get { return _MaxDuration; }
			set
			{
                if(_MaxDuration != value) blnModified = true;
				_MaxDuration = value;
			}
		}

		/// <summary>
		/// (degrees) sep of asteroid from moon at closest time
		/// </summary>
        public double? MoonDist
		{
			get { return _MoonDist; }
			set
			{
                if(_MoonDist != value) blnModified = true;
				_MoonDist = value;
			}
		}
		
		/// <summary>
		/// (percent illuminated) of moon during event
		/// </summary>
        public double? MoonIllum
		{
			get { return _MoonIllum; }
			set
			{
                if(_MoonIllum != value) blnModified = true;
				_MoonIllum = value;
			}
		}

		/// <summary>
		/// (degrees) sep of asteroid from sun at closest time 
		/// </summary>
        public double? SunDist
		{
			get { return _SunDist; }
			set
			{
                if(_SunDist != value) blnModified = true;
				_SunDist = value;
			}
		}
		
		/// <summary>
		/// text description of the source to tell us about the event
		/// </summary>
		public string Source 
		{
			get { return _Source; }
			set 
			{ 
				if(_Source != value) 
					blnModified = true; 
				_Source = value; 
			}
		}

		/// <summary>
		/// Additional notes on the event.
		/// </summary>
		public string Comments 
		{
			get { return _Comments; }
			set 
			{ 
				if(_Comments != value) 
					blnModified = true; 
				_Comments = value; 
			}
		}

		/// <summary>
		/// Geometry status for the event.
		/// </summary>
		public string Status 
		{
			get { return _Status; }
			set 
			{ 
				if(_Status != value) 
					blnModified = true; 
				_Status = value; 
			}
		}

		/// <summary>
		/// Status regarding the state of refinement of the target star's position.
		/// </summary>
		public string StateStar 
		{
			get { return _StateStar; }
			set 
			{ 
				if(_StateStar != value) 
					blnModified = true; 
				_StateStar = value; 
			}
		}

		/// <summary>
		/// Status regarding the state of refinement of the asteroid's orbit.
		/// </summary>
		public string StateOrbit
		{
			get { return _StateOrbit; }
			set 
			{ 
				if(_StateOrbit != value) 
					blnModified = true; 
				_StateOrbit = value; 
			}
		}


		/// <summary>
		/// Status regarding the state of refinement of the path.
		/// </summary>
		public string StatePath 
		{
			get { return _StatePath; }
			set 
			{ 
				if(_StatePath != value) 
					blnModified = true; 
				_StatePath = value; 
			}
		}


		/// <summary>
		/// optional - list ids used for this event, separated by ";"
		/// </summary>
		public string Lists 
		{
			get { return _Lists; }
			set 
			{ 
				if(_Lists != value) 
				{
					blnModified = true; 
				}
				_Lists = value; 
			}
		}
		
		/// <summary>
		/// Directory where all event specific support files are stored
		/// </summary>
		public string EventDir 
		{
			get { return _EventDir; }
			set 
			{ 
				if(_EventDir != value) 
					blnModified = true; 
				_EventDir = value; 
			}
		}

		/// <summary>
		/// numeric id (0 for unnumbered asteroid)
		/// </summary>
		public long AstNum 
		{
			get { return _AstNum; }
			set 
			{ 
				if(_AstNum != value) 
					blnModified = true; 
				_AstNum = value; 
			}
		}

		/// <summary>
		/// name (or number) of asteroid
		/// </summary>
		public string AstName 
		{
			get { return _AstName; }
			set 
			{ 
				if(_AstName != value) 
					blnModified = true; 
				_AstName = value; 
			}
		}
		
		/// <summary>
		/// text description of the asteroid class
		/// </summary>
		public string AstClass 
		{
			get { return _AstClass; }
			set 
			{ 
				if(_AstClass != value) 
					blnModified = true; 
				_AstClass = value; 
			}
		}

		/// <summary>
		/// true if this asteroid designation represents multiple bodies
		/// </summary>
		public bool AstMultiple 
		{
			get { return _AstMultiple; }
			set
			{ 
				if(_AstMultiple != value) 
					blnModified = true; 
				_AstMultiple = value; 
			}
		}

		/// <summary>
		/// the asteroid magnitude (null when not known)
		/// </summary>
        public double? AstMag 
		{
			get { return _AstMag; }
			set 
			{
                if(_AstMag != value) blnModified = true;
				_AstMag = value; 
			}
		}
		
		/// <summary>
		/// Asteroid diameter in km
		/// </summary>
        public double? AstDiamKM 
		{
			get { return _AstDiamKM; }
			set 
			{
                if(_AstDiamKM != value) blnModified = true;
				_AstDiamKM = value; 
			}
		}
		
		/// <summary>
		/// Asteroid diameter in milli-arc seconds
		/// </summary>
        public double? AstDiamMas 
		{
			get { return _AstDiamMas; }
			set 
			{ 
                if(_AstDiamMas != value) blnModified = true;
				_AstDiamMas = value; 
			}
		}

		/// <summary>
		/// (mas) asteroid's offset eastward along star's plane
		/// </summary>
        public double? AstOffsetRA 
		{
			get { return _AstOffsetRA; }
			set 
			{ 
                // The XOR catches a change between null and a value, and the second test compares
                // two present values. Together they give the same result as a plain nullable
                // inequality.
                if ((_AstOffsetRA == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _AstOffsetRA != value)
                    blnModified = true;
                _AstOffsetRA = value; 
			}
		}
		
		/// <summary>
		/// (mas) asteroid's offset northward along star's plane
		/// </summary>
        public double? AstOffsetDE 
		{
			get { return _AstOffsetDE; }
			set 
			{ 
                if ((_AstOffsetDE == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _AstOffsetDE != value)
                    blnModified = true;
                _AstOffsetDE = value; 
			}
		}
		
		/// <summary>
		/// Asteroid orbit made with Keplerian elements
		/// </summary>
		public OrbitKepler AstOrbit 
		{
			get { return _AstOrbit; }
			set 
			{
				// Reference comparison only. Assigning the same orbit object again is not a
				// change, even if its contents were edited in place.
				if(_AstOrbit != value) 
					blnModified = true; 
				_AstOrbit = value; 
				// The back-reference is set only for a non-null orbit. Assigning null drops the
				// orbit without touching the old orbit's link to this event.
				if(value != null)
					_AstOrbit.oEvent = this;
			}
		}

        // NOTE: satellite ephemeris

		/// <summary>
		/// List of satellites
		/// </summary>
		public List<Satellite> Satellites
		{
			get{ return _Satellites;}
			set
			{
				// Reference comparison only. The satellites' EventParent is not set here, so
				// callers must set it, as CopyFrom and SetPropSatellites do.
				if(_Satellites != value)
					blnModified = true;
				_Satellites = value;
			}
		}

		/// <summary>
		/// (deg) Astrometric RA of star at star's list epoch (adjusted for some catalogs).
		/// </summary>
        public double? RA 
		{
			get { return _RA; }
			set 
			{
                // Same null-aware test as AstOffsetRA. This field is read as the star position
                // whenever IndexStarPos is below zero.
                if ((_RA == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _RA!= value)
                    blnModified = true;
                _RA = value; 
			}
		}
		
		/// <summary>
		/// (deg) Astrometric dec of star at star's list epoch (adjusted for some catalogs).
		/// </summary>
        public double? DE 
		{
			get { return _DE; }
			set 
			{ 
                if ((_DE == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _DE!= value)
                    blnModified = true;
                _DE = value; 
			}
		}
		
		/// <summary>
		/// (mas) estimated error in RA*sin(Dec) or RA*cos(Dec)
		/// </summary>
        public double? eRA 
		{
			get { return _eRA; }
			set 
			{ 
                if ((_eRA == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _eRA!= value)
                    blnModified = true;
                _eRA = value; 
			}
		}
		
		/// <summary>
		/// (mas) estimated error in Dec
		/// </summary>
        public double? eDE 
		{
			get { return _eDE; }
			set 
			{ 
                if ((_eDE == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _eDE!= value)
                    blnModified = true;
                _eDE = value; 
			}
		}

		/// <summary>
		/// star's name (may be Hipp number or star common name)
		/// </summary>
		public string StarName 
		{
			get { return _StarName; }
			set 
			{ 
				// StarName is required on load and by both output generators, which call Trim on
				// it.
				if(_StarName!= value) 
					blnModified = true; 
				_StarName = value; 
			}
		}

		/// <summary>
		/// Alternate name for star
		/// </summary>
		public string StarAltName 
		{
			get { return _StarAltName; }
			set 
			{ 
				if(_StarAltName != value) 
					blnModified = true; 
				_StarAltName = value; 
			}
		}

		/// <summary>
		/// Constellation where star is located (Usually taken from Guide Star name first)
		/// </summary>
        public string StarConst
		{
            get { return _StarConst; }
			set 
			{ 
                if(_StarConst != value) 
					blnModified = true; 
                _StarConst = value; 
			}
		}
		
		/// <summary>
		/// (mag) star's V magnitude
		/// </summary>
		public double StarVMag 
		{
			get { return _StarVMag; }
			set 
			{
				// Every saved copy of this value is rounded to two decimals, so a value with more
				// decimals reads back slightly different.
				if(_StarVMag != value) 
					blnModified = true; 
				_StarVMag = value; 
			}
		}

		/// <summary>
		/// (mag) star's B magnitude (null when not known)
		/// </summary>
        public double? StarBMag
		{
			get { return _StarBMag; }
			set 
			{
                if ((_StarBMag == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _StarBMag != value)
                    blnModified = true;
				_StarBMag = value; 
			}
		}
		
		/// <summary>
		/// (mas) star diameter in milli-arc seconds (null when not known)
		/// </summary>
        public double? StarDiamMas
		{
			get { return _StarDiamMas; }
			set 
			{ 
                if ((_StarDiamMas == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _StarDiamMas != value)
                    blnModified = true;
                _StarDiamMas = value; }
		}
		
		/// <summary>
		/// true if star is a known tight double.
		/// </summary>
		public bool blnMultiple 
		{
			get { return _blnMultiple; }
			set 
			{ 
				if(_blnMultiple != value) 
					blnModified = true; 
				_blnMultiple = value;
            }
		}
		/// <summary>
		/// (mag) the companion star magnitude
		/// </summary>
        public double? CompVMag
		{
            get { return _CompVMag; }
			set
			{
				if (_CompVMag != value)
					blnModified = true;
				_CompVMag = value;
			}
		}
		/// <summary>
		/// true if companion star has been detected close to target star from high resolution imaging
		/// </summary>
		public bool blnClose 
		{
			get { return _blnClose; }
			set 
			{ 
				if(_blnClose != value) 
					blnModified = true; 
				_blnClose = value; 
			}
		}
		
		/// <summary>
		/// text field that notes the observational reference - ie from USNO-A2,...
		/// </summary>
		public string StarSource 
		{
			get { return _StarSource; }
			set 
			{ 
				if(_StarSource != value) 
					blnModified = true; 
				_StarSource = value; 
			}
		}

		/// <summary>
		/// Date the star position was last updated.
		/// </summary>
        public DateTime? StarPosDate 
		{
			get { return _StarPosDate; }
			set 
			{
                if ((_StarPosDate == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _StarPosDate != value)
                    blnModified = true; 
				_StarPosDate = value; 
			}
		}
		
		/// <summary>
		/// optional full-path of large scale field chart (wide FOV)
		/// </summary>
		public string fpChartW 
		{
			get { return _fpChartW; }
			set 
			{ 
				if(_fpChartW != value) 
					blnModified = true; 
				_fpChartW = value; 
			}
		}
		
		/// <summary>
		/// optional full-path of large scale field chart (15 deg FOV)
		/// </summary>
		public string fpChart15 
		{
			get { return _fpChart15; }
			set 
			{ 
				if(_fpChart15 != value) 
					blnModified = true; 
				_fpChart15 = value; 
			}
		}
		
		/// <summary>
		/// optional full-path of large scale field chart (5 deg FOV)
		/// </summary>
		public string fpChart5
		{
			get { return _fpChart5; }
			set 
			{ 
				if(_fpChart5 != value) 
					blnModified = true; 
				_fpChart5 = value; 
			}
		}

		/// <summary>
		/// optional full-path of field chart (2 deg FOV)
		/// </summary>
		public string fpChart2 
		{
			get { return _fpChart2; }
			set 
			{ 
				if(_fpChart2 != value) 
					blnModified = true; 
				_fpChart2 = value; 
			}
		}

		/// <summary>
		/// optional full-path of field chart (30 min FOV)
		/// </summary>
		public string fpChart30m 
		{
			get { return _fpChart30m; }
			set 
			{ 
				if(_fpChart30m != value) 
					blnModified = true; 
				_fpChart30m = value; 
			}
		}

		/// <summary>
		/// optional full-path of star catalog info
		/// </summary>
		public string fpCatalogInfo 
		{
			get { return _fpCatalogInfo; }
			set 
			{ 
				if(_fpCatalogInfo != value) 
					blnModified = true; 
				_fpCatalogInfo = value; 
			}
		}

		/// <summary>
		/// special information regarding the star.
		/// </summary>
		public string StarComments 
		{
			get { return _StarComments; }
			set 
			{ 
				if(_StarComments != value) 
					blnModified = true; 
				_StarComments = value; 
			}
		}

		/// <summary>
		/// Select which star position Bcrs or Gcrs to use (-1 = use original, >0 = use from StarPositions list)
		/// </summary>
		public int IndexStarPos 
		{
			get { return _IndexStarPos; }
			set 
			{ 
				// The index is not checked against the list size here. GenerateSummary indexes
				// lstPositions with it directly.
				if(_IndexStarPos != value) 
					blnModified = true; 
				_IndexStarPos = value; 
			}
		}

		/// <summary>
		/// List of star positions available for this event
		/// </summary>
		public StarPositionList lstStarPositions 
		{
			get { return _lstStarPositions; }
			set 
			{
				// Reference comparison. After a new list is stored, its oEvent points at this
				// event.
				if(_lstStarPositions != value)
					blnModified = true; 
				_lstStarPositions = value; 
				if(value != null)
				{
					_lstStarPositions.oEvent = this;
				}
			}
		}

		/// <summary>
		/// True if a computed digitial path file exists for this event
		/// </summary>
		public bool blnPath 
		{
			get { return _blnPath; }
			set 
			{ 
				// Turning this off does not clear any path fields. It stops ToXMLe from writing
				// the Path element and leaves path maps out of the clearing done by blnModified.
				if(_blnPath != value) 
					blnModified = true; 
				_blnPath = value; 
			}
		}
		
		/// <summary>
		/// Time digital path file was created (i.e. date of path computation)
		/// </summary>
		public DateTime PathDate 
		{
			get { return _PathDate; }
			set 
			{ 
				if(_PathDate != value) 
					blnModified = true; 
				_PathDate = value; 
			}
		}

		/// <summary>
		/// File path to original OccElmnt file
		/// </summary>
		public string fpOccFile 
		{
			get { return _fpOccFile; }
			set 
			{ 
				if(_fpOccFile != value) 
					blnModified = true; 
				_fpOccFile = value; 
			}
		}
		/// <summary>
		/// directory where intermediate files for the path data are saved
		/// </summary>
		public string PathDir 
		{
			get { return _PathDir; }
			set 
			{ 
				if(_PathDir != value) 
					blnModified = true; 
				_PathDir = value; 
			}
		}
		
		/// <summary>
		/// name of person (Operator) who generated this path
		/// </summary>
		public string Updater 
		{
			get { return _Updater; }
			set 
			{ 
				if(_Updater != value) 
					blnModified = true; 
				_Updater = value; 
			}
		}

		/// <summary>
		/// Text name(s) of land mass(es) where asteroid is seen to occult star (best guess)
		/// </summary>
		public string Visibility
		{
			get { return _Visibility; }
			set 
			{ 
				if(_Visibility != value) 
					blnModified = true; 
				_Visibility = value; 
			}
		}

		/// <summary>
		/// (min angle of star above land/25 mile horizon on star's first most unfavorable land mask) the maximum star alt above chosen limiting horizon
		/// </summary>
        public double? MaxStarAlt
		{
			get { return _MaxStarAlt; }
			set 
			{ 
                // Nullable comparison: a change between null and a number counts.
                if(_MaxStarAlt != value) blnModified = true;
				_MaxStarAlt = value; 
			}
		}

		/// <summary>
		/// Sky delta in R.A. for predicted path across Earth.  (asteroid RA - star RA)
		/// </summary>
		public double dRA 
		{
			get { return _dRA; }
			set 
			{ 
				if(_dRA != value) 
					blnModified = true; 
				_dRA = value; 
			}
		}

		/// <summary>
		/// Sky delta in Declination for predicted path across Earth.  (asteroid Dec - star Dec)
		/// </summary>
		public double dDE 
		{
			get { return _dDE; }
			set 
			{ 
				if(_dDE != value) 
					blnModified = true; 
				_dDE= value; 
			}
		}

		/// <summary>
		/// (% * 0.01) observing rank: (visibility * dDE^2); max @ 90 deg.
		/// </summary>
		public double ORank 
		{
			get { return _ORank; }
			set 
			{ 
				// Rank is kept as a fraction. The outputs scale it by 100 and floor it.
				if(_ORank != value) 
					blnModified = true; 
				_ORank = value; 
			}
		}

		/// <summary>
		/// (km) Approximate widths of observable path across Earth.
		/// </summary>
		public double PathWidthKM 
		{
			get { return _PathWidthKM; }
			set 
			{ 
				if(_PathWidthKM != value) 
					blnModified = true; 
				_PathWidthKM = value; 
			}
		}

		/// <summary>
		/// (path width intervals) approximate 1-sigma uncertainty in the path width.
		/// </summary>
		public double PathSigWidth 
		{
			get { return _PathSigWidth; }
			set 
			{ 
				if(_PathSigWidth != value) 
					blnModified = true; 
				_PathSigWidth = value; 
			}
		}

		/// <summary>
		/// (mas) Semi-major axis for 1-sigma path/lightcurve uncertainty ellipse
		/// </summary>
		public double PathSigMajor 
		{
			get { return _PathSigMajor; }
			set 
			{ 
				if(_PathSigMajor != value) 
					blnModified = true; 
				_PathSigMajor = value; 
			}
		}

		/// <summary>
		/// (mas) Semi-minor axis for 1-sigma path uncertainty ellipse
		/// </summary>
		public double PathSigMinor 
		{
			get { return _PathSigMinor; }
			set 
			{ 
				if(_PathSigMinor != value) 
					blnModified = true; 
				_PathSigMinor = value; 
			}
		}

		/// <summary>
		/// (deg) Position angle of the major axis of the 1-sigma path uncertainty
		/// </summary>
		public double PathSigPA 
		{
			get { return _PathSigPA; }
			set 
			{ 
				if(_PathSigPA != value) 
					blnModified = true; 
				_PathSigPA = value; 
			}
		}

		/// <summary>
		/// (s) Approximate 1-sigma uncertainty in final time of event.
		/// </summary>
		public double PathSigTime 
		{
			get { return _PathSigTime; }
			set 
			{ 
				if(_PathSigTime != value) 
					blnModified = true; 
				_PathSigTime = value; 
			}
		}

		/// <summary>
		/// (mas) Approximate 1-sigma uncertainty in RA at fundamental plane
		/// </summary>
		public double PathSigRA 
		{
			get { return _PathSigRA; }
			set 
			{ 
				if(_PathSigRA != value) 
					blnModified = true; 
				_PathSigRA = value; 
			}
		}

		/// <summary>
		/// (mas) Approximate 1-sigma uncertainty in Dec at fundamental plane
		/// </summary>
		public double PathSigDE 
		{
			get { return _PathSigDE; }
			set 
			{ 
				if(_PathSigDE != value) 
					blnModified = true; 
				_PathSigDE = value; 
			}
		}

		/// <summary>
		/// Error ellipse - major axis value from Miriade file.
		/// </summary>
        public double? PathMiriadeErrMajor
		{
			get { return _PathMiriadeErrMajor; }
            set
            {
                if (_PathMiriadeErrMajor != value) blnModified = true;
				_PathMiriadeErrMajor = value; 
			}
		}
		
		/// <summary>
		/// Error ellipse - minor axis value from Miriade file.
		/// </summary>
        public double? PathMiriadeErrMinor
		{
			get { return _PathMiriadeErrMinor; }
            set
            {
                if (_PathMiriadeErrMinor != value) blnModified = true;
				_PathMiriadeErrMinor = value; 
			}
		}
		
		/// <summary>
		/// Error ellipse - PA value from Miriade file.
		/// </summary>
        public double? PathMiriadeErrPA
		{
			get { return _PathMiriadeErrPA; }
            set
            {
                if (_PathMiriadeErrPA != value) blnModified = true;
				_PathMiriadeErrPA = value; 
			}
		}

		/// <summary>
		/// (path width intervals) the auto calculated uncertainty in the path width.
		/// </summary>
		public double AutoPathSigWidth
		{
			get{return _AutoPathSigWidth;}
			set
			{
				if(_AutoPathSigWidth != value)
					blnModified = true;
				_AutoPathSigWidth = value;
			}
		}

		/// <summary>
		/// (mas) the calculated axis for path/lightcurve uncertainty ellipse
		/// </summary>
		public double AutoPathSigMajor 
		{
			get { return _AutoPathSigMajor; }
			set 
			{ 
				if(_AutoPathSigMajor != value) 
					blnModified = true; 
				_AutoPathSigMajor = value; 
			}
		}

		/// <summary>
		/// (mas) the calculated axis for path uncertainty ellipse
		/// </summary>
		public double AutoPathSigMinor 
		{
			get { return _AutoPathSigMinor; }
			set 
			{ 
				if(_AutoPathSigMinor != value) 
					blnModified = true; 
				_AutoPathSigMinor = value; 
			}
		}

		/// <summary>
		/// (deg) the calculated PA of the path uncertainty
		/// </summary>
		public double AutoPathSigPA 
		{
			get { return _AutoPathSigPA; }
			set 
			{ 
				if(_AutoPathSigPA != value) 
					blnModified = true; 
				_AutoPathSigPA = value; 
			}
		}

		/// <summary>
		/// File path to Lat/Long coordinates for path
		/// </summary>
		public string fpLatLong 
		{
			get { return _fpLatLong; }
			set 
			{ 
				if(_fpLatLong != value) 
					blnModified = true; 
				_fpLatLong = value; 
			}
		}

		/// <summary>
		/// If blnPath, UT Time Geocentric ephemeris event center crosses Earth
		/// </summary>
        public DateTime? PathStartTime
		{
			get { return _PathStartTime; }
			set 
			{
                if ((_PathStartTime == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _PathStartTime != value)
                    blnModified = true; 
				_PathStartTime = value; 
			}
		}

		/// <summary>
		/// If blnPath, UT Time Geocentric ephemeris event center leaves Earth at star's geocentric position
		/// </summary>
        public DateTime? PathEndTime
		{
			get { return _PathEndTime; }
			set 
			{
                if ((_PathEndTime == null) ^ (value == null))
                    blnModified = true;
                else if (value != null && _PathEndTime != value)
                    blnModified = true; 
				_PathEndTime = value; 
			}
		}
		
		/// <summary>
		/// Small path map - always has a path
		/// </summary>
		public string fpMapSmall 
		{
			get { return _fpMapSmall; }
			set 
			{ 
				if(_fpMapSmall != value) 
					blnModified = true; 
				_fpMapSmall = value; 
			}
		}
		
		/// <summary>
		/// Large path map - always has a path
		/// </summary>
		public string fpMapLarge 
		{
			get { return _fpMapLarge; }
			set 
			{ 
				if(_fpMapLarge != value) 
					blnModified = true; 
				_fpMapLarge = value; 
			}
		}
		
		/// <summary>
		/// PathMaps: array of Maps containing path (from path json file)
		/// </summary>
		public PathMapList PathMaps
		{
			get{ return _PathMaps;}
			set
			{ 
				// Reference comparison. A new list gets its oEvent pointed at this event, and a
				// null list is simply stored.
				if(_PathMaps != value)
					blnModified = true; 
				_PathMaps = value; 
				if(value != null)
				{
					_PathMaps.oEvent = this;
				}
			}
		}

		/// <summary>
		/// optional - path to HTML event page used in original prediction file
		/// </summary>
		public string fpEventHTML 
		{
			get { return _fpEventHTML; }
			set 
			{ 
				if(_fpEventHTML != value) 
					blnModified = true; 
				_fpEventHTML = value; 
			}
		}

		/// <summary>
		/// optional - path to HTML details file.
		/// </summary>
		public string fpEventDetails 
		{
			get { return _fpEventDetails; }
			set 
			{ 
				if(_fpEventDetails != value) 
					blnModified = true; 
				_fpEventDetails = value; 
			}
		}

		/// <summary>
		/// special comments about the expected path.
		/// </summary>
		public string PathComments 
		{
			get { return _PathComments; }
			set 
			{ 
				if(_PathComments != value) 
					blnModified = true; 
				_PathComments = value; 
			}
		}

#endregion
        #region constructors

        public OccEvent()
        {
            // Ownership links start empty. Init then sets every other field to its unset value.
            EventList = null;
            oParent = null;
            // Init also writes _blnModified directly, so a new event starts unmodified and
            // notifies nobody.
            Init();
        }
	
		#endregion
        #region public methods

        public int CompareTo(OccEvent otherEvent)
        {
            // Both dates are rounded to 8 decimals of a day, about 0.86 ms, the same precision
            // ToXMLe writes. Events closer than that compare equal, and order survives a save and
            // reload. A null otherEvent throws.
            return Math.Round(DateMJD, 8).CompareTo(Math.Round(otherEvent.DateMJD, 8));
        }

        /// <summary>
		/// Method to initialize OccEvent
		/// </summary>
        public void Init()
        {
            // Resets the event to its unset state, but leaves EventList, oParent and
            // blnDateChanged alone. It writes backing fields directly so nothing is propagated,
            // and it drops the saver delegate.
            EventSaver = null;
            BaseDir = "";

            _EventID = -1;
			// Placeholder date rather than a real event date. ToXMLe's year test keeps this
			// placeholder out of the saved DateAdded.
			_DateCal = new DateTime(1900,1,1);
			// -1 marks an unset MJD. CompareTo would sort such an event before any real date.
			_DateMJD = -1;
			DateAdded = _DateCal;
			_EventDir = "";

			// asteroid data
			_AstMag    = null;
			_AstDiamKM = null;
			_AstDiamMas= null;

			_DeltaMag		= null;
			_MaxDuration	= null;
			_MoonDist	    = null;
			_MoonIllum	    = null;
			_SunDist	    = null;
			_MaxStarAlt		= null;

			// strings
			_Priority		= "";
			_Source		    = "";
			_Comments		= "";
			_Status		    = "";
			_StateStar	    = "";
			_StateOrbit	    = "";
			_StatePath	    = "";
			_Lists		    = "";

			// event
			_EventDir		= "";
			// -1 is the unset marker. SetPropAsteroid throws if it is still negative after an
			// Asteroid element is read, and RootFileName throws as well.
			_AstNum			= -1;			// numeric id (0 for unnumbered asteroid)
			_AstClass		= "";
			_AstMultiple	= false;
			_AstOrbit		= null;
			_AstOffsetRA	= null;
			_AstOffsetDE	= null;

			// satellites
			_Satellites     = null;

			// star data
			_RA					= null;
			_DE					= null;
			_eRA				= null;
			_eDE				= null;
			_StarAltName		= "";
			_StarConst			= "";
			_StarBMag			= null;
			_StarDiamMas		= null;
			_blnMultiple		= false;
			_blnClose			= false;
			_CompVMag			= null;
			_fpChartW			= "";
			_fpChart15			= "";
			_fpChart5			= "";
			_fpChart2			= "";
			_fpChart30m			= "";
			_fpCatalogInfo		= "";
			_StarPosDate		= null;
			_StarSource			= "";
			_StarComments		= "";
			// -1 selects the event's own RA and DE in GenerateSummary and makes ToXMLe save only
			// custom star positions.
			_IndexStarPos		= -1;
			// A fresh list object is created rather than clearing the old one, so a list shared
			// earlier is not altered. Its back-reference is set at once.
			_lstStarPositions	= new StarPositionList();
			_lstStarPositions.oEvent = this;

			// path data
			_blnPath			= false;
			_PathDir			= "";
			_Updater			= "";
			_Visibility			= "";
			_ORank				= 0;
			_fpOccFile			= "";
			_fpLatLong			= "";
			_PathStartTime		= null;
			_PathEndTime		= null;
			_fpMapSmall			= "";
			_fpMapLarge			= "";
			_PathMaps           = null;
			_PathComments		= "";

			// event 
			_blnWebPublish		= false;
			_fpEventHTML		= "";
			_fpEventDetails		= "";

			// internal status
			_PathMiriadeErrMajor= null;
			_PathMiriadeErrMinor= null;
			_PathMiriadeErrPA   = null;
			// Written directly so that resetting does not clear flags on owned objects or touch
			// the owners.
			_blnModified		= false;
		}

		/// <summary>
		/// Method to return root file name for OccEvent
		/// </summary>
		/// <returns>string root filename for event</returns>
		public string RootFileName()
		{
			// Both ids must be set, since a negative value is the unset marker left by Init.
			if(EventID < 0)
				throw new ArgumentException("No Event ID set.");

			if(AstNum < 0 )
				throw new ArgumentException("No Asteroid ID set.");

			// Starts with the two-digit month and day and an underscore. For month 3, day 7,
			// AstNum 123 and EventID 45 the result is 0307_123_45.
			StringBuilder strbFile = new StringBuilder(string.Format("{0,2:MM}{0,2:dd}_",DateCal));
			// Zero selects the name branch with spaces removed. An asteroid named "2001 AB" in the
			// same example gives 0307_2001AB_45.
			if(AstNum > 0)
				strbFile.Append(AstNum.ToString() + "_");
			else
			{
				// unnumbered asteroids use their name
				strbFile.Append(AstName.Replace(" ",null) + "_");
			}
			strbFile.Append(EventID.ToString());
			
			return strbFile.ToString();
		}

		/// <summary>
		/// Copy all data from OccEvent oeFrom.  ALso copies all data in owned items (AstOrbit, StarPositions, PathMaps)
		/// </summary>
		/// <param name="oeFrom">OccEvent data to copy</param>
		public void CopyFrom(OccEvent oeFrom)
		{
			// Data is copied into backing fields so that no setter fires per field. A single
			// blnModified = true at the end propagates once to this event's list and parent.
			if( oeFrom == null )
			{
				ArgumentException ex;
				ex = new ArgumentException("OccEvent.CopyFrom called on null object.");
				throw(ex);
			}

			// EventList, oParent, EventSaver and blnDateChanged are not copied, so the copy keeps
			// its own ownership, parent and saver.
			this.BaseDir = oeFrom.BaseDir;
			this._EventID = oeFrom._EventID;
			this._EventDir = oeFrom._EventDir;
			this._Priority = oeFrom._Priority;
			this._DateCal = oeFrom._DateCal;
			this._DateMJD = oeFrom._DateMJD;
			this.DateAdded = oeFrom.DateAdded;
			this._DeltaMag = oeFrom._DeltaMag;
			this._MaxDuration = oeFrom._MaxDuration;
			this._MoonDist = oeFrom._MoonDist;
			this._MoonIllum = oeFrom._MoonIllum;
			this._SunDist = oeFrom._SunDist;
			this._Source = oeFrom._Source;
			this._Comments = oeFrom._Comments;
			this._Status = oeFrom._Status;
			this._StateStar = oeFrom._StateStar;
			this._StatePath = oeFrom._StatePath;
			this._StateOrbit = oeFrom._StateOrbit;
			this._Lists = oeFrom._Lists;
			this._blnWebPublish = oeFrom._blnWebPublish;

			// asteroid
			this._AstNum = oeFrom._AstNum;
			this._AstName = oeFrom._AstName;
			this._AstClass = oeFrom._AstClass;
			this._AstMultiple = oeFrom._AstMultiple;
			this._AstMag = oeFrom._AstMag;
			this._AstDiamKM = oeFrom._AstDiamKM;
			this._AstDiamMas = oeFrom._AstDiamMas;
			this._AstOffsetRA = oeFrom._AstOffsetRA;
			this._AstOffsetDE = oeFrom._AstOffsetDE;

			// An existing orbit object is reused and overwritten field by field, so anything
			// already holding this event's orbit sees the new values. When the source has no
			// orbit, this orbit is dropped.
			if(oeFrom.AstOrbit == null)
				this._AstOrbit = null;
			else
			{
				if(this._AstOrbit == null)
					this._AstOrbit = new OrbitKepler();
				this._AstOrbit.oEvent = this;
				this._AstOrbit.AstNumber = oeFrom._AstOrbit.AstNumber ;
				this._AstOrbit.AstName = oeFrom._AstOrbit.AstName ;
				this._AstOrbit.MA = oeFrom._AstOrbit.MA;
				this._AstOrbit.ArgP = oeFrom._AstOrbit.ArgP;
				this._AstOrbit.LongN = oeFrom._AstOrbit.LongN;
				this._AstOrbit.Inc = oeFrom._AstOrbit.Inc;
				this._AstOrbit.Ecc = oeFrom._AstOrbit.Ecc;
				this._AstOrbit.Semi = oeFrom._AstOrbit.Semi;
				this._AstOrbit.PD = oeFrom._AstOrbit.PD;
				this._AstOrbit.MagH = oeFrom._AstOrbit.MagH;
				this._AstOrbit.MagG = oeFrom._AstOrbit.MagG;
				this._AstOrbit.EpochMJD = oeFrom._AstOrbit.EpochMJD;
				this._AstOrbit.Equinox = oeFrom._AstOrbit.Equinox;
				this._AstOrbit.SigMajor = oeFrom._AstOrbit.SigMajor;
				this._AstOrbit.SigMinor = oeFrom._AstOrbit.SigMinor;
				this._AstOrbit.SigPA = oeFrom._AstOrbit.SigPA;
				this._AstOrbit.FitDate = oeFrom._AstOrbit.FitDate;
				this._AstOrbit.ObsUsed = oeFrom._AstOrbit.ObsUsed;
				this._AstOrbit.ObsRejected = oeFrom._AstOrbit.ObsRejected;
				this._AstOrbit.ObsFirst = oeFrom._AstOrbit.ObsFirst;
				this._AstOrbit.ObsLast = oeFrom._AstOrbit.ObsLast;
				this._AstOrbit.FitSource = oeFrom._AstOrbit.FitSource;
				this._AstOrbit.ObsSource = oeFrom._AstOrbit.ObsSource;
				this._AstOrbit.FitDir = oeFrom._AstOrbit.FitDir;
				this._AstOrbit.Comments = oeFrom._AstOrbit.Comments;
				this._AstOrbit.blnModified = oeFrom._AstOrbit.blnModified;
			}
			
			if(oeFrom.Satellites == null)
				this._Satellites = null;
			else
			{
				// Satellites are always rebuilt as a new list of copies whose EventParent is this
				// event. The two events never share satellite objects.
				this._Satellites = new List<Satellite>();
				Satellite satNew;
				foreach(Satellite satOriginal in oeFrom.Satellites)
				{
					satNew = new Satellite();
					satNew.CopyFrom(satOriginal);
					satNew.EventParent = this;
					this._Satellites.Add(satNew);
				}
			}

			// star
			this._StarName = oeFrom._StarName;
			this._StarAltName = oeFrom._StarAltName;
			this._StarConst = oeFrom._StarConst;
			this._StarVMag = oeFrom._StarVMag;
			this._StarBMag = oeFrom._StarBMag;
			this._StarDiamMas = oeFrom._StarDiamMas;
			this._RA = oeFrom._RA;
			this._DE = oeFrom._DE;
			this._eRA = oeFrom._eRA;
			this._eDE = oeFrom._eDE;
			this._blnMultiple = oeFrom._blnMultiple;
			this._blnClose = oeFrom._blnClose;
			this._CompVMag = oeFrom._CompVMag;
			this._fpChartW = oeFrom._fpChartW;
			this._fpChart15 = oeFrom._fpChart15;
			this._fpChart5 = oeFrom._fpChart5;
			this._fpChart2 = oeFrom._fpChart2;
			this._fpChart30m = oeFrom._fpChart30m;
			this._fpCatalogInfo = oeFrom._fpCatalogInfo;
			this._StarPosDate = oeFrom._StarPosDate;
			this._StarSource = oeFrom._StarSource;
			this._StarComments = oeFrom._StarComments;
			this._IndexStarPos = oeFrom._IndexStarPos;		
			// When the source has no list, this event keeps its current positions. Otherwise an
			// existing list object is emptied and refilled with copies, and so keeps its own
			// oEvent link.
			if(oeFrom._lstStarPositions != null)
			{
				if(this._lstStarPositions == null)
					this._lstStarPositions = new StarPositionList();
				else
					this._lstStarPositions.lstPositions.Clear();
				StarPosition spNew;
				foreach(StarPosition spOriginal in oeFrom._lstStarPositions.lstPositions)
				{
					spNew = new StarPosition();
					spNew.CopyFrom(spOriginal);
					this._lstStarPositions.Add(spNew);
				}
			}

			// path
			this._blnPath = oeFrom._blnPath;
			this._PathDate = oeFrom._PathDate;
			this._PathDir = oeFrom._PathDir;
			this._Visibility = oeFrom._Visibility;
			this._ORank = oeFrom._ORank;
			this._PathWidthKM = oeFrom._PathWidthKM;
			this._PathSigWidth = oeFrom._PathSigWidth;
			this._PathSigMajor = oeFrom._PathSigMajor;
			this._PathSigMinor = oeFrom._PathSigMinor;
			this._PathSigPA = oeFrom._PathSigPA;
			this._PathSigTime = oeFrom._PathSigTime;
			this._PathSigRA = oeFrom._PathSigRA;
			this._PathSigDE = oeFrom._PathSigDE;
			this._PathMiriadeErrMajor = oeFrom._PathMiriadeErrMajor ;
			this._PathMiriadeErrMinor = oeFrom._PathMiriadeErrMinor ;
			this._PathMiriadeErrPA = oeFrom._PathMiriadeErrPA ;
			this._AutoPathSigWidth = oeFrom._AutoPathSigWidth;
			this._AutoPathSigMajor = oeFrom._AutoPathSigMajor;
			this._AutoPathSigMinor = oeFrom._AutoPathSigMinor;
			this._AutoPathSigPA = oeFrom._AutoPathSigPA;
			this._MaxStarAlt = oeFrom._MaxStarAlt;
			this._dRA = oeFrom._dRA;
			this._dDE = oeFrom._dDE;
			this._fpOccFile = oeFrom._fpOccFile;
			this._fpLatLong = oeFrom._fpLatLong;
			this._PathStartTime = oeFrom._PathStartTime ;
			this._PathEndTime = oeFrom._PathEndTime;
			this._fpMapSmall = oeFrom._fpMapSmall;
			this._fpMapLarge = oeFrom._fpMapLarge;
			// Path maps follow the same pattern: dropped when the source has none, otherwise
			// cleared or created and refilled with new PathMapInfo copies that carry each map's
			// flag.
			if(oeFrom._PathMaps == null)
				this._PathMaps = null;
			else
			{
				if(this._PathMaps == null)
					this._PathMaps = new PathMapList();
				else
					this._PathMaps.Maps.Clear();

				PathMapInfo mi;
				foreach(PathMapInfo mo  in oeFrom._PathMaps.Maps)
				{
					mi = new PathMapInfo();
					mi.Label = mo.Label;
					mi.Lat = mo.Lat;
					mi.Long = mo.Long;
					mi.Tag = mo.Tag;
					mi.Scale = mo.Scale;
					mi.fpImage = mo.fpImage;
					mi.blnModified = mo.blnModified;
					this._PathMaps.Add(mi);
				}
				// The back-reference is cleared while the source's flag is copied onto the list,
				// then restored. The flag is therefore copied with no owning event attached.
				this._PathMaps.oEvent = null;
				this._PathMaps.blnModified = oeFrom._PathMaps.blnModified;
				this._PathMaps.oEvent = this;
			}
			this._Updater = oeFrom._Updater;

			// event
			this._fpEventHTML = oeFrom._fpEventHTML;
			this._fpEventDetails = oeFrom._fpEventDetails;
			this._PathComments = oeFrom._PathComments;

			// Set through the property, so the owning list and parent learn about the copy even
			// though the individual fields were written silently.
			this.blnModified = true;
		}

		/// <summary>
		/// Method to generate summary file - "predict_JJJJ.*.txt"
		/// </summary>
		/// <param name="fpSummary">File path to summary file</param>
		/// <returns>List of problems encountered</returns>
		public string GenerateSummary(string fpSummary)
		{
			// Fatal conditions throw before any file is opened, so a failed check leaves no
			// partial summary. Missing optional values are collected and returned instead.
			if(fpSummary.Trim() == String.Empty)
				throw new ArgumentException("No file path specified for summary file.");

			// A summary needs a computed path: the path directory, occelmnt file and Lat/Long data
			// all belong to it.
			if(!this.blnPath)
				throw new Exception("FATAL ERROR: No path for this event.  Aborting summary file output.");
			if(PathDir == String.Empty)
				throw new Exception("FATAL ERROR: No path directory specified.  Aborting summary file output.");
			if(AstName.Trim() == String.Empty)
				throw new Exception("FATAL ERROR: No asteroid name specified.  Aborting summary file output.");
			if(StarName.Trim() == String.Empty)
				throw new Exception("FATAL ERROR: No star name specified.  Aborting summary file output.");
			if(DateCal == new DateTime(1900,1,1))
				throw new Exception("FATAL ERROR: No Event date specified.  Aborting summary file output.");
			if(this.fpOccFile.Trim() == String.Empty)
				throw new Exception("FATAL ERROR: No occelmnt file.  Aborting summary file output.");
			
			// read in the occelmnt data
			OccFile occFile;
			try
			{
				// The occelmnt file is read as XML, and only its first event is used, for the JD
				// midpoint, shadow speed and Earth distance. A read failure or an empty file
				// aborts with the inner reason inside the message.
				occFile = new OccFile(fpOccFile,FileMode.Open,OccFile.FileTypes.XML);
				if(occFile.lstEvents.Count == 0)
					throw new Exception("FATAL ERROR: no data in occelmnt file.");
			}
			catch(Exception exc)
			{
				throw new Exception("FATAL ERROR: Error reading data from occelmnt file <" + exc.Message + ">.  Aborting summary file output.");
			}
			Occelmnt occ = occFile.lstEvents[0];

			// Each missing optional value adds one short sentence. The joined text is the return
			// value, and an empty string means nothing was missing.
			StringBuilder	ProblemsFound = new StringBuilder("");
			if(Visibility.Trim() == String.Empty)
				ProblemsFound.Append("No visibility region specified. ");
			if(AstMag == null)
				ProblemsFound.Append("Asteroid magnitude not set. ");
			if(AstDiamKM == null  )
				ProblemsFound.Append("Invalid asteroid diameter. ");
			if(DeltaMag == null)
				ProblemsFound.Append("No magnitude drop. ");
			if(MaxDuration == null)
				ProblemsFound.Append("No max duration. ");
			if(MoonDist == null  )
				ProblemsFound.Append("No moon distance. ");
			if(MoonIllum == null)
				ProblemsFound.Append("No moon illumination. ");
			if(SunDist == null)
				ProblemsFound.Append("No sun distance. ");
			if(StarConst.Trim() == String.Empty)
				ProblemsFound.Append("No constellation for star. ");

			try
			{
				// The writer overwrites any file at fpSummary and uses UTF-8, which carries the
				// degree signs written further down.
				using(StreamWriter writer = new StreamWriter(fpSummary,false,System.Text.Encoding.UTF8))
				{
					StringBuilder strbASteroid;
					// StringUtil.center80 centres each heading line, and break80 below wraps long
					// sentences for the 80-column layout.
					writer.WriteLine(StringUtil.center80("IOTA/IOTA-ES occultation update for"));
					strbASteroid = new StringBuilder( (AstNum>0?"(" + AstNum.ToString() + ") ":""));
					strbASteroid.Append(AstName + " / " + StarName);
					strbASteroid.Append(" event on " + DateCal.ToString("yyyy MMM dd, HH:mm") + " UT");
					writer.WriteLine(StringUtil.center80(strbASteroid.ToString()));
					writer.WriteLine(StringUtil.center80("Visible from " + Visibility.Trim()));
					writer.WriteLine();
					writer.WriteLine();

					writer.WriteLine("Summary");
					writer.WriteLine("-------");
					strbASteroid.Clear();
					strbASteroid.Append(string.Format("On {0:yyyy MMM dd} UT,",DateCal));
					// The diameter appears only when it is known. With AstDiamKM 42 the sentence
					// reads "the 42 km diameter asteroid".
					strbASteroid.Append(" the" + (AstDiamKM != null ? string.Format(" {0} km diameter", AstDiamKM.Value) : "") + " asteroid");
					strbASteroid.Append((AstNum > 0?" (" + AstNum.ToString() + ") ": " ") + AstName);
					strbASteroid.Append(" will occult a " + StarVMag.ToString("0.0") + " mag star");
					if(this.StarConst.Trim() != string.Empty)
					{
						strbASteroid.Append(" in the constellation " + StarConst);
					}
					strbASteroid.Append(" for observers along a path across " + Visibility + ".");
					writer.WriteLine(StringUtil.break80(strbASteroid.ToString()));
					
					if(this.AstMag != null) 
					{
						double mag3, mag1, mag2;
						writer.WriteLine();
						strbASteroid.Clear();
						strbASteroid.Append("In the case of an occultation, " +
							"the combined light of the asteroid and the star will drop by ");
						// With a close companion of known magnitude, Astronomy.AddMag combines
						// asteroid and companion as the light left during the event. The printed
						// drop is that value minus AddMag of it with the star. Without a
						// companion, the asteroid magnitude alone is the light left.
						if(this.blnClose == true && this.CompVMag != null)
						{
							// use asteroid + close companion star as the remaining light
							mag1 = (double)this.AstMag;
							mag2 = (double)this.CompVMag;
							mag3 = Astronomy.AddMag(mag1,mag2);
							double dimres = Astronomy.AddMag(mag3,StarVMag);
							strbASteroid.Append(string.Format(" {0:0.00} mag to {1:0.00} mag (the combined magnitude of the asteroid and the close companion star)",
								mag3 - dimres, mag3));
						}
						else
						{
							// just use the asteroid when there's no known close star.
							mag1 = (double)this.AstMag;
							mag2 = Astronomy.AddMag(mag1,StarVMag);
							strbASteroid.Append(string.Format(" {0:0.00} mag to {1:0.00} mag (the magnitude of the asteroid)",
								mag1 - mag2, mag1));
						}
						// The duration clause is added only when MaxDuration is known.
						if(this.MaxDuration != null)
						{ 
							strbASteroid.Append(" for at most " + ((double)this.MaxDuration).ToString("0.0") + " seconds.");
						}
						writer.WriteLine(StringUtil.break80(strbASteroid.ToString()));
					}

					// Credit clauses are chosen by substring tests on ObsSource. Several can
					// match, and each one appends its own clause in a fixed order.
					if(this.AstOrbit != null && this.AstOrbit.ObsSource.Trim() != string.Empty)
					{
						strbASteroid.Clear();
						strbASteroid.Append("This update is based on");

						if(this.AstOrbit.ObsSource.Contains("FASTT"))
						{
							strbASteroid.Append(" UNSO/Flagstaff astrometry for the asteroid kindly provided by Jordan Lee");
						}
						if(this.AstOrbit.ObsSource.Contains("TMO"))
						{
							strbASteroid.Append(", astrometry for the asteroid kindly provided by Casey Reed");
						}
                        if(this.AstOrbit.ObsSource.Contains("AstDys") || this.AstOrbit.ObsSource.Contains("MPC"))
						{
							strbASteroid.Append(", astrometry for the asteroid kindly provided by the IAU Minor Planet Center");
						}
						strbASteroid.Append(".");
						writer.WriteLine();
						writer.WriteLine(StringUtil.break80(strbASteroid.ToString()));
					}
					
					// A case-sensitive substring test on StarSource selects the Gaia
					// acknowledgement block.
					if (this.StarSource.Contains("Gaia"))
                    {
						writer.WriteLine();
						writer.WriteLine("This work has made use of data from the European Space Agency (ESA)");
						writer.WriteLine("mission Gaia (http://www.cosmos.esa.int/gaia), processed by the ");
						writer.WriteLine("Gaia Data Processing and Analysis Consortium ");
						writer.WriteLine("(DPAC, http://www.cosmos.esa.int/web/gaia/dpac/consortium). ");
						writer.WriteLine("Funding for the DPAC has been provided by national institutions, in");
						writer.WriteLine("particular the institutions participating in the Gaia Multilateral Agreement.");
					}
					
					writer.WriteLine();
					writer.WriteLine("The event at a glimpse");
					writer.WriteLine("----------------------");
					// The rank is shown as a whole percentage: ORank 0.8765 prints 87.
					writer.WriteLine("    * Rank: " + Math.Floor(this.ORank*100).ToString("0"));
					// Both path times must be known to print a time range. Otherwise the line says
					// the path center does not land on Earth.
					writer.WriteLine("    * date and approx. time of event: " + 
						(this.PathStartTime != null && this.PathEndTime != null ?
						string.Format("{0:yyyy MMM dd, HH:mm} - {1:yyyy MMM dd, HH:mm}",PathStartTime,PathEndTime) 
						: " predicted path center does not land on Earth.")
						);
					// The event day plus dblMidTime hours gives the geocentric midpoint, converted
					// to MJD, then to JD, and printed with 8 decimals.
					writer.WriteLine("    * geocentric midpoint of event [JD]: " + string.Format("{0:0.00000000}",
							Time.MJDtoJD(Time.CalToMJD(occ.dteEventDay.AddHours(occ.dblMidTime)))));
					writer.WriteLine("    * magnitude of target star: " + string.Format("{0:0.00}",this.StarVMag));
					writer.WriteLine("    * magnitude drop [mag]: " + (DeltaMag!=null?((double)DeltaMag).ToString("0.00"):"n/a"));
					writer.WriteLine("    * estimated maximum duration [s]: " + (MaxDuration!=null?((double)MaxDuration).ToString("0.0"):"n/a"));
					// A missing Moon value prints "?" in place of the number rather than stopping
					// the report.
					writer.WriteLine(string.Format("    * Moon: {0} % sunlit, {1}° distance",(MoonIllum!=null?((double)MoonIllum).ToString("0"):"?"),(MoonDist!=null?((double)MoonDist).ToString("0"):"?")));
					writer.WriteLine("    * Sun: " + (SunDist!=null?((double)SunDist).ToString("0"):"?") + "° distance");
					writer.WriteLine("    * rough path description: " + this.Visibility);
					if(this.Comments.Trim() != string.Empty)
					{
						writer.WriteLine();
						writer.WriteLine("Additional comments");
						writer.WriteLine("-------------------");
						writer.WriteLine(StringUtil.break80(this.Comments.Trim()));
					}
					
					writer.WriteLine();
					writer.WriteLine("The occultation path");
					writer.WriteLine("--------------------");
					// Uncertainty figures kept in mas are multiplied by 0.001 for arcseconds: a
					// PathSigRA of 250 prints as +/- 0.250.
					writer.WriteLine("    * approximate projected width [km]: " + this.PathWidthKM.ToString("0"));
					writer.WriteLine("    * 1 sigma uncertainty interval [path widths]: +/- " + this.PathSigWidth.ToString("0.00"));
					writer.WriteLine("    * 1 sigma uncertainty interval [seconds]: +/- " + this.PathSigTime.ToString("0.0"));
					writer.WriteLine(string.Format("    * 1 sigma uncertainty interval approx RA,DE [\"]: (+/- {0:0.000}, +/- {1:0.000}) ",
						this.PathSigRA*0.001,this.PathSigDE*0.001));
					writer.WriteLine(string.Format("    * 1 sigma uncertainty ellipse (major, minor, PA): ({0:0.000}\", {1:0.000}\", {2:0}°)",
						this.PathSigMajor*0.001,this.PathSigMinor*0.001,this.PathSigPA));
					// The magnitude of the first event's dbldX and dbldY rate is scaled by
					// 6378.14, Earth's equatorial radius in km, and divided by 3600. With dX 0.3
					// and dY 0.4 that gives 0.5 * 6378.14 / 3600 = 0.8859 km/s.
					writer.WriteLine(string.Format("    * approx speed of asteroid's shadow [km/s]: {0:0.0000}",
						Math.Sqrt(occ.dbldX*occ.dbldX + occ.dbldY*occ.dbldY) * Astronomy.cBess_a/3600));
					writer.WriteLine("    * website for maps:");
					writer.WriteLine("          http://www.occultations.example");
					writer.WriteLine();
					writer.WriteLine("Path Coordinates:");

					// The coordinate table is copied only when a Lat/Long file is set and both
					// path times exist. Otherwise a one-line note stands in for it.
					if(this.fpLatLong.Trim() == String.Empty)
					{
						writer.WriteLine("    No Lat/Long file for this path.");
						writer.WriteLine();
					}
					else if(PathStartTime == null || PathEndTime == null)
					{
						writer.WriteLine("    Path center does not land on earth.");
						writer.WriteLine();						
					}
					else
					{
					
						try
						{
							// Lines are copied unchanged. On failure the writer is closed and a
							// new exception is thrown, which the outer catch wraps again, so the
							// message carries both prefixes.
							using(StreamReader reader = new StreamReader(fpLatLong))
							{
								while(!reader.EndOfStream)
								{
									writer.WriteLine(reader.ReadLine());
								}
								reader.Close();
							}
						}
						catch(Exception exc)
						{
							writer.Close();
							throw new Exception("ERROR copying data from LatLong file: <" + exc.Message + ">");
						}
						writer.WriteLine();
					}

					writer.WriteLine();
					writer.WriteLine("Data for the target star");
					writer.WriteLine("------------------------");
					writer.WriteLine(" * name: " + this.StarName);
					if(this.StarAltName.Trim() != string.Empty)
					{
						writer.WriteLine(" * alternate name: " + this.StarAltName);
					}
					writer.WriteLine(" * constellation : " + this.StarConst);

					// Below zero, the event's own RA and DE are printed. Otherwise the selected
					// list entry supplies both a BCRS and a GCRS position.
					if( this.IndexStarPos < 0)
					{
						// use original RA,Dec values
						writer.WriteLine(" * GCRS Astrometric position with proper motion and parallax to date of event [h,m,s ; °,',\"]");
						int DegInt,MinInt;
						double Sec;
						// Trig turns RA degrees into hours at 15 degrees per hour, so 180 degrees
						// prints as 12 00 00.0000. The DE sign character comes from comparing DE
						// with zero.
						Trig.DegToHMS((double)RA, out DegInt, out MinInt, out Sec);
						writer.Write(string.Format("        RA: {0:00} {1:00} {2:00.0000}", DegInt,MinInt,Sec));
						Trig.DegToDMS((double)DE, out DegInt, out MinInt, out Sec);
						writer.WriteLine(string.Format("  DE: {0}{1:00} {2:00} {3:00.000}", ((double)DE<0 ? "-":"+"), DegInt,MinInt,Sec));
					}
					else
					{
						// use appropriate value from StarPositions list.
						int DegInt,MinInt;
						double Sec;
						StarPosition spCur;
						// The list is indexed directly, so an index past its end throws, and the
						// outer catch reports that as an output error.
						spCur = lstStarPositions.lstPositions[this.IndexStarPos];
						writer.WriteLine(" * BCRS position with proper motion to date of event [h,m,s ; °,',\"]");
						Trig.DegToHMS((double)spCur.RA_BCRS, out DegInt, out MinInt, out Sec);
						writer.Write(string.Format("        RA: {0:00} {1:00} {2:00.0000}", DegInt,MinInt,Sec));
						Trig.DegToDMS((double)spCur.DE_BCRS, out DegInt, out MinInt, out Sec);
						writer.WriteLine(string.Format("  DE: {0}{1:00} {2:00} {3:00.000}", ((double)spCur.DE_BCRS<0 ? "-":"+"), DegInt,MinInt,Sec));

						writer.WriteLine(" * GCRS Astrometric position with proper motion and parallax to date of event [h,m,s ; °,',\"]");
						Trig.DegToHMS((double)spCur.RA, out DegInt, out MinInt, out Sec);
						writer.Write(string.Format("        RA: {0:00} {1:00} {2:00.0000}", DegInt,MinInt,Sec));
						Trig.DegToDMS((double)spCur.DE, out DegInt, out MinInt, out Sec);
						writer.WriteLine(string.Format("  DE: {0}{1:00} {2:00} {3:00.000}", ((double)spCur.DE<0 ? "-":"+"), DegInt,MinInt,Sec));
					}

					writer.WriteLine(" * position source: " + this.StarSource);
					// eRA and eDE are nullable, and string.Format prints a null argument as empty
					// text, so an unknown error leaves its slot blank.
					writer.WriteLine(string.Format(" * standard error: RA,DE [mas]: ({0:0.000},{1:0.000})", eRA, eDE));

					writer.WriteLine(" * V mag [mag]: " + StarVMag.ToString("0.0"));
					if(StarBMag != null)
					{
						writer.WriteLine(" * B mag [mag]: " + ((double)StarBMag).ToString("0.0"));
					}
					
					writer.WriteLine(" * Diameter [mas]: " + (StarDiamMas!=null?((double)StarDiamMas).ToString("0.00"):"n/a"));
					
					// Remarks are trimmed and printed right after the colon, empty when there are
					// none.
					writer.WriteLine(" * remarks:" + StarComments.Trim());		

					writer.WriteLine();
					writer.WriteLine("Data for the minor planet");
					writer.WriteLine("-------------------------");
					writer.WriteLine(" * general information:");
					if(this.AstNum > 0)
					{
						writer.WriteLine(string.Format("     (number) name: ({0:0}) {1}",this.AstNum,this.AstName));
					}
					else
					{
						writer.WriteLine(string.Format("     (number) name: {0}",this.AstName));
					}						
					writer.WriteLine("     asteroid class: " + AstClass);

					if(this.AstMultiple == true)
					{
						writer.WriteLine("     asteroid system: multiple bodies");
					}
					
					writer.WriteLine("     approx. diameter [km]: " + (AstDiamKM!=null ? ((double)AstDiamKM).ToString("0"):"n/a"));
					writer.WriteLine("     approx. diameter [\"]: " + (AstDiamMas!=null ? (((double)AstDiamMas)*.001).ToString("0.000"):"n/a"));
					// A zero distance from the occelmnt data is treated as unknown and printed as
					// n/a.
					writer.WriteLine("     distance from Earth [AU]: " + (occ.dblDelta == 0.0 ? "n/a":occ.dblDelta.ToString("0.00000")));
					writer.WriteLine("     asteroid position offset in RA [mas]: " + (AstOffsetRA!=null?((double)AstOffsetRA).ToString("0.00"):"0"));
					writer.WriteLine("     asteroid position offset in DE [mas]: " + (AstOffsetDE!=null?((double)AstOffsetDE).ToString("0.00"):"0"));

					// The orbital block appears only when an orbit is attached.
					if(AstOrbit != null)
					{
						writer.WriteLine();
						writer.WriteLine(" * orbital information:");
						writer.WriteLine("      orbit source: " + AstOrbit.FitSource);
						writer.WriteLine("      date of fit: " + AstOrbit.FitDate.ToString("yyyy MMM dd"));
						writer.WriteLine("      source of used astrometry: " + AstOrbit.ObsSource);
						writer.WriteLine("      number of used observations: " + AstOrbit.ObsUsed.ToString("0"));
						writer.WriteLine("      number of rejected observations: " + AstOrbit.ObsRejected.ToString("0"));
						writer.WriteLine(string.Format("      time covered by the observations: {0:yyyy MMM dd} - {1:yyyy MMM dd}",
							AstOrbit.ObsFirst,AstOrbit.ObsLast));
						// Orbit sigmas in mas become arcseconds. A null sigma stays null through
						// the multiplication and prints empty.
						writer.WriteLine(string.Format("      1 sigma uncertainty ellipse (major, minor, PA): {0:0.000}\", {1:0.000}\", {2}°",
							(AstOrbit.SigMajor*0.001),(AstOrbit.SigMinor*0.001),AstOrbit.SigPA));
						writer.WriteLine("      remarks: " + AstOrbit.Comments.Trim());
						writer.WriteLine();
						writer.WriteLine(" * orbital elements for " + (this.AstNum>0 ? "("+this.AstNum.ToString("0")+")" : "") + this.AstName + " :");
						// Each element is printed with 8 decimals and left-padded to 12 characters
						// so the values line up in one column.
						writer.WriteLine("      Mean anomaly       = " + AstOrbit.MA.ToString("0.00000000").PadLeft(12) + " deg");
						writer.WriteLine("      Arg. of pericenter = " + AstOrbit.ArgP.ToString("0.00000000").PadLeft(12) + " deg");
						writer.WriteLine("      Long. of node      = " + AstOrbit.LongN.ToString("0.00000000").PadLeft(12) + " deg");
						writer.WriteLine("      Inclination        = " + AstOrbit.Inc.ToString("0.00000000").PadLeft(12) + " deg");
						writer.WriteLine("      Eccentricity       = " + AstOrbit.Ecc.ToString("0.00000000").PadLeft(12));
						writer.WriteLine("      Semimajor axis     = " + AstOrbit.Semi.ToString("0.00000000").PadLeft(12) + " AU");
						writer.WriteLine("      Perihelion dist    = " + AstOrbit.PD.ToString("0.00000000").PadLeft(12) + " AU");
						writer.WriteLine(string.Format("      Mag:             H = {0:0.00},  G = {1:0.00}",AstOrbit.MagH,AstOrbit.MagG));
						writer.WriteLine(string.Format("      Epoch of elements  : MJD   {0:0.00000000} TDT", AstOrbit.EpochMJD));
						// The calendar date of the epoch is followed by its day fraction: EpochMJD
						// 60000.5 has fraction 0.5, printed as ".5000".
						writer.WriteLine(string.Format("                           ({0:yyyy MMM dd}{1:.0000})",Time.MJDtoCal(AstOrbit.EpochMJD),AstOrbit.EpochMJD-Math.Truncate(AstOrbit.EpochMJD)));
					}

					writer.WriteLine();
					// The occelmnt file is copied verbatim between BEGIN and END marker lines so
					// the report can be fed back to Occult.
					writer.WriteLine("------ occelmnt file for Occult  BEGIN -----------------------------------");
					try
					{
						using(StreamReader reader = new StreamReader(fpOccFile))
						{
							while(!reader.EndOfStream)
							{
								writer.WriteLine(reader.ReadLine());
							}
							reader.Close();
						}
					}
					catch(Exception exc)
					{
						writer.Close();
						throw new Exception("ERROR copying data from occlemnt file: <" + exc.Message + ">");
					}
					writer.WriteLine("------ occelmnt file for Occult  END   -----------------------------------");
					writer.WriteLine();
					writer.WriteLine("============================================");
					writer.WriteLine("Calculator (s): Alex Morgan");
					// The update date is the occelmnt file's last write time in UTC. If reading it
					// throws, "unknown!" is printed instead.
					try
					{
						writer.WriteLine(string.Format("Date of update: {0:yyyy MMM dd, HH:mm} UT", File.GetLastWriteTimeUtc(fpOccFile)));
					}
					catch
					{
						writer.WriteLine("Date of update: unknown!");
					}

					writer.WriteLine();
					writer.WriteLine("Alex Morgan");
					writer.WriteLine("100 Example Street");
					writer.WriteLine("Sampletown, XX 00000");
					writer.WriteLine("alex.morgan@mail.example");

					writer.Close();
				}
			}
			catch(Exception exc)
			{
				// Any failure inside, including the already wrapped copy errors, leaves with this
				// prefix. The problem text is returned only after the whole file was written.
				throw new Exception("Error outputing data to summary file <" + exc.Message + ">");
			}

			return ProblemsFound.ToString();
		}

		/// <summary>
		/// Method to generate HTML files - predict_JJJJ.html
		/// </summary>
		/// <param name="fpHTML">File path to HTML file</param>
		public void GenerateHTML(string fpHTML)
		{
			// These checks mirror the summary's, but also require the small map and the details
			// page because the page links both. A computed path is not required here.
			if(fpHTML.Trim() == string.Empty)
			{
				throw new ArgumentException("Fatal error: no file path specified for HTML file.");
			}
			if(AstName.Trim() == String.Empty)
				throw new Exception("FATAL ERROR: No asteroid name specified.  Aborting summary file output.");
			if(StarName.Trim() == String.Empty)
				throw new Exception("FATAL ERROR: No star name specified.  Aborting summary file output.");
			if(DateCal == new DateTime(1900,1,1))
				throw new Exception("FATAL ERROR: No Event date specified.  Aborting summary file output.");
			if(fpMapSmall.Trim() == string.Empty)
				throw new Exception("FATAL ERROR: no small map for this event.");
			if(fpOccFile.Trim() == string.Empty)
				throw new Exception("FATAL ERROR: no occelmnt for this event.");
			if(fpEventDetails.Trim() == string.Empty)
				throw new Exception("FATAL ERROR: no event details file for this event.");

			// Taken from the occelmnt file's last write time in UTC before the writer is opened,
			// and shown beside the Detailed Info link.
			string strDateUpdated = string.Format("{0:yyyy MMM dd, HH:mm}",File.GetLastWriteTimeUtc(fpOccFile));

			try
			{
				// StreamWriter(path) overwrites any existing file at fpHTML.
				using(StreamWriter writer = new StreamWriter(fpHTML))
				{
					writer.WriteLine("<!DOCTYPE HTML PUBLIC \"-//IETF//DTD HTML//EN\">");
					writer.WriteLine("<html>");
					writer.WriteLine();
					writer.WriteLine("<head>");
					writer.WriteLine("<meta http-equiv=\"Content-Type\"");
					writer.WriteLine("content=\"text/html; charset=iso-8859-1\">");
					writer.WriteLine("<meta name=\"GENERATOR\" content=\"Alex's Asteroid Database 2.0\">");
					// The title repeats the summary's heading: the asteroid number in parentheses
					// only when AstNum is positive, then the names and the UT date and time.
					writer.WriteLine("<title> " + (AstNum>0 ? "("+AstNum.ToString()+") " : "") +
						AstName + " / " + StarName + " event on " +
						DateCal.ToString("yyyy MMM dd, HH:mm") + " UT</title>");
					writer.WriteLine("</head>");
					writer.WriteLine("<body bgcolor=\"#FFFFFF\">");
					writer.WriteLine("<blockquote>");
					writer.WriteLine("    <blockquote>");
					writer.WriteLine("        <p>&nbsp;</p>");
					writer.WriteLine("        <div align=\"left\"><table border=\"0\" cellpadding=\"2\" bgcolor=\"#FFFFFF\">");
					writer.WriteLine("            <tr>");
					writer.WriteLine("                <td width=\"150\"><u>Event Date/Time</u></td>");
					writer.WriteLine("                <td><font size=\"2\"><u><a href=\"../asteroid_help.htm#Rank\">Rank</a></u></font></td>");
					writer.WriteLine("                <td width=\"125\"><font size=\"2\"><u>Asteroid</u></font></td>");
					writer.WriteLine("                <td><font size=\"2\"><u>Star</u></font></td>");
					writer.WriteLine("                <td><font size=\"2\"><u>Visibility</u></font></td>");
					writer.WriteLine("                <td><font size=\"2\"><u><a href=\"../asteroid_help.htm#deltaM\">dM D A</a></u></font></td>");
					writer.WriteLine("                <td><font size=\"2\"><u>Comments</u></font></td>");
					writer.WriteLine("            </tr>");
					writer.WriteLine("            <tr>");
					// The date is bold and the time follows in a smaller font, both taken from
					// DateCal.
					writer.WriteLine("                <td><strong>" + DateCal.ToString("dd MMM yyyy") + "</strong>");
					writer.WriteLine("                    <font size=\"2\">, " + DateCal.ToString("HH:mm") + " UT</font></td>");
					// Same rank scaling as the summary: floor of ORank times 100.
					writer.WriteLine("                <td>" + string.Format("{0:0}",Math.Floor(ORank*100)) + "</td>");
					writer.WriteLine("                <td><font size=\"2\">" + (AstNum>0 ? "("+AstNum.ToString()+") " : "") + AstName + "<br>mag " + 
						(AstMag!=null ? ((double)AstMag).ToString("0.0"):"n/a") + "</font></td>");
					writer.WriteLine("                <td><font size=\"2\">" + StarName.Trim() + "<br>mag" + StarVMag.ToString("0.0") + "</font></td>");
					writer.WriteLine("                <td>" + Visibility.Trim() + "</td>");
					// The dM D A column shows drop, duration and maximum star altitude, each
					// replaced by "- " when unknown. For example it reads "3.06m 4.2s 35&deg;".
					writer.WriteLine("                <td>" + 
						(DeltaMag != null ? ((double)DeltaMag).ToString("0.00") : "- ") + "m " +
						(MaxDuration != null ? ((double)MaxDuration).ToString("0.0") : "- ") + "s " +
						(MaxStarAlt != null ? ((double)MaxStarAlt).ToString("0") : "- ") + "&deg;");
					writer.WriteLine("                <td><font size=\"2\">" + Comments.Trim() + " </font></td>");
					writer.WriteLine("            </tr>");
					writer.WriteLine("        </table>");
					writer.WriteLine("        </div><p>");
					// The small map image links to the large map when one exists, otherwise to
					// nothing. Only file names are used, so the browser looks for the images in
					// the page's own folder.
					writer.WriteLine(((fpMapLarge.Trim()!=string.Empty) ? "            <a href=\"" + Path.GetFileName(fpMapLarge)+"\">" : "            <a>") +
						"<img src=\"" + Path.GetFileName(fpMapSmall) + "\" border=\"0\" width=\"302\" height=\"210\"></a>");
					writer.WriteLine("            Detailed Maps:");
					// outcnt counts map links already written, so every map link after the first
					// is preceded by a comma.
					int outcnt=0;
					if (this.PathMaps != null)
					{
						for(int i=0; i < this.PathMaps.Maps.Count; i++)
						{
							writer.WriteLine((outcnt>0 ? ", " : "") + "            <a href=\"" + Path.GetFileName(this.PathMaps.Maps[i].fpImage) + "\">" +
								this.PathMaps.Maps[i].Label + "</a>");
							outcnt++;
						}
					}
					// A satellite adds links only if its own event has a path: its large map
					// labelled with the satellite name, then its detailed maps labelled
					// name[label].
					if (this.Satellites != null)
					{
						for(int i=0; i < this.Satellites.Count; i++)
						{
							if(this.Satellites[i].EventSat != null && this.Satellites[i].EventSat.blnPath)
							{
								writer.WriteLine((outcnt>0 ? ", " : "") + "            <a href=\"" + 
									Path.GetFileName(this.Satellites[i].EventSat.fpMapLarge) + "\">" +
									this.Satellites[i].Name + "</a>");
								outcnt++;
								if(this.Satellites[i].EventSat.PathMaps != null)
								{
									foreach(PathMapInfo pmi in this.Satellites[i].EventSat.PathMaps.Maps)
									{
										string strPath = pmi.fpImage.Trim();
										string strLabel = this.Satellites[i].Name+"["+pmi.Label+"]";
										writer.WriteLine((outcnt>0 ? ", " : "") + "            <a href=\"" + 
											Path.GetFileName(strPath) + "\">" + strLabel + "</a>");
									}
								}
							}
						}
					}
					writer.WriteLine("            <br><font size=\"3\">(click on map above for enlarged view)");
					writer.WriteLine("        </p>");
                    writer.WriteLine("        <p>");
					// The details page is linked by file name, with the occelmnt update time read
					// earlier.
					writer.WriteLine("            <a href=\"" + Path.GetFileName(fpEventDetails) + 
						"\"><font size=\"3\">Detailed Info</font></a><font size=\"3\"> (updated " + strDateUpdated + " UT)</font>");
					writer.WriteLine("        </p>");
					writer.WriteLine("        <p>");
					writer.WriteLine("            <font size=\"3\">Finder Charts (courtesy of <a href=http://www.projectpluto.com/>Guide</a>): </font>");
					
					// Each finder chart is linked only when its path is set. Every chart after the
					// wide one is written with a leading comma.
					if(this.fpChartW.Trim() != string.Empty)
					{
						writer.WriteLine("            <a href=\"" + Path.GetFileName(this.fpChartW) + "\">Wide Field</a>");
					}
					if(this.fpChart15.Trim() != string.Empty)
					{
						writer.WriteLine("            , <a href=\"" + Path.GetFileName(this.fpChart15) + "\">15 degree view</a>");
					}
					if(this.fpChart5.Trim() != string.Empty)
					{
						writer.WriteLine("            , <a href=\"" + Path.GetFileName(this.fpChart5) + "\">5 degree view</a>");
					}
					if(this.fpChart2.Trim() != string.Empty)
					{
						writer.WriteLine("            , <a href=\"" + Path.GetFileName(this.fpChart2) + "\">2 degree view</a>");
					}
					if(this.fpChart30m.Trim() != string.Empty)
					{
						writer.WriteLine("            , <a href=\"" + Path.GetFileName(this.fpChart30m) + "\">30' view</a>");
					}
					
					writer.WriteLine("        </p>");
					writer.WriteLine("    </blockquote>");
					writer.WriteLine("    <p>Questions? contact <a href=\"mailto:alex.morgan@mail.example\">Alex Morgan</a></p>");
					writer.WriteLine("    <p>Back to <a href=\"../asteroid.htm\">Alex's Asteroid Occultation Index Page</a></p>");
					writer.WriteLine("</blockquote>");
					writer.WriteLine("</body>");
					writer.WriteLine("</html>");

					writer.Close();
				}
			}
			catch(Exception exc)
			{
				// Write failures come out with this prefix. Failures in the checks or in reading
				// the occelmnt write time happen outside this try and are not wrapped.
				throw new Exception("Error Writing to HTML file <" + exc.Message + ">");
			}
		}

		/// <summary>
		/// Method to return the occultation event in xml format
		/// </summary>
		/// <param name="strBaseDir">Base of all folders (intended to be Event folder)</param>
		public xElement ToXMLe(string strBaseDir)
        {
            // Builds an Event element. Required children are always present and optional ones only
            // when set, followed by the nested Asteroid, Star, Path and Satellites elements.
            // FromXMLe matches children by tag, so their order does not matter when reading back.
            xElement xmlEvent = new xElement();
			xmlEvent.tag = "Event";

			// fix ending backslash - remove it for saving file.
			strBaseDir = strBaseDir.Trim();
			if(strBaseDir.Length > 0)
			{
				if(strBaseDir.EndsWith("\\"))
				{
					strBaseDir = strBaseDir.Substring(0,strBaseDir.Length-1);
				}
			}
			
            //  Start with EventID
            xElement p = new xElement();
			p.tag = "EventID";
            p.content = EventID.ToString();
            xmlEvent.child.Add(p);

			// (optional)
            if (Priority != "")
            {
                p = new xElement();
                p.tag = "Priority";
                p.content = Priority.ToString();
                xmlEvent.child.Add(p);
            }

			// DateCal
            p = new xElement();
			p.tag = "DateCal";
			// Dates are written with a fixed month/day/year pattern and read back with
			// DateTime.TryParse, both in the invariant culture.
			p.content = DateCal.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
			xmlEvent.child.Add(p);

			// DateMJD
            p = new xElement();
			p.tag = "DateMJD";
			// Eight decimals of a day, the same rounding CompareTo uses.
			p.content = Math.Round(DateMJD,8).ToString("0.00000000");
			xmlEvent.child.Add(p);

			// Skips the Init placeholder, so an event whose DateAdded was never set saves no
			// DateAdded element.
			if(DateAdded.Year > 2000)
			{
                p = new xElement();
				p.tag = "DateAdded";
				p.content = DateAdded.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlEvent.child.Add(p);
			}

			// (optional)
			if(DeltaMag != null)
			{
                p = new xElement();
				p.tag = "DeltaMag";
				p.content = Math.Round((double)DeltaMag, 4).ToString("0.0000");
				xmlEvent.child.Add(p);
			}

			// (optional)
			if(MaxDuration != null)
			{
                p = new xElement();
				p.tag = "MaxDuration";
				p.content = Math.Round((double)MaxDuration, 1).ToString("0.0");
				xmlEvent.child.Add(p);
			}

			// (optional)
			if(MoonDist != null)
			{
                p = new xElement();
				p.tag = "MoonDist";
				p.content = ((double)MoonDist).ToString("0");
				xmlEvent.child.Add(p);
			}

			// (optional)
			if(MoonIllum != null)
			{
                p = new xElement();
				p.tag = "MoonIllum";
				p.content = ((double)MoonIllum).ToString("0");
				xmlEvent.child.Add(p);
			}

			// (optional)
			if(SunDist != null)
			{
                p = new xElement();
				p.tag = "SunDist";
				p.content = ((double)SunDist).ToString("0");
				xmlEvent.child.Add(p);
			}

			// Source is always written, even when empty, so the element is present in every saved
			// event.
			p = new xElement();
			p.tag = "Source";
			p.content = Source;
			xmlEvent.child.Add(p);

			if(Comments != "")
			{
				p = new xElement();
				p.tag = "Comments";
				p.content = Comments;
				xmlEvent.child.Add(p);
			}

			p = new xElement();
			p.tag = "Status";
			p.content = Status;
			xmlEvent.child.Add(p);

			p = new xElement();
			p.tag = "StateStar";
			p.content = StateStar;
			xmlEvent.child.Add(p);

			p = new xElement();
			p.tag = "StateOrbit";
			p.content = StateOrbit;
			xmlEvent.child.Add(p);

			p = new xElement();
			p.tag = "StatePath";
			p.content = StatePath;
			xmlEvent.child.Add(p);

			if(Lists.Trim() != string.Empty)
			{
				p = new xElement();
				p.tag = "Lists";
				p.content = Lists;
				xmlEvent.child.Add(p);
			}

			p = new xElement();
			p.tag = "blnWebPublish";
			// Booleans are stored as "1" or "0", the only texts FromXMLe accepts.
			p.content = blnWebPublish==true ? "1":"0";
			xmlEvent.child.Add(p);

			// (optional)
			if(EventDir != "")
			{
				p = new xElement();
				p.tag = "EventDir";
				p.content = EventDir;
				// Path rule repeated for every stored path: a path shorter than the base, or one
				// not beginning with it in a case-insensitive comparison, throws. Otherwise the
				// base plus one separator is cut off, so with base C:\Events the EventDir
				// C:\Events\A1\e1 is stored as A1\e1.
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("EventDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("EventDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					// The +1 skips the separator after the base. FromXMLe adds the base back with
					// a trailing separator to rebuild the full path; an empty base keeps it whole.
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
            
				xmlEvent.child.Add(p);
			}

			// Asteroid section
            xElement xmlAst = new xElement();
			xmlAst.tag = "Asteroid";
			p = new xElement();
			p.tag = "AstNum";
			p.content = AstNum.ToString();
			xmlAst.child.Add(p);

			p = new xElement();
			p.tag = "AstName";
			p.content = AstName;
			xmlAst.child.Add(p);

			// (optional)
			if(AstClass != string.Empty)
			{
				p = new xElement();
				p.tag = "AstClass";
				p.content = AstClass;
				xmlAst.child.Add(p);
			}

			p = new xElement();
			p.tag = "AstMultiple";
			// AstMultiple is always written, even when false.
			p.content = AstMultiple==true ? "1":"0";
			xmlAst.child.Add(p);

			// (optional)
			if(AstMag != null)
			{
				p = new xElement();
				p.tag = "AstMag";
				p.content = ((double)AstMag).ToString("0.00");
				xmlAst.child.Add(p);
			}

			// (optional)
			if(AstDiamKM != null)
			{
				p = new xElement();
				p.tag = "AstDiamKM";
				p.content = ((double)AstDiamKM).ToString("0.0");
				xmlAst.child.Add(p);
			}

			// (optional)
			if(AstDiamMas != null)
			{
				p = new xElement();
				p.tag = "AstDiamMas";
				p.content = ((double)AstDiamMas).ToString("0.0");
				xmlAst.child.Add(p);
			}

			// (optional)
			if(AstOffsetRA != null)
			{
				p = new xElement();
				p.tag = "AstOffsetRA";
				p.content = ((double)AstOffsetRA).ToString("0.00");
				xmlAst.child.Add(p);
			}

			// (optional)
			if(AstOffsetDE != null)
			{
				p = new xElement();
				p.tag = "AstOffsetDE";
				p.content = ((double)AstOffsetDE).ToString("0.00");
				xmlAst.child.Add(p);
			}

			// (optional)
			if(AstOrbit != null)
			{
                xElement xmlKep = new xElement();
				xmlKep.tag = "OrbitKepler";
				// The orbit's own number is written only when it is zero or more. Its name is
				// written only when it is not empty, and then trimmed.
				if(AstOrbit.AstNumber >= 0)
				{
					p = new xElement();
					p.tag = "AstNum";
					// G17 writes 17 significant digits, enough for any double to read back
					// unchanged, so the orbital elements survive a save exactly.
					p.content = AstOrbit.AstNumber.ToString("G17");
					xmlKep.child.Add(p);
				}
				if(AstOrbit.AstName != string.Empty)						
				{
					p = new xElement();
					p.tag = "AstName";
					p.content = AstOrbit.AstName.Trim();
					xmlKep.child.Add(p);
				}
				p = new xElement();
				p.tag = "MA";
				p.content = AstOrbit.MA.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "ArgP";
				p.content = AstOrbit.ArgP.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "LongN";
				p.content = AstOrbit.LongN.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "Inc";
				p.content = AstOrbit.Inc.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "Ecc";
				p.content = AstOrbit.Ecc.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "Semi";
				p.content = AstOrbit.Semi.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "PD";
				p.content = AstOrbit.PD.ToString("G17");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "MagH";
				// Magnitude parameters keep three decimals, and exact midpoints round to the even
				// digit.
				p.content = (Math.Round(AstOrbit.MagH,3,MidpointRounding.ToEven)).ToString("0.000");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "MagG";
				p.content = (Math.Round(AstOrbit.MagG,3,MidpointRounding.ToEven)).ToString("0.000");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "EpochMJD";
				p.content = Math.Round(AstOrbit.EpochMJD,8).ToString("0.00000000");
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "Equinox";
				// Equinox keeps four decimals. On load, SetPropKepler falls back to 2000 when this
				// element is absent.
				p.content = (Math.Round(AstOrbit.Equinox,4,MidpointRounding.ToEven)).ToString("0.0000");
				xmlKep.child.Add(p);

				// Each orbit sigma is written only when it is not null, so an unknown sigma stays
				// unknown after a reload.
				if(AstOrbit.SigMajor != null)
				{
					p = new xElement();
					p.tag = "SigMajor";
					p.content = (Math.Round((double)AstOrbit.SigMajor,3,MidpointRounding.ToEven)).ToString("0.000");
					xmlKep.child.Add(p);
				}

				if(AstOrbit.SigMinor != null)
				{
					p = new xElement();
					p.tag = "SigMinor";
					p.content = (Math.Round((double)AstOrbit.SigMinor,3,MidpointRounding.ToEven)).ToString("0.000");
					xmlKep.child.Add(p);
				}

				if(AstOrbit.SigPA != null)
				{
					p = new xElement();
					p.tag = "SigPA";
					p.content = (Math.Round((double)AstOrbit.SigPA,1,MidpointRounding.ToEven)).ToString("0.0");
					xmlKep.child.Add(p);
				}

				p = new xElement();
				p.tag = "FitDate";
				p.content = AstOrbit.FitDate.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "ObsUsed";
				p.content = AstOrbit.ObsUsed.ToString();
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "ObsRejected";
				p.content = AstOrbit.ObsRejected.ToString();
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "ObsFirst";
				p.content = AstOrbit.ObsFirst.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "ObsLast";
				p.content = AstOrbit.ObsLast.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "FitSource";
				p.content = AstOrbit.FitSource;
				xmlKep.child.Add(p);

				p = new xElement();
				p.tag = "ObsSource";
				p.content = AstOrbit.ObsSource;
				xmlKep.child.Add(p);

				// FitDir follows the same base-directory rule as the event paths, with its own
				// error text.
				if(AstOrbit.FitDir != "")
				{
					p = new xElement();
					p.tag = "FitDir";
					p.content = AstOrbit.FitDir;
					if(p.content.Length < strBaseDir.Length)
					{
						ArgumentException ex;
						ex = new ArgumentException("AstOrbit.FitDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
						throw(ex);
					}
					if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
					{
						ArgumentException ex;
						ex = new ArgumentException("AstOrbit.FitDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
						throw(ex);
					}

					// cut directory down to not include base path
					if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
					{
						p.content = p.content.Substring(strBaseDir.Length+1);
					}
					xmlKep.child.Add(p);
				}

				if(AstOrbit.Comments != "")
				{
					p = new xElement();
					p.tag = "Comments";
					p.content = AstOrbit.Comments;
					xmlKep.child.Add(p);
				}

				xmlAst.child.Add(xmlKep);
			}

			xmlEvent.child.Add(xmlAst);

			// Star Section
            xElement xmlStar = new xElement();
			xmlStar.tag = "Star";

			p = new xElement();
			p.tag = "StarName";
			p.content = this.StarName;
			xmlStar.child.Add(p);

			// (optional)
			if(this.StarAltName != "")
			{
				p = new xElement();
				p.tag = "StarAltName";
				p.content = this.StarAltName;
				xmlStar.child.Add(p);
			}

			p = new xElement();
			p.tag = "StarConst";
			p.content = this.StarConst;
			xmlStar.child.Add(p);

			p = new xElement();
			p.tag = "StarVMag";
			// V magnitude is always written, rounded to two decimals.
			p.content = ((double)Math.Round(this.StarVMag,2,MidpointRounding.ToEven)).ToString("0.00");
			xmlStar.child.Add(p);

			// (optional)
			if(this.StarBMag != null)
			{
				p = new xElement();
				p.tag = "StarBMag";
				p.content = ((double)Math.Round((double)this.StarBMag,2,MidpointRounding.ToEven)).ToString("0.00");
				xmlStar.child.Add(p);
			}

			// (optional)
			if(this.StarDiamMas != null)
			{
				p = new xElement();
				p.tag = "StarDiamMas";
				p.content = ((double)Math.Round((double)this.StarDiamMas,1,MidpointRounding.ToEven)).ToString("0.0");
				xmlStar.child.Add(p);
			}

			// (optional)
			if(this.RA != null)
			{
				p = new xElement();
				p.tag = "RA";
				// Star coordinates keep 10 decimals of a degree, far below the milliarcsecond
				// errors stored next to them.
				p.content = ((double)Math.Round((double)this.RA,10,MidpointRounding.ToEven)).ToString("0.0000000000");
				xmlStar.child.Add(p);
			}
			// (optional)
			if(this.DE != null)
			{
				p = new xElement();
				p.tag = "DE";
				p.content = ((double)Math.Round((double)this.DE,10,MidpointRounding.ToEven)).ToString("0.0000000000");
				xmlStar.child.Add(p);
			}
			// (optional)
			if(this.eRA != null)
			{
				p = new xElement();
				p.tag = "eRA";
				p.content = ((double)Math.Round((double)this.eRA,1,MidpointRounding.ToEven)).ToString("0.0");
				xmlStar.child.Add(p);
			}
			// (optional)
			if(this.eDE != null)
			{
				p = new xElement();
				p.tag = "eDE";
				p.content = ((double)Math.Round((double)this.eDE,1,MidpointRounding.ToEven)).ToString("0.0");
				xmlStar.child.Add(p);
			}


			p = new xElement();
			p.tag = "blnMultiple";
			p.content = this.blnMultiple==true ? "1":"0";
			xmlStar.child.Add(p);

			p = new xElement();
			p.tag = "blnClose";
			p.content = this.blnClose==true ? "1":"0";
			xmlStar.child.Add(p);

			// (optional)
			if(this.CompVMag != null)
			{
				p = new xElement();
				p.tag = "CompVMag";
				// The companion magnitude uses the default rounding with two decimals, unlike the
				// midpoint-to-even rounding of the star magnitudes.
				p.content = ((double)Math.Round((double)this.CompVMag , 2)).ToString("0.00");
				xmlStar.child.Add(p);
			}

			if(this.fpChartW != "")
			{
				p = new xElement();
				p.tag = "fpChartW";
				p.content = this.fpChartW;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChartW is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChartW is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlStar.child.Add(p);
			}

			if(this.fpChart15 != "")
			{
				p = new xElement();
				p.tag = "fpChart15";
				p.content = this.fpChart15;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart15 is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart15 is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlStar.child.Add(p);
			}

			if(this.fpChart5 != "")
			{
				p = new xElement();
				p.tag = "fpChart5";
				p.content = this.fpChart5;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart5 is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart5 is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlStar.child.Add(p);
			}

			if(this.fpChart2 != "")
			{
				p = new xElement();
				p.tag = "fpChart2";
				p.content = this.fpChart2;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart2 is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart2 is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlStar.child.Add(p);
			}

			if(this.fpChart30m != "")
			{
				p = new xElement();
				p.tag = "fpChart30m";
				p.content = this.fpChart30m;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart30m is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpChart30m is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlStar.child.Add(p);
			}

			if(this.fpCatalogInfo != "")
			{
				p = new xElement();
				p.tag = "fpCatalogInfo";
				p.content = this.fpCatalogInfo;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpCatalogInfo is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex;
					ex = new ArgumentException("fpCatalogInfo is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlStar.child.Add(p);
			}

			p = new xElement();
			p.tag = "StarSource";
			p.content = this.StarSource;
			xmlStar.child.Add(p);

			// (optional)
			if(this.StarPosDate != null)
			{
				p = new xElement();
				p.tag = "StarPosDate";
				// Written with a four-digit year and read back with DateTime.TryParse.
				p.content = ((DateTime)this.StarPosDate).ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlStar.child.Add(p);
			}

			if(this.StarComments != "")
			{
				p = new xElement();
				p.tag = "StarComments";
				p.content = this.StarComments;
				xmlStar.child.Add(p);
			}

			// always store
			p = new xElement();
			p.tag = "IndexStarPos";
			// Always written, even at -1, so the selection survives a reload.
			p.content = this.IndexStarPos.ToString();
			xmlStar.child.Add(p);

			// Saves every custom position plus every position at or before the selected index.
			// With IndexStarPos 2 and entry 4 custom, entries 0, 1, 2 and 4 are saved. The
			// reloaded list keeps entry 2 at index 2.
			for(int ctr=0;ctr<this.lstStarPositions.lstPositions.Count;ctr++)
			{
				// store all custom star definitions, or predict definitions that come before the current index
				if(this.lstStarPositions.lstPositions[ctr].blnCustom || ctr <= this.IndexStarPos )
				{
					p = this.lstStarPositions.lstPositions[ctr].ToXMLe(strBaseDir);
					xmlStar.child.Add(p);
				}
			}
	
			// Star links to subelement StarPositions
            xmlEvent.child.Add(xmlStar);

			// (optional)
			if(blnPath == true)
			{
				// The Path element is written only while blnPath is true, and any failure in it is
				// wrapped with a path prefix.
				try
				{
                    xElement xmlPath = PathToXML(strBaseDir);
					xmlEvent.child.Add(xmlPath);
				}
				catch(Exception exc)
				{
					throw new Exception("Error creating XML element for path data <" + exc.Message + ">");
				}
			}

			// (optional)
			// Satellites section
			if(Satellites != null)
			{
                // A non-null list always produces a Satellites element, even when empty. A null
                // list produces none.
                xElement xmlSatellites = new xElement();
				xmlSatellites.tag = "Satellites";
				xElement xmlSatellite;
				foreach(Satellite sat in Satellites)
				{
					try
					{
						// Each satellite writes itself against the same base directory, and its
						// errors are wrapped with a satellite prefix.
						xmlSatellite = sat.ToXMLe(strBaseDir);
					}
					catch(Exception exc)
					{
						throw new Exception("Error creating XML for Satellite <" + exc.Message + ">");
					}
					xmlSatellites.child.Add(xmlSatellite);
				}
				xmlEvent.child.Add(xmlSatellites);
			}

			return xmlEvent;
		}

		/// <summary>
		/// Method to add path data to the xml element
		/// </summary>
		/// <param name="strBaseDir">Base of all folders (intended to be Event folder)</param>
		/// <returns>xElement holding data</returns>
        internal xElement PathToXML(string strBaseDir)
        {
            // Path section
            xElement xmlPath = new xElement();
            // Builds the Path element, which is written only when ToXMLe sees blnPath true. The
            // event HTML and details paths and the path comments are also stored inside it.
            xmlPath.tag = "Path";
			xElement p;
            p = new xElement();
			p.tag = "PathDate";
			p.content = PathDate.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
			xmlPath.child.Add(p);

			p = new xElement();
			p.tag = "PathDir";
			p.content = PathDir;
			// An empty PathDir is shorter than any non-empty base and throws here, so a saved path
			// always has a directory under the base.
			if(p.content.Length < strBaseDir.Length)
			{
				ArgumentException ex = new ArgumentException("PathDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
				throw(ex);
			}
			if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
			{
				ArgumentException ex = new ArgumentException("PathDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
				throw(ex);
			}

			// cut directory down to not include base path
			if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
			{
				p.content = p.content.Substring(strBaseDir.Length+1);
			}
            xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "Visibility";
			p.content = Visibility;
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "ORank";
			// Rank and most uncertainty figures keep four decimals, and position angles keep one.
			p.content = Math.Round(ORank , 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathWidthKM";
			p.content = Math.Round(PathWidthKM, 1).ToString("0.0");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigWidth";
			p.content = Math.Round(PathSigWidth, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigMajor";
			p.content = Math.Round(PathSigMajor, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigMinor";
			p.content = Math.Round(PathSigMinor, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigPA";
			p.content = Math.Round(PathSigPA, 1).ToString("0.0");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigTime";
			p.content = Math.Round(PathSigTime, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigRA";
			p.content = Math.Round(PathSigRA, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "PathSigDE";
			p.content = Math.Round(PathSigDE, 4).ToString("0.0000");
			xmlPath.child.Add(p);

			// Maximum star altitude and the three Miriade values are optional and appear only when
			// not null.
			if(MaxStarAlt != null)
			{
				p = new xElement();
				p.tag = "MaxStarAlt";
				p.content = Math.Round((double)MaxStarAlt, 1).ToString("0.0");
				xmlPath.child.Add(p);
			}

			if(PathMiriadeErrMajor != null)
			{
				p = new xElement();
				p.tag = "PathMiriadeErrMajor";
				p.content = Math.Round((double)PathMiriadeErrMajor, 4).ToString("0.0000");
				xmlPath.child.Add(p);
			}

			if(PathMiriadeErrMinor != null)
			{
				p = new xElement();
				p.tag = "PathMiriadeErrMinor";
				p.content = Math.Round((double)PathMiriadeErrMinor, 4).ToString("0.0000");
				xmlPath.child.Add(p);
			}

			if(PathMiriadeErrPA != null)
			{
				p = new xElement();
				p.tag = "PathMiriadeErrPA";
				p.content = Math.Round((double)PathMiriadeErrPA, 4).ToString("0.0000");
				xmlPath.child.Add(p);
			}

            p = new xElement();
			p.tag = "AutoPathSigWidth";
			p.content = Math.Round(AutoPathSigWidth, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "AutoPathSigMajor";
			p.content = Math.Round(AutoPathSigMajor, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "AutoPathSigMinor";
			p.content = Math.Round(AutoPathSigMinor, 4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "AutoPathSigPA";
			p.content = Math.Round(AutoPathSigPA, 1).ToString("0.0");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "dRA";
			p.content = Math.Round(dRA,4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "dDE";
			p.content = Math.Round(dDE,4).ToString("0.0000");
			xmlPath.child.Add(p);

            p = new xElement();
			p.tag = "fpOccFile";
			p.content = fpOccFile;
			// fpOccFile is required like PathDir: an empty value with a non-empty base throws.
			if(p.content.Length < strBaseDir.Length)
			{
				ArgumentException ex = new ArgumentException("fpOccFile is not under BaseDirectory for Events <" + strBaseDir + ">.");
				throw(ex);
			}
			if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
			{
				ArgumentException ex = new ArgumentException("fpOccFile is not under BaseDirectory for Events <" + strBaseDir + ">.");
				throw(ex);
			}

			// cut directory down to not include base path
			if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
			{
				p.content = p.content.Substring(strBaseDir.Length+1);
			}
			xmlPath.child.Add(p);

			// The Lat/Long path is optional and checked against the base only when it is not
			// empty.
			if(this.fpLatLong.Length > 0)
			{
				p = new xElement();
				p.tag = "fpLatLong";
				p.content = this.fpLatLong;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex = new ArgumentException("fpLatLong is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex = new ArgumentException("fpLatLong is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlPath.child.Add(p);				
			}

			// (optional)
			if(this.PathStartTime != null )
			{
				p = new xElement();
				p.tag = "PathStartTime";
				p.content = ((DateTime)this.PathStartTime).ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlPath.child.Add(p);
			}

			// (optional)
			if(this.PathEndTime != null)
			{
				p = new xElement();
				p.tag = "PathEndTime";
				p.content = ((DateTime)this.PathEndTime).ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
				xmlPath.child.Add(p);
			}

			// (optional)
			if(this.fpMapSmall != "")
			{
				p = new xElement();
				p.tag = "fpMapSmall";
				p.content = this.fpMapSmall;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex = new ArgumentException("fpMapSmall is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex = new ArgumentException("fpMapSmall is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlPath.child.Add(p);				
			}

			// (optional)
			if(this.fpMapLarge != "")
			{
				p = new xElement();
				p.tag = "fpMapLarge";
				p.content = this.fpMapLarge;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex = new ArgumentException("fpMapLarge is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex = new ArgumentException("fpMapLarge is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlPath.child.Add(p);				
			}

			// (optional)
			if(this.PathMaps != null)
			{
                xElement xmlMap;
				// Each map becomes a Map element. Its Scale is written under the tag Zoom, which
				// SetPropMap reads back into Scale.
				foreach(PathMapInfo mpip in this.PathMaps.Maps)
				{
					xmlMap = new xElement();
					xmlMap.tag = "Map";

					p = new xElement();
					p.tag = "fpImage";
					p.content = mpip.fpImage;
					// Map images follow the same base-directory rule as every other stored path.
					if(p.content.Length < strBaseDir.Length)
					{
						ArgumentException ex = new ArgumentException("fpImage is not under BaseDirectory for Events <" + strBaseDir + ">.");
						throw(ex);
					}
					if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
					{
						ArgumentException ex = new ArgumentException("fpImage is not under BaseDirectory for Events <" + strBaseDir + ">.");
						throw(ex);
					}

					// cut directory down to not include base path
					if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
					{
						p.content = p.content.Substring(strBaseDir.Length+1);
					}
					xmlMap.child.Add(p);				

					p = new xElement();
					p.tag = "Label";
					p.content = mpip.Label;
					xmlMap.child.Add(p);				

					p = new xElement();
					p.tag = "Tag";
					p.content = mpip.Tag;
					xmlMap.child.Add(p);				

					p = new xElement();
					p.tag = "Lat";
					// Map centres keep two decimals, rounding exact midpoints to the even digit.
					p.content = Math.Round((double)mpip.Lat,2,MidpointRounding.ToEven).ToString("0.00");
					xmlMap.child.Add(p);				

					p = new xElement();
					p.tag = "Long";
					p.content = Math.Round((double)mpip.Long,2,MidpointRounding.ToEven).ToString("0.00");
					xmlMap.child.Add(p);				

					p = new xElement();
					p.tag = "Zoom";
					p.content = ((double)mpip.Scale).ToString();
					xmlMap.child.Add(p);				

					xmlPath.child.Add(xmlMap);
				}
			}

			// Updater is always written, even when empty.
			p = new xElement();
			p.tag = "Updater";
			p.content =this.Updater;
			xmlPath.child.Add(p);			

			// event html
			if(this.fpEventHTML != "")
			{
				p = new xElement();
				p.tag = "fpEventHTML";
				p.content = this.fpEventHTML;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex = new ArgumentException("fpEventHTML is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex = new ArgumentException("fpEventHTML is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlPath.child.Add(p);			
			}

			// event details
			if(this.fpEventDetails != "")
			{
				p = new xElement();
				p.tag = "fpEventDetails";
				p.content = this.fpEventDetails;
				if(p.content.Length < strBaseDir.Length)
				{
					ArgumentException ex = new ArgumentException("fpEventDetails is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}
				if(string.Compare(strBaseDir,p.content.Substring(0,strBaseDir.Length),true)!=0)
				{
					ArgumentException ex = new ArgumentException("fpEventDetails is not under BaseDirectory for Events <" + strBaseDir + ">.");
					throw(ex);
				}

				// cut directory down to not include base path
				if(strBaseDir.Length > 0 && p.content.Length > strBaseDir.Length)
				{
					p.content = p.content.Substring(strBaseDir.Length+1);
				}
				xmlPath.child.Add(p);			
			}

			if(this.PathComments != "")
			{
				p = new xElement();
				p.tag = "PathComments";
				p.content = this.PathComments;
				xmlPath.child.Add(p);
			}

            return xmlPath;
        }

		/// <summary>
		/// Method to fill data from xml text object
		/// </summary>
		/// <param name="xmlEvent">XML Event object</param>
		/// <param name="strBaseDir">Base directory for all events</param>
        public void FromXMLe(xElement xmlEvent, string strBaseDir)
        {
            // Only an element tagged Event is accepted.
            if (xmlEvent.tag != "Event")
            {
                ArgumentException ex;
                ex = new ArgumentException("XML object is not an Event.");
                throw (ex);
            }

			// Init runs first, resetting fields to their unset values and dropping EventSaver
			// before any child is read.
			Init();

			// fix ending backslash
			if(strBaseDir.Length > 0)
			{
				// The separator is added back, the reverse of ToXMLe, so base C:\Events plus
				// stored A1\e1 becomes C:\Events\A1\e1.
				if(strBaseDir.EndsWith("\\")==false)
				{
					strBaseDir += "\\";
				}
			}
			this.BaseDir = strBaseDir;

            // An Event element with no children is rejected, whether its child list is null or
            // empty.
            if (xmlEvent.child == null)
            {
                ArgumentException ex;
                ex = new ArgumentException("XML object has no properties for Event.");
                throw (ex);
            }

            if (xmlEvent.child.Count == 0)
            {
                ArgumentException ex;
                ex = new ArgumentException("XML object has no properties for Event.");
                throw (ex);
            }

            // Children are matched by tag in any order, and unknown tags are skipped silently.
            // Values go through the property setters, which mark the event modified while it
            // loads.
            foreach (xElement xmlChild in xmlEvent.child)
            {
                switch (xmlChild.tag)
                {
                    case "EventID":
						long templ;
						// A value that fails to parse throws at once, leaving the event filled
						// only up to that child.
						if(long.TryParse(xmlChild.content,out templ) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for EventID xml content.");
							throw(ex);
						}
						this.EventID = templ;
                        break;
                    case "Priority":
						this.Priority = xmlChild.content;
						break;
                    case "DateCal":
						DateTime tempd;
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for DateCal xml content.");
							throw(ex);
						}
						this.DateCal = tempd;
                        break;
                    case "DateMJD":
						double tempdd;
						if(double.TryParse(xmlChild.content,out tempdd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for DateMJD xml content.");
							throw(ex);
						}
						this.DateMJD = tempdd;
                        break;
                    case "DateAdded":
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for DateAdded xml content.");
							throw(ex);
						}
						this.DateAdded = tempd;
                        break;
                    case "DeltaMag":
						if(double.TryParse(xmlChild.content,out tempdd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for DeltaMag xml content.");
							throw(ex);
						}
                        this.DeltaMag = tempdd;
                        break;
                    case "MaxDuration":
						if(double.TryParse(xmlChild.content,out tempdd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MaxDuration xml content.");
							throw(ex);
						}
                        this.MaxDuration = tempdd;
                        break;
                    case "MoonDist":
						if(double.TryParse(xmlChild.content,out tempdd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MoonDist xml content.");
							throw(ex);
						}
                        this.MoonDist = tempdd;
                        break;
                    case "MoonIllum":
						if(double.TryParse(xmlChild.content,out tempdd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MoonIllum xml content.");
							throw(ex);
						}
                        this.MoonIllum = tempdd;
                        break;
                    case "SunDist":
						if(double.TryParse(xmlChild.content,out tempdd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for SunDist xml content.");
							throw(ex);
						}
                        this.SunDist = tempdd;
                        break;
                    case "Source":
						this.Source = xmlChild.content;
						break;
                    case "Comments":
						this.Comments = xmlChild.content;
						break;
                    case "Status":
						this.Status = xmlChild.content;
						break;
                    case "StateStar":
						this.StateStar = xmlChild.content;
						break;
                    case "StateOrbit":
						this.StateOrbit = xmlChild.content;
						break;
                    case "StatePath":
						this.StatePath = xmlChild.content;
						break;
                    case "Lists":
						this.Lists = xmlChild.content;
						break;
                    case "EventDir":
						// Every stored relative path is turned back into a full path by prefixing
						// the base, which now ends with a separator.
						this.EventDir = strBaseDir + xmlChild.content;
						break;
                    case "blnWebPublish":
						// Only "1" and "0" are accepted, and any other text throws.
						if(xmlChild.content == "1")
							blnWebPublish = true;
						else if(xmlChild.content == "0")
							blnWebPublish = false;
						else
						{
							ArgumentException ex = new ArgumentException("Invalid value for blnWebPublish xml content.");
							throw(ex);
						}
						break;
					case "Asteroid":
						this.SetPropAsteroid(xmlChild,strBaseDir);
						break;
                    case "Star":
						this.SetPropStar(xmlChild,strBaseDir);
                        break;
					// blnPath is set only after the Path element parsed without error, so a
					// failing path leaves it false.
					case "Path":
						this.SetPropPath(xmlChild,strBaseDir);
						this.blnPath = true;
						break;
					case "Satellites":
						this.SetPropSatellites(xmlChild,strBaseDir);
						break;
                }
            }

			// Clearing at the end undoes the flags the setters raised during parsing. It also
			// pushes the clear down to the orbit, star positions, maps and satellites.
			this.blnModified = false;
        }

		/// <summary>
		/// Method to fill Asteroid data from xml text
		/// </summary>
		/// <param name="xmlAst">XML Asteoird object</param>
		/// <param name="strBaseDir">Base path for all events</param>
      private void SetPropAsteroid(xElement xmlAst, string strBaseDir)
      {
			// The tag and a non-empty child list are checked before any value is read.
			if(xmlAst.tag != "Asteroid")
				throw new ArgumentException("XML tag != <Asteroid>.");
			
			if(xmlAst.child.Count == 0)
				throw new ArgumentException("No child elements for Asteroid element.");

			// Children are dispatched by tag in any order, and unknown tags are ignored. A nested
			// OrbitKepler element is handed to SetPropKepler.
			foreach(xElement xmlChild in xmlAst.child)
			{
				switch(xmlChild.tag)
				{
					case "AstNum":
						long templ;
						if(long.TryParse(xmlChild.content,out templ) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstNum xml content.");
							throw(ex);
						}
						this.AstNum = templ;
						break;

					case "AstName":
						this.AstName = xmlChild.content;
						break;

					case "AstClass":
						AstClass = xmlChild.content;
						break;

					case "AstMultiple":
						if(xmlChild.content == "1")
							AstMultiple = true;
						else if(xmlChild.content == "0")
							AstMultiple = false;
						else
							throw new ArgumentException("Invalid value for AstMultiple xml content.");
						break;

					case "AstMag":
						double tempd;
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstMag xml content.");
							throw(ex);
						}
						this.AstMag = tempd;
						break;

					case "AstDiamKM":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstDiamKM xml content.");
							throw(ex);
						}
						this.AstDiamKM = tempd;

						break;

					case "AstDiamMas":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstDiamMas xml content.");
							throw(ex);
						}
						this.AstDiamMas = tempd;
						break;

					case "AstOffsetRA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstOffsetRA xml content.");
							throw(ex);
						}
						this.AstOffsetRA = tempd;
						break;

					case "AstOffsetDE":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstOffsetDE xml content.");
							throw(ex);
						}
						this.AstOffsetDE = tempd;
						break;

					case "OrbitKepler":
						this.SetPropKepler(xmlChild,strBaseDir);
						break;
				}
			}
			// After the loop both name and number must be present. Init left AstNum at -1, so an
			// Asteroid element with no AstNum child fails here.
			if(AstName == null || AstName == string.Empty)
			{
				ArgumentException ex;
				ex = new ArgumentException("Asteroid Name not set in Asteroid Element.");
				throw(ex);
			}
			if(AstNum < 0)
			{
				ArgumentException ex;
				ex = new ArgumentException("Asteroid Number not set in Asteroid Element.");
				throw(ex);
			}
		}

		/// <summary>
		/// Method to fill Kepler Orbit data from xml text
		/// </summary>
		/// <param name="xmlKep">XML Kepler Orbit</param>
		/// <param name="strBaseDir">Base path for all events</param>
       private void SetPropKepler(xElement xmlKep, string strBaseDir)
        {
            // Builds a new orbit and assigns it only after all required elements are found, so a
            // failed parse never replaces the current AstOrbit.
            OrbitKepler ok;
            bool MAfound,ArgPfound,LongNfound,Incfound;
            bool Eccfound,Semifound,PDfound,MagHfound,MagGfound;
			bool EpochMJDfound;
			long templ;
			double tempd;
			DateTime tempdat;

			if(xmlKep.tag != "OrbitKepler")
				throw new ArgumentException("XML tag != <OrbitKepler>.");
			
			if(xmlKep.child.Count == 0)
				throw new ArgumentException("No child elements for OrbitKepler element.");

			MAfound=false;
			ArgPfound=false;
			LongNfound=false;
			Incfound=false;
			Eccfound=false;
			Semifound=false;
			PDfound=false;
			MagGfound=false;
			MagHfound=false;
			EpochMJDfound=false;
			ok = new OrbitKepler();
			// Equinox defaults to 2000 when the element is absent. The sigmas, dates and sources
			// keep the OrbitKepler defaults.
			ok.Equinox = 2000;
			foreach (xElement xmlChild in xmlKep.child)
			{
				switch(xmlChild.tag)
				{
					case "AstNum":
						if(long.TryParse(xmlChild.content,out templ) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AstNum xml content in OrbitKepler.");
							throw(ex);
						}
						ok.AstNumber = templ;
						break;

					case "AstName":
						ok.AstName = xmlChild.content.Trim();
						break;

					case "MA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MA xml content in OrbitKepler.");
							throw(ex);
						}
						ok.MA = tempd;
						MAfound=true;
						break;

					case "ArgP":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for ArgP xml content in OrbitKepler.");
							throw(ex);
						}
						ok.ArgP = tempd;
						ArgPfound=true;
						break;

					case "LongN":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for LongN xml content in OrbitKepler.");
							throw(ex);
						}
						ok.LongN = tempd;
						LongNfound=true;
						break;

					case "Inc":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for Inc xml content in OrbitKepler.");
							throw(ex);
						}
						ok.Inc = tempd;
						Incfound=true;
						break;

					case "Ecc":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for Ecc xml content in OrbitKepler.");
							throw(ex);
						}
						ok.Ecc = tempd;
						Eccfound=true;
						break;

					case "Semi":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for Semi xml content in OrbitKepler.");
							throw(ex);
						}
						ok.Semi = tempd;
						Semifound=true;
						break;

					case "PD":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PD xml content in OrbitKepler.");
							throw(ex);
						}
						ok.PD = tempd;
						PDfound=true;
						break;

					case "MagH":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MagH xml content in OrbitKepler.");
							throw(ex);
						}
						ok.MagH = tempd;
						MagHfound = true;
						break;

					case "MagG":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MagG xml content in OrbitKepler.");
							throw(ex);
						}
						ok.MagG = tempd;
						MagGfound=true;
						break;

					case "EpochMJD":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for EpochMJD xml content in OrbitKepler.");
							throw(ex);
						}
						ok.EpochMJD = tempd;
						EpochMJDfound = true;
						break;

					case "Equinox":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for Equinox xml content in OrbitKepler.");
							throw(ex);
						}
						ok.Equinox = tempd;
					break;

					case "SigMajor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for SigMajor xml content in OrbitKepler.");
							throw(ex);
						}
						ok.SigMajor = tempd;
						break;

					case "SigMinor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for SigMinor xml content in OrbitKepler.");
							throw(ex);
						}
						ok.SigMinor = tempd;
						break;

					case "SigPA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for SigPA xml content in OrbitKepler.");
							throw(ex);
						}
						ok.SigPA = tempd;
						break;

					case "FitDate":
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempdat) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for FitDate xml content.");
							throw(ex);
						}
						ok.FitDate = tempdat;
						break;

					case "FitDir":
						// FitDir is rebuilt from the base plus the stored relative part.
						ok.FitDir = strBaseDir + xmlChild.content;
						break;

					case "ObsUsed":
						if(long.TryParse(xmlChild.content,out templ) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for ObsUsed xml content in OrbitKepler.");
							throw(ex);
						}
						ok.ObsUsed = templ;
						break;

					case "ObsRejected":
						if(long.TryParse(xmlChild.content,out templ) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for ObsRejected xml content in OrbitKepler.");
							throw(ex);
						}
						ok.ObsRejected = templ;
						break;

					case "ObsFirst":
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempdat) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for ObsFirst xml content.");
							throw(ex);
						}
						ok.ObsFirst = tempdat;
						break;

					case "ObsLast":
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempdat) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for ObsLast xml content.");
							throw(ex);
						}
						ok.ObsLast = tempdat;
						break;

					case "FitSource":
						ok.FitSource = xmlChild.content;
						break;

					case "ObsSource":
						ok.ObsSource = xmlChild.content;
						break;

					case "Comments":
						ok.Comments = xmlChild.content;
						break;

				} //switch
			} // for each element
				
			// The listed elements are required, and a missing one throws after the whole element
			// has been read.
			if(MAfound== false || ArgPfound == false || LongNfound == false || Incfound == false ||
				Eccfound == false || Semifound == false || PDfound == false || EpochMJDfound == false || MagGfound == false || MagHfound == false)
			{
				ArgumentException ex;
				ex = new ArgumentException("Minimum orbit parameters are not set in OrbitKepler Element.");
				throw(ex);
			}

			// Assigned through the property, which marks the event modified and points the orbit's
			// oEvent back at this event.
			this.AstOrbit = ok;

			return;
		}

		/// <summary>
		/// Method to fill Satellites data from xml text
		/// </summary>
		/// <param name="xmlSatellites">XML Satellites list</param>
		/// <param name="strBaseDir">Base path for all events</param>
       private void SetPropSatellites(xElement xmlSatellites, string strBaseDir)
       {
			if(xmlSatellites.tag != "Satellites")
				throw new ArgumentException("XML tag != <Satellites>.");

			// A new list replaces any existing one even when the element is empty, so an empty
			// Satellites element loads as an empty list.
			this.Satellites = new List<Satellite>();

			if(xmlSatellites.child.Count == 0)
			{
				// this is allowed
			}
			else
			{
				Satellite sat;
				foreach(xElement xmlChild in xmlSatellites.child)
				{
					// Every child must be a Satellite element, and anything else stops the load.
					if(xmlChild.tag != "Satellite")
						throw new Exception("XML tag != <Satellite>.");
				
					sat = new Satellite();
					try
					{
						// Parse errors are rewrapped as ArgumentException carrying the inner
						// message.
						sat.FromXMLe(xmlChild,strBaseDir);
					}
					catch(Exception exc)
					{
						throw new ArgumentException("Error parsing satellite data from XML <" + exc.Message + ">");
					}
					// The parent link is set after a successful parse, so the satellite can reach
					// this event.
					sat.EventParent=this;
					this.Satellites.Add(sat);
				}
			}
		}

		/// <summary>
		/// Method to fill Star data from xml text
		/// </summary>
		/// <param name="xmlStar">XML Star object</param>
		/// <param name="strBaseDir">Base path for all events</param>
        private void SetPropStar(xElement xmlStar, string strBaseDir)
        {
            double tempd;

			if(xmlStar.tag != "Star")
				throw new ArgumentException("XML tag != <Star>.");
			
			if(xmlStar.child.Count == 0)
				throw new ArgumentException("No child elements for Star element.");

			// Children are dispatched by tag in any order, and unknown tags are ignored.
			foreach(xElement xmlChild in xmlStar.child)
			{
				switch(xmlChild.tag)
				{
					case "StarName":
						StarName = xmlChild.content;
						break;

					case "StarAltName":
						StarAltName = xmlChild.content;
						break;

					case "StarConst":
						StarConst = xmlChild.content;
						break;

					case "StarVMag":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for StarVMag xml content.");
							throw(ex);
						}
						this.StarVMag = tempd;
						break;

					case "StarBMag":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for StarBMag xml content.");
							throw(ex);
						}
						this.StarBMag = tempd;
						break;

					case "StarDiamMas":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for StarDiamMas xml content.");
							throw(ex);
						}
						this.StarDiamMas = tempd;
						break;

					case "blnMultiple":
						if(xmlChild.content == "1")
							blnMultiple = true;
						else if(xmlChild.content == "0")
							blnMultiple = false;
						else
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for blnMultiple xml content.");
							throw(ex);
						}
						break;

					case "blnClose":
						if(xmlChild.content == "1")
							blnClose = true;
						else if(xmlChild.content == "0")
							blnClose = false;
						else
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for blnClose xml content.");
							throw(ex);
						}
						break;

					case "CompVMag":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for CompVMag xml content.");
							throw(ex);
						}
						this.CompVMag = tempd;
						break;

					case "RA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for RA xml content.");
							throw(ex);
						}
						this.RA = tempd;
						break;

					case "DE":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for DE xml content.");
							throw(ex);
						}
						this.DE = tempd;
						break;

					case "eRA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for eRA xml content.");
							throw(ex);
						}
						this.eRA = tempd;
						break;

					case "eDE":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for eDE xml content.");
							throw(ex);
						}
						this.eDE = tempd;
						break;

					case "IndexStarPos":
						int tempi;
						if(int.TryParse(xmlChild.content,out tempi) == false)
						{
							throw new ArgumentException("Invalid number for IndexStarPos.");
						}
						this.IndexStarPos = tempi;
						break;

					// StarPosition elements are appended in document order, so IndexStarPos points
					// at the same entry that was saved.
					case "StarPosition":
						StarPosition spos = new StarPosition();
						try
						{
							spos.FromXMLe(xmlChild,strBaseDir);
						}
						catch(Exception exc)
						{
							ArgumentException ex = new ArgumentException("Error XML StarPropertyelement <" + exc.Message + ">");
							throw ex;
						}
						this.lstStarPositions.Add(spos);
						break;

					case "StarSource":
						StarSource = xmlChild.content;
						break;

					case "StarPosDate":
						DateTime tempd2;
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempd2) == false)
						{
							throw new ArgumentException("Invalid value for StarPosDate xml content.");
						}
						this.StarPosDate = tempd2;
						break;

					case "fpCatalogInfo":
						// Chart and catalog paths are rebuilt from the base plus the stored
						// relative part.
						this.fpCatalogInfo = strBaseDir + xmlChild.content;
						break;

					case "StarComments":
						StarComments = xmlChild.content;
						break;

					case "fpChartW":
						this.fpChartW = strBaseDir + xmlChild.content;
						break;

					case "fpChart15":
						this.fpChart15 = strBaseDir + xmlChild.content;
						break;

					case "fpChart5":
						this.fpChart5 = strBaseDir + xmlChild.content;
						break;

					case "fpChart2":
						this.fpChart2 = strBaseDir + xmlChild.content;
						break;

					case "fpChart30m":
						this.fpChart30m = strBaseDir + xmlChild.content;
						break;
				}
			}

			// A Star element must supply a name, and otherwise loading stops here.
			if(StarName == null || StarName == string.Empty)
			{
				ArgumentException ex;
				ex = new ArgumentException("Star Name not set in Star Element.");
				throw(ex);
			}
		}
		
		/// <summary>
		/// Method to fill Path data from xml text
		/// </summary>
		/// <param name="xmlPath">XML Path object</param>
		/// <param name="strBaseDir">Base path for all events</param>
        internal void SetPropPath(xElement xmlPath, string strBaseDir)
        {
            double tempd;

			if(xmlPath.tag != "Path")
				throw new ArgumentException("XML tag != <Path>.");
			
			if(xmlPath.child.Count == 0)
				throw new ArgumentException("No child elements for Path element.");

			// Children are dispatched by tag in any order. Path file names are rebuilt from the
			// base plus the stored relative part.
			foreach(xElement xmlChild in xmlPath.child)
			{
				switch(xmlChild.tag)
				{
					case "PathDate":
						DateTime tempd2;
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempd2) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathDate xml content.");
							throw(ex);
						}
						this.PathDate = tempd2;
						break;

					case "PathDir":
						this.PathDir = strBaseDir + xmlChild.content;
						break;

					case "fpOccFile":
						this.fpOccFile = strBaseDir + xmlChild.content;
						break;

					case "Updater":
						this.Updater = xmlChild.content;
						break;

					case "Visibility":
						Visibility = xmlChild.content;
						break;

					case "MaxStarAlt":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for MaxStarAlt xml content.");
							throw(ex);
						}
						this.MaxStarAlt = tempd;
						break;

					case "dRA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for dRA xml content.");
							throw(ex);
						}
						this.dRA = tempd;
						break;

					case "dDE":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for dDE xml content.");
							throw(ex);
						}
						this.dDE = tempd;
						break;

					case "ORank":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for ORank xml content.");
							throw(ex);
						}
						this.ORank = tempd;
						break;

					case "PathWidthKM":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathWidthKM xml content.");
							throw(ex);
						}
						this.PathWidthKM = tempd;
						break;

					case "PathSigWidth":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigWidth xml content.");
							throw(ex);
						}
						this.PathSigWidth = tempd;
						break;

					case "PathSigMajor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigMajor xml content.");
							throw(ex);
						}
						this.PathSigMajor = tempd;
						break;

					case "PathSigMinor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigMinor xml content.");
							throw(ex);
						}
						this.PathSigMinor = tempd;
						break;

					case "PathSigPA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigPA xml content.");
							throw(ex);
						}
						this.PathSigPA = tempd;
						break;

					case "PathSigTime":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigTime xml content.");
							throw(ex);
						}
						this.PathSigTime = tempd;
						break;

					case "PathSigRA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigRA xml content.");
							throw(ex);
						}
						this.PathSigRA = tempd;
						break;

					case "PathSigDE":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathSigDE xml content.");
							throw(ex);
						}
						this.PathSigDE = tempd;
						break;

					case "PathMiriadeErrMajor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathMiriadeErrMajor xml content.");
							throw(ex);
						}
						this.PathMiriadeErrMajor = tempd;
						break;

					case "PathMiriadeErrMinor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathMiriadeErrMinor xml content.");
							throw(ex);
						}
						this.PathMiriadeErrMinor = tempd;
						break;

					case "PathMiriadeErrPA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathMiriadeErrPA xml content.");
							throw(ex);
						}
						this.PathMiriadeErrPA = tempd;
						break;

					case "AutoPathSigWidth":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AutoPathSigWidth xml content.");
							throw(ex);
						}
						this.AutoPathSigWidth = tempd;
						break;

					case "AutoPathSigMajor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AutoPathSigMajor xml content.");
							throw(ex);
						}
						this.AutoPathSigMajor = tempd;
						break;

					case "AutoPathSigMinor":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AutoPathSigMinor xml content.");
							throw(ex);
						}
						this.AutoPathSigMinor = tempd;
						break;

					case "AutoPathSigPA":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for AutoPathSigPA xml content.");
							throw(ex);
						}
						this.AutoPathSigPA = tempd;
						break;

					case "fpLatLong":
						this.fpLatLong = strBaseDir + xmlChild.content;
						break;

					case "PathStartTime":
						DateTime tempdt;
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempdt) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathStartTime xml content.");
							throw(ex);
						}
						this.PathStartTime = tempdt;
						break;

					case "PathEndTime":
						if(DateTime.TryParse(xmlChild.content,CultureInfo.InvariantCulture,DateTimeStyles.None,out tempdt) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathEndTime xml content.");
							throw(ex);
						}
						this.PathEndTime = tempdt;
						break;

					case "fpMapSmall":
						this.fpMapSmall = strBaseDir + xmlChild.content;
						break;

					case "fpMapLarge":
						this.fpMapLarge = strBaseDir + xmlChild.content;
						break;

					// Each Map child is handed to SetPropMap, which appends it to PathMaps.
					case "Map":
						SetPropMap(xmlChild,strBaseDir);
						break;

					case "fpEventHTML":
						this.fpEventHTML =strBaseDir + xmlChild.content;
						break;

					case "fpEventDetails":
						this.fpEventDetails =strBaseDir + xmlChild.content;
						break;

					case "PathComments":
						this.PathComments = xmlChild.content;
						break;
				}
			}

			// A Path element must supply both PathDir and fpOccFile, the two values PathToXML
			// always writes.
			if(PathDir == null || PathDir == string.Empty)
			{
				ArgumentException ex;
				ex = new ArgumentException("Path Directory not set in Path Element.");
				throw(ex);
			}
			if(fpOccFile == null || fpOccFile == string.Empty)
			{
				ArgumentException ex;
				ex = new ArgumentException("fpOccFile not set in Path Element.");
				throw(ex);
			}
		}

		/// <summary>
		/// Method to set path Map properties
		/// </summary>
		/// <param name="xmlMap">XML Map object</param>
		/// <param name="strBaseDir">Base path for all events</param>
    	private void SetPropMap(xElement xmlMap, string strBaseDir)
    	{
			double tempd;

			if(xmlMap.tag != "Map")
				throw new ArgumentException("XML tag != <Map>.");
			
			if(xmlMap.child.Count == 0)
				throw new ArgumentException("No child elements for Map element.");

			// Each Map element becomes a new PathMapInfo. The Zoom tag fills Scale.
			PathMapInfo mpn = new PathMapInfo();
			foreach(xElement xmlChild in xmlMap.child)
			{
				switch(xmlChild.tag)
				{
					case "Label":
						mpn.Label = xmlChild.content;
						break;

					case "Lat":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathMap.Lat xml content.");
							throw(ex);
						}
						mpn.Lat = tempd;
						break;

					case "Long":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathMap.Long xml content.");
							throw(ex);
						}
						mpn.Long = tempd;
						break;

					case "Zoom":
						if(double.TryParse(xmlChild.content,out tempd) == false)
						{
							ArgumentException ex;
							ex = new ArgumentException("Invalid value for PathMap.Scale xml content.");
							throw(ex);
						}
						mpn.Scale = tempd;
						break;

					case "Tag":
						mpn.Tag = xmlChild.content;
						break;

					case "fpImage":
						// The image path is rebuilt from the base plus the stored relative part.
						mpn.fpImage = strBaseDir + xmlChild.content;
						break;
				}
			}

			// A map without an image path is rejected.
			if(mpn.fpImage == null || mpn.fpImage == string.Empty)
			{
				ArgumentException ex;
				ex = new ArgumentException("fpImage not set in PathMap Element.");
				throw(ex);
			}

			// The list is created on the first map through the property, which also sets the
			// list's oEvent to this event.
			if(PathMaps == null)
				PathMaps = new PathMapList();

			PathMaps.Add(mpn);
		}

		/// <summary>
		/// If the event has changed, then it needs to save itself.  This method will call the eventsaver object to have the event saved.  On successful
		/// save, the event is marked as unmodified.
		/// </summary>
		public void SaveChanges()
		{
			// With no saver assigned, nothing happens and the modified flag stays as it is.
			if(this.EventSaver != null)
			{
				try
				{
					this.EventSaver(this);
					// Cleared only after the saver returns, so an exception leaves the event
					// marked modified and reaches the caller unchanged.
					this.blnModified = false;
				}
				catch
				{
					throw;
				}
			}
		}
		#endregion
    }
}
