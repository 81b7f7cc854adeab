/*
 * Holds the star values read from an event's <Star> element. Init sets text to empty and numbers
 * to null, so a blank XML field reads as missing.
 */
namespace OccUtil
{
    /// <summary>
    /// Contain the <Star> object.
    /// </summary>
    public class OccAstObsStar
    {
        public string strCatalog; // XML CatalogID
        public string strNumber; // XML StarID
        public string strSource; // XML SimpleID
        public string strID;
        /// <summary>
        /// RA and AppRA hold degrees, because the event parser multiplies the hours read from the
        /// XML by 15. DE and AppDE are stored as read.
        /// </summary>
        public double? RA; // Geocentric RA of star at event
        public double? DE; // Geocentric Dec of star at event
        public double? eRA; // Error in star position
        public double? eDE; // Error in star position
        public double? DiamMas; // Diameter of star in milli-arcsec
        /// <summary>
        /// Issues always holds a value after a &lt;Star&gt; element parses, since the parser
        /// rejects a blank or non-integer flag.
        /// </summary>
        public int? Issues; // Flag of issues with star
        public double? AppRA; // Apparent RA at event time
        public double? AppDE; // Apparent Dec at event time
        public double? Mb; // Magnitude b
        public double? Mg; // Magnitude g
        public double? Mr; // Magnitude r
        public string strEPIC_ID; // EPIC ID of the star.

        /// <summary>
        /// Nullify the internals
        /// </summary>
        public void Init()
        {
            strCatalog = string.Empty;
            strNumber = string.Empty;
            strSource = string.Empty;
            strID = string.Empty;
            RA = null;
            DE = null;
            eRA = null;
            eDE = null;
            DiamMas = null;
            Issues = null;
            AppRA = null;
            AppDE = null;
            Mb = null;
            Mg = null;
            Mr = null;
            strEPIC_ID = string.Empty;
        }
    }
}
