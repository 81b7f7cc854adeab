/*
 * Holds one set of astrometric coordinates in nullable fields. A value left blank in the XML stays
 * null after Init, and the event's ToPosition writes an empty column for each null.
 */
namespace OccUtil
{
    /// <summary>
    /// Describe a set of astrometric coordinates.
    /// Used for: <Primary> and its child satellite element, and for <MP><Geocentric> and <MP><Barycentric> and for child satellite objects, <Sat <MP><Geocentric> and <MP><Barycentric>
    /// </summary>
    public class OccAstrometricPosition
    {
        public string strIAU; // <MP IAU="">
        public double? X; // <Geocentric x="6.8838194290464208E-003"/> and <Barycentric x="6.8838403795113662E-003" e_x="2.9968418214999332E-006"/>
        public double? Y; // <Geocentric y="0.99986125376980031"/> and <Barycentric y="0.99986125371045641" e_y="6.9061849074274575E-006"/>
        public double? dRACosDec;
        public double? dDec;
        public double? e_RA; // <Barycentric e_X="2.9968418214999332E-006"/>
        public double? e_DE; // <Barycentric e_Y="6.9061849074274575E-006"/>
        public int? NumChords; // <Barycentric numChordsUsed="56"/>
        /// <summary>
        /// The MainBody parser sets this true for any non-blank flag except "0".
        /// </summary>
        public bool? ShapeCentered; // <Barycentric centered="true"/>

        public void Init()
        {
            strIAU = string.Empty;
            X = null;
            Y = null;
            dRACosDec = null;
            dDec = null;
            e_RA = null;
            e_DE = null;
            NumChords = null;
            ShapeCentered = null;
        }
    }
}
