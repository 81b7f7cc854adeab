/*
 * Holds the asteroid values from an event's <Asteroid> element: identity, polynomial motion terms,
 * parallax and its hourly rate, diameter and magnitude. The event parser fills them from twelve
 * fields in the order number, name, dX, dY, d2X, d2Y, d3X, d3Y, parallax, rate, diameter and
 * magnitude. It stores 0.0 for blank motion terms and rejects blank values in the last four
 * fields.
 */
namespace OccUtil
{
    /// <summary>
    /// Holds information about the asteroid for an event.
    /// XML contains:
    ///   <Asteroid>12|Victoria|dX|dY|d2X|d2Y|d3X|d3Y|Plx|dPlx|DiamKM|Mv</Asteroid>
    /// </summary>
    public class OccAstObsAsteroid
    {
        /// <summary>
        /// -1 marks a missing number. ToID leaves it out of the label, while ToPosition prints it
        /// as is.
        /// </summary>
        public long lngNumber; // XML <Asteroid> - asteroid id number
        public string strName; // XML <Asteroid> - asteroid given name

        /// <summary>
        /// Motion rate of asteroid.
        /// </summary>
        /// <remarks>
        /// The subsequent terms are multiplied by larger and larger factors of the
        /// time, t, since epocht, which is often different from the event time.<br />
        /// X=Xo+(dX*t)+(d2X*t^2)+(d3X*t^3)<br />
        /// Y=Yo+(dY*t)+(d2Y*t^2)+(d3Y*t^3)<br />
        /// Z=Zo+(dZ*t)+(d2Z*t^2)<br />
        /// Z is always set to zero for asteroids.
        /// </remarks>
        public double? dX; // How much the X direction moves per hour
        /// <summary>
        /// Second term for motion rate of asteroid.
        /// </summary>
        /// <remarks>
        /// The subsequent terms are multiplied by larger and larger factors of the
        /// time, t, since epocht, which is often different from the event time.<br />
        /// X=Xo+(dX*t)+(d2X*t^2)+(d3X*t^3)<br />
        /// Y=Yo+(dY*t)+(d2Y*t^2)+(d3Y*t^3)<br />
        /// Z=Zo+(dZ*t)+(d2Z*t^2)<br />
        /// Z is always set to zero for asteroids.
        /// </remarks>
        public double? d2X;
        /// <summary>
        /// Third term for motion rate of asteroid.
        /// </summary>
        /// <remarks>
        /// The subsequent terms are multiplied by larger and larger factors of the
        /// time, t, since epocht, which is often different from the event time.<br />
        /// X=Xo+(dX*t)+(d2X*t^2)+(d3X*t^3)<br />
        /// Y=Yo+(dY*t)+(d2Y*t^2)+(d3Y*t^3)<br />
        /// Z=Zo+(dZ*t)+(d2Z*t^2)<br />
        /// Z is always set to zero for asteroids.
        /// </remarks>
        public double? d3X;
        /// <summary>
        /// Motion rate of asteroid.
        /// </summary>
        /// <remarks>
        /// The subsequent terms are multiplied by larger and larger factors of the
        /// time, t, since epocht, which is often different from the event time.<br />
        /// X=Xo+(dX*t)+(d2X*t^2)+(d3X*t^3)<br />
        /// Y=Yo+(dY*t)+(d2Y*t^2)+(d3Y*t^3)<br />
        /// Z=Zo+(dZ*t)+(d2Z*t^2)<br />
        /// Z is always set to zero for asteroids.
        /// </remarks>
        public double? dY;
        /// <summary>
        /// Second term for motion rate of asteroid.
        /// </summary>
        /// <remarks>
        /// The subsequent terms are multiplied by larger and larger factors of the
        /// time, t, since epocht, which is often different from the event time.<br />
        /// X=Xo+(dX*t)+(d2X*t^2)+(d3X*t^3)<br />
        /// Y=Yo+(dY*t)+(d2Y*t^2)+(d3Y*t^3)<br />
        /// Z=Zo+(dZ*t)+(d2Z*t^2)<br />
        /// Z is always set to zero for asteroids.
        /// </remarks>
        public double? d2Y;
        /// <summary>
        /// Third term for motion rate of asteroid.
        /// </summary>
        /// <remarks>
        /// The subsequent terms are multiplied by larger and larger factors of the
        /// time, t, since epocht, which is often different from the event time.<br />
        /// X=Xo+(dX*t)+(d2X*t^2)+(d3X*t^3)<br />
        /// Y=Yo+(dY*t)+(d2Y*t^2)+(d3Y*t^3)<br />
        /// Z=Zo+(dZ*t)+(d2Z*t^2)<br />
        /// Z is always set to zero for asteroids.
        /// </remarks>
        public double? d3Y;

        /// <summary>
        /// ToPosition combines Parallax with dParallax over the hours between event time and
        /// astrometry reference time. Without a rate, the base parallax is printed unchanged.
        /// </summary>
        public double? Parallax; // Parallax in arcsec
        public double? dParallax; // Parallax in arcsec/hr
        /// <summary>
        /// The parser requires a diameter, so this holds a value whenever an &lt;Asteroid&gt;
        /// element was read. ToPosition prints it with default formatting.
        /// </summary>
        public double? DiameterKM; // Asteroid diameter in kilometers
        public double? Mv; // Visual magnitude of asteroid


        /// <summary>
        /// Null the values - internal use only
        /// </summary>
        public void Init()
        {
            // Init sets the number to -1, the same marker the parser uses for a non-numeric
            // number, and the other fields it lists to null.
            lngNumber = -1;
            strName = string.Empty;
            // After a successful parse the motion terms are never null, because blank fields
            // become 0.0. A null term means Init ran without a following parse.
            dX = null;
            d2X = null;
            d3X = null;
            dY = null;
            d2Y = null;
            d3Y = null;
            Parallax = null;
            dParallax = null;
            DiameterKM = null;
            Mv = null;
        }
    }
}
