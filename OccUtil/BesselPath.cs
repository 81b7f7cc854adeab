/*
 * Models an occultation shadow's centre in the fundamental plane as a quadratic in hours from
 * closest approach, X = XatMin + dX·T + d2X·T², with the sidereal angle advancing by cMu per hour,
 * and answers geometric questions from that model. PathTimeSpan and EllipseTimeSpan walk the track
 * backward and then forward in fixed steps. At each step they ask IsShadowOnEarth or
 * IsEllipseOnEarth whether the centre or any sampled edge point maps onto the ellipsoid.
 * MinPathDistance finds an observer's time of closest approach by a capped Newton iteration, and
 * DoesEllipseIntersect starts from that result and steps outward to see whether an elliptical edge
 * reaches the observer. Every method reads the fields set once by the constructor and changes none
 * of them.
 */
using System;
using System.Windows.Forms;

namespace OccUtil
{
    /// <summary>
    /// Support for evaluting Bessel Shadow path
    /// </summary>
    public class BesselPath
    {
        //Earth Ellipsoidal parameters
        /// <summary>
        /// Semi-major axis of the Earth in kilometers
        /// </summary>
        public const double cBess_a = 6378.14;

        /// <summary>
        /// Semi-minor axis of the Earth in kilometers
        /// </summary>
        public const double cBess_b = 6356.755;

        /// <summary>
        /// Rate of change of Earth rotation angle.  
        /// </summary>
        public const double cMu = 0.2625161;

        /// <summary>
        /// Provide the ephemeris values for star and Earth.
        /// </summary>
        /// <param name="dteMinApproach">Date & time at center of shadow</param>
        /// <param name="GSTMinApproach">Greenwhich Sidereal Time in Hours at Center</param>
        /// <param name="StarApparentRA">Star Right Ascension (radians)</param>
        /// <param name="StarApparentDE">Star Declination (radians)</param>
        /// <param name="bess_XatMin">Shadow X at closest approach (directions or Earth Radii)</param>
        /// <param name="bess_YatMin">Shadow Y at closest approach (directions or Earth Radii)</param>
        /// <param name="bess_dX">Shadow velocity X-component (directions or Earth Radii per hour)</param>
        /// <param name="bess_dY">Shadow velocity Y-component (directions or Earth Radii per hour)</param>
        /// <param name="bess_d2X">Shadow accelleration X-component (directions or Earth Radii per hour^2)</param>
        /// <param name="bess_d2Y">Shadow accelleration Y-component (directions or Earth Radii per hour^2)</param>
        public BesselPath(
            DateTime dteMinApproach,
            double GSTMinApproach,
            double StarApparentRA, double StarApparentDE,
            double bess_XatMin, double bess_YatMin,
            double bess_dX, double bess_dY,
            double bess_d2X, double bess_d2Y)
        {
            // Stored as given with no checks; every method treats T = 0 as the closest-approach
            // time, so the star position, GST_Mid and the polynomial coefficients must all refer
            // to that same instant.
            RA = StarApparentRA;
            DE = StarApparentDE;
            dteMid = dteMinApproach;
            GST_Mid   = GSTMinApproach;
            XatMin = bess_XatMin;
            YatMin = bess_YatMin;
            dX = bess_dX;
            dY = bess_dY;
            d2X = bess_d2X;
            d2Y = bess_d2Y;
        }

        /// <summary>
        /// Date time at mid-path (in case need it).
        /// </summary>
        public DateTime dteMid;

        /// <summary>
        /// Greenwich Sidereal Time at mid-path.
        /// </summary>
        public double GST_Mid;

        /// <summary>
        /// Right Ascension of Star.
        /// </summary>
        public double RA;

        /// <summary>
        /// Declination of Star.
        /// </summary>
        public double DE;

        /// <summary>
        /// X at closest approach.
        /// </summary>
        public double XatMin;

        /// <summary>
        /// Y at closest approach.
        /// </summary>
        public double YatMin;

        /// <summary>
        /// dX/dt
        /// </summary>
        public double dX;

        /// <summary>
        /// dY/dt
        /// </summary>
        public double dY;

        /// <summary>
        /// d2X/dt2
        /// </summary>
        public double d2X;

        /// <summary>
        /// d2Y/dt2
        /// </summary>
        public double d2Y;

        /// <summary>
        /// Determines the time span during which the path of a circular shadow of a given radius
        /// will be on the Earth.
        /// 
        /// Path is searched forward and backwards in time from the mid-time.
        /// </summary>
        /// <param name="Radius">radius of shadow (in fundamental units, normally in Earth Radii).</param>
        /// <param name="TimeErr">max error time (in hours) for time span computation.</param>
        /// <param name="OnEarth">blnTrue if some part of the path will be on Earth</param>
        /// <param name="StartHrs">Time from dteMid (in hours) when shadow starts to impact on Earth surface.</param>
        /// <param name="EndHrs">Time from dteMid (in hours) when shadow ends the impact on Earth surface.</param>
        public void PathTimeSpan(double Radius, double TimeErr, out bool OnEarth, out double StartHrs, out double EndHrs)
        {
            // Outputs start at false and zero, so a shadow that never touches Earth returns
            // OnEarth false with a zero span and no exception.
            OnEarth = false;
            StartHrs = 0.0;
            EndHrs = 0.0;

            // Convert to radius of Earth in fixed units: typically in Earth Radii)
            double eRadius = Radius / cBess_a;
            double dist;
            double T;
            double X;
            double Y;
            double GST;
            // Set by whichever pass first sees the shadow on Earth; the forward pass reads it to
            // know whether StartHrs is already fixed.
            bool blnStart = false; // True once shadow outside of ellipse is encounted at either beginning or end

            //
            // Find max path time before shadow is entirely off Earth
            //
            T = 0.0;
            // Backward pass over T = 0, -TimeErr, -2·TimeErr and so on. It stops at the first
            // off-Earth sample after an on-Earth one, or once the centre is 1.25 × (1 + eRadius)
            // from the origin; with eRadius 0.1 that limit is 1.375.
            do
            {
                // The sidereal angle grows linearly at cMu per hour of T, and the position uses
                // the same quadratic as every other method in this class.
                GST = GST_Mid + T * cMu;
                X = XatMin + dX * T + d2X * T * T;
                Y = YatMin + dY * T + d2Y * T * T;
                dist = Math.Sqrt(X * X + Y * Y);

                if (IsShadowOnEarth(X, Y, eRadius, GST))
                {
                    OnEarth = true;
                }
                else // Are off earth
                {
                    // An off-Earth sample only counts after an on-Earth one, so leading off-Earth
                    // samples keep the search going. Example: TimeErr 0.01, on Earth from T = 0
                    // down to -0.37 and off at -0.38, gives StartHrs = -0.37.
                    if (OnEarth)
                    {
                        blnStart = true;
                        StartHrs = T + TimeErr; //Backup one step so actually on earth
                    }
                }
                T -= TimeErr; //Go back another step
            } while (!(blnStart | dist >= 1.25 * (1 + eRadius)));

            // Reaching the distance limit while still on Earth leaves no start edge, and this is
            // reported by exception rather than as a partial span.
            if (!blnStart & OnEarth)
            {
                InvalidOperationException ex = new InvalidOperationException("No Start of Event found with range.");
                throw ex;
            }

            //
            // Find end time
            //
            bool blnEnd = false;
            // T = 0 was already tested by the backward pass, so this pass begins one step later.
            // OnEarth is carried over from that pass, so after a backward hit the first off-Earth
            // forward sample closes the span.
            T = TimeErr; //Go one forward so can detect if started on Earth
            do
            {
                GST = GST_Mid + T * cMu;
                X = XatMin + dX * T + d2X * T * T;
                Y = YatMin + dY * T + d2Y * T * T;
                dist = Math.Sqrt(X * X + Y * Y);
                if (IsShadowOnEarth(X, Y, eRadius, GST))
                {
                    OnEarth = true;
                    // Reached only when the backward pass saw no contact, so the first on-Earth
                    // forward sample becomes the start.
                    if (!blnStart)
                    {
                        blnStart = true;
                        StartHrs = T; //Caught possibility that was OnEarth at T=0.0 but not before
                    }
                }
                else // Are off earth
                {
                    if (OnEarth)
                    {
                        blnEnd = true;
                        // Backs up one step to the last on-Earth sample, mirroring how StartHrs is
                        // set.
                        EndHrs = T - TimeErr;
                    }
                }
                T += TimeErr;
            } while (!(blnEnd | dist >= 1.25 * (1 + eRadius)));
        
            // Both flags false means the shadow never reached Earth and the zeroed outputs stand.
            // A start without an end means the forward pass hit the distance limit while still on
            // Earth.
            if(blnStart != blnEnd)
            {
                InvalidOperationException ex = new InvalidOperationException("Unexpected error find time span of event.");
                throw ex;
            }
        }

        /// <summary>
        /// Determine if any part of a circular shadow is on Earth.
        /// 
        /// Approach: evaluate at 5 degree intervals around the edge, plus center.
        /// If any part of this falls on Earth, return True.
        /// </summary>
        /// <param name="CenterX">Center of shadow circle in same units as Earth Radii (typically).</param>
        /// <param name="CenterY">Center of shadow circle in same units as Earth Radii (typically).</param>
        /// <param name="Radius">Radius of shadow circle in same units as Earth Radii (typically).</param>
        /// <param name="GST">Greenwich Mean Sidereal Time (in Hours) at time of shadow path.</param>
        /// <returns>True iff any part of circle intersects the surface of Earth.</returns>
        private bool IsShadowOnEarth(double CenterX, double CenterY, double Radius, double GST)
        {
            double X;
            double Y;
            double theta;
            const double cIncr = 0.08726646259971647; //5 degree end point radius increment
            bool blnOnEarth = false;
            double Lat;
            double Long;

            //use center of shadow first
            Astronomy.Bess_FtoGeodetic(CenterX, CenterY, RA, DE, GST, out blnOnEarth, out Lat, out Long);
            // A centre on Earth answers at once and skips the edge loop.
            if (blnOnEarth) return true;
            
            //Get angle towards Earth from each point (just mindlessly iterate with no optimization)
            theta = Math.Atan2(-CenterY, -CenterX);
            // Angles are measured from +X toward +Y, starting from the direction that points from
            // the shadow centre to the origin, so the edge point nearest the Earth's centre is
            // tested first. The loop covers the full circle in 5 degree steps, about 72 points,
            // and stops as soon as one lands on Earth.
            for (double CurrTheta = 0; CurrTheta < 2.0 * Math.PI & !blnOnEarth; CurrTheta += cIncr)
            {
                X = CenterX + Radius * Math.Cos(theta + CurrTheta);
                Y = CenterY + Radius * Math.Sin(theta + CurrTheta);
                // Only the on-Earth flag is used here; the latitude and longitude are discarded.
                Astronomy.Bess_FtoGeodetic(X, Y, RA, DE, GST, out blnOnEarth, out Lat, out Long);
            }

            // False only when the centre and every sampled edge point miss the surface.
            return blnOnEarth;
        }

        /// <summary>
        /// Determines the time span during which the path of a elliptical shadow of a given radius
        /// will be on the Earth.
        /// 
        /// Path is searched forward and backwards in time from the mid-time.
        /// </summary>
        /// <param name="Major">Semi Major (in fundamental units, normally in Earth Radii).</param>
        /// <param name="Minor">Semi Minor (in fundamental units, normally in Earth Radii).</param>
        /// <param name="PA">Position Angle (in radians, N = 0 .. E = 90 degrees)</param>
        /// <param name="TimeErr">max error time (in hours) for time span computation.</param>
        /// <param name="OnEarth">blnTrue if some part of the path will be on Earth</param>
        /// <param name="StartHrs">Time from dteMid (in hours) when shadow starts to impact on Earth surface.</param>
        /// <param name="EndHrs">Time from dteMid (in hours) when shadow ends the impact on Earth surface.</param>
        public void EllipseTimeSpan(double Major, double Minor, double PA, double TimeErr,
            out bool OnEarth, out double StartHrs, out double EndHrs)
        {
            // Same two-pass search as PathTimeSpan, but it uses the ellipse test and stops at a
            // centre distance of 1.25 × (1 + Major), so Major bounds how far the shadow reaches.
            OnEarth = false;
            StartHrs = 0.0;
            EndHrs = 0.0;

            double dist;
            double T;
            double X;
            double Y;
            double GST;
            // Major is used directly in Earth radii with no division by cBess_a; for example Major
            // 0.05 stops the search beyond a centre distance of 1.3125.
            double ERadius = 1 + Major;
            bool blnStart = false; // True once shadow outside of ellipse is encounted at either beginning or end

            //
            // Find max path time before shadow is entirely off Earth
            //
            T = 0.0;
            do
            {
                GST = GST_Mid + T * cMu;
                X = XatMin + dX * T + d2X * T * T;
                Y = YatMin + dY * T + d2Y * T *  T;
                dist = Math.Sqrt(X * X + Y * Y);

                if (IsEllipseOnEarth(X, Y, Major, Minor, PA, GST))
                {
                    OnEarth = true;
                }
                else // Are off earth
                {
                    // As in PathTimeSpan, StartHrs becomes the last on-Earth sample before the
                    // first off-Earth one.
                    if (OnEarth)
                    {
                        blnStart = true;
                        StartHrs = T + TimeErr; //Backup one step so actually on earth
                    }
                }
                T -= TimeErr; //Go back another step
            } while(!(blnStart | dist >= 1.25 * ERadius));

            // Throws when the backward search reached the stop distance while the shadow was still
            // on Earth.
            if (!blnStart & OnEarth)
            {
                InvalidOperationException ex = new InvalidOperationException("No Start of Event found with range.");
                throw ex;
            }

            //
            // Find end time
            //
            bool blnEnd = false;
            // The forward pass reuses OnEarth from the backward pass, so it closes the span in the
            // same way as in PathTimeSpan.
            T = TimeErr; //Go one forward so can detect if started on Earth
            do
            {
                GST = GST_Mid + T * cMu;
                X = XatMin + dX * T + d2X * T * T;
                Y = YatMin + dY * T + d2Y * T * T;
                dist = Math.Sqrt(X * X + Y * Y);
                if (IsEllipseOnEarth(X, Y, Major, Minor, PA, GST))
                {
                    OnEarth = true;
                    if (!blnStart)
                    {
                        blnStart = true;
                        StartHrs = T; //Caught possibility that was OnEarth at T=0.0 but not before
                    }
                }
                else // Are off earth
                {
                    if (OnEarth)
                    {
                        blnEnd = true;
                        EndHrs = T - TimeErr;
                    }
                }
                T += TimeErr;
            } while(!(blnEnd | dist >= 1.25 * ERadius));
        
            // Both flags false means no contact. Mismatched flags mean a start with no end before
            // the stop distance.
            if(blnStart != blnEnd)
            {
                InvalidOperationException ex = new InvalidOperationException("Unexpected error find time span of event.");
                throw ex;
            }
        }

        /// <summary>
        /// Determine if any part of a elliptical shadow is on Earth.
        /// 
        /// Approach: evaluate at 5 degree intervals around the edge facing the Earth.
        /// If any part of this falls on Earth, return True.
        /// </summary>
        /// <param name="CenterX">Center of shadow ellipse in fundamental units of Earth Radii (typically).</param>
        /// <param name="CenterY">Center of shadow ellipse in fundamental units of Earth Radii (typically).</param>
        /// <param name="Major">Semi Major (in fundamental units, normally in Earth Radii).</param>
        /// <param name="Minor">Semi Minor (in fundamental units, normally in Earth Radii).</param>
        /// <param name="PA">Position Angle (in radians, N = 0 .. E = 90 degrees)</param>
        /// <param name="GST">Greenwich Mean Sidereal Time (in Hours) at time of shadow path.</param>
        /// <returns>True iff any part of ellipse intersects the surface of Earth.</returns>
        public bool IsEllipseOnEarth(double CenterX, double CenterY, double Major, double Minor, double PA, double GST)
        {
            double PathPA;
            double TestPA;
            double X;
            double Y;
            double HalfArc;
            double dist;
            double eRadius;
            bool blnOnEarth = false;
            double Lat;
            double Long;
            const double cHalfArc = 0.08726646259971647; //5 degree Half arc for radius computation
            double MaxRadius = 1.0 + Major;

            //Calculate middle shadow distance
            dist = Math.Sqrt(CenterX * CenterX + CenterY * CenterY);

            //Direction from shadow center towards Earth center
            PathPA = Math.Atan2(CenterX, CenterY);
            // Atan2 with X first gives a position angle measured from +Y toward +X (N = 0, E = 90
            // degrees). Adding pi turns it to point from the shadow centre toward the origin, and
            // it is wrapped by Make2Pi like every angle handed to EllipseRadius in this method.
            PathPA = Trig.Make2Pi(PathPA + System.Math.PI);
            // The returned value is used as the ellipse radius along PathPA, so eRadius is the
            // origin's distance to the edge point on the line toward Earth. Example: centre
            // distance 1.1 and radius 0.05 there give 1.05.
            TestPA = Trig.EllipseRadius(PathPA, Major, Minor, PA);
            eRadius = dist - TestPA;

            // Quick accept: an edge point no farther than this from the origin lies within the
            // polar radius, so no geodetic conversion is needed.
            if (eRadius <= 0.9966471416431749) return true; //Within polar radius of Earth
            // Quick reject when that edge point is farther from the origin than 1 + Major.
            if (eRadius > MaxRadius) return false;

            //The + and - version is because either side of the ellipse may be the closest part
            //at certain heading angles
            for (double dTheta = 0; dTheta < Math.PI / 2.0; dTheta += cHalfArc)
            {
                // Samples the Earth-facing half of the edge at PathPA ± dTheta, with dTheta from 0
                // to under 90 degrees in 5 degree steps; that is up to 36 points, and the first
                // pair is the same point. X uses sin and Y uses cos to match the position-angle
                // convention of PathPA.
                HalfArc = Trig.Make2Pi(PathPA + dTheta);
                TestPA = Trig.EllipseRadius(HalfArc, Major, Minor, PA);
                X = CenterX + TestPA * Math.Sin(HalfArc);
                Y = CenterY + TestPA * Math.Cos(HalfArc);
                // Returns at the first sample that maps onto the surface.
                Astronomy.Bess_FtoGeodetic(X, Y, RA, DE, GST, out blnOnEarth, out Lat, out Long);
                if (blnOnEarth) return true;

                HalfArc = Trig.Make2Pi(PathPA - dTheta);
                TestPA = Trig.EllipseRadius(HalfArc, Major, Minor, PA);
                X = CenterX + TestPA * Math.Sin(HalfArc);
                Y = CenterY + TestPA * Math.Cos(HalfArc);
                Astronomy.Bess_FtoGeodetic(X, Y, RA, DE, GST, out blnOnEarth, out Lat, out Long);
                if (blnOnEarth) return true;
            }

            // Reached only when no sampled point on the Earth-facing half maps onto the surface.
            return false;
        }

        /// <summary>
        /// Determines if an observer is within the elliptical shadow.
        /// </summary>
        /// <param name="ObsLat">Observer geodetic latitude (radians)</param>
        /// <param name="ObsLong">Observer geodetic longitude (radians, East pos, W neg)</param>
        /// <param name="ObsElev">Observer Elevation (meters)</param>
        /// <param name="StartH">Start time for search (hours) center at mid-shadow.</param>
        /// <param name="EndH">End time for search (hours) center at mid-shadow</param>
        /// <param name="CircleRadius">Star diameter in Earth Radii.</param>
        /// <param name="Major">Ellipse Major in Earth Radii.</param>
        /// <param name="Minor">Ellipse Minor in Earth Radii.</param>
        /// <param name="PA">Ellipse Position Angle (radians)</param>
        /// <returns>true if observer is within shadow</returns>
        public bool DoesEllipseIntersect(double ObsLat, double ObsLong, double ObsElev, double StartH, double EndH,
                double CircleRadius, double Major, double Minor, double PA)
        {
            bool blnVisible;
            double T;
            double PD;
            double ObsPA;
            double ShadowPA;
            double ShadowX;
            double ShadowY;
            double GST;

            // Supplies T, the time the shadow centre comes closest, with the distance PD in
            // kilometres and the direction ObsPA. A shadow never above the observer's horizon
            // between StartH and EndH is an immediate miss.
            MinPathDistance(ObsLat, ObsLong, ObsElev, StartH, EndH, out blnVisible, out T, out PD, out ObsPA, out ShadowPA);

            if (!blnVisible)
            {
                return false;
            }

            double VelX, VelY;
            double ObsX, ObsY, ObsZ;
            double TestT;
            double eRadius;
            // Dividing by cBess_a converts kilometres to the Earth-radius units of CircleRadius,
            // Major and Minor.
            double dist_Desired = PD/cBess_a;
            // Taking Major as the largest ellipse radius, the gap dist − eRadius at the closest
            // time is at least dist − Major, so it cannot fall below CircleRadius when dist
            // exceeds CircleRadius + Major.
            if (dist_Desired > CircleRadius + Major)
            {
                return false; //Too far to ever make up ground in this method
            }

            double closest;
            double Step;

            // This is the gap between the observer and the ellipse edge along the observer's
            // direction, and it is negative when the observer is inside the ellipse. Example:
            // distance 0.03, ellipse radius 0.02 and CircleRadius 0.015 give a gap of 0.01, which
            // is a hit.
            eRadius = Trig.EllipseRadius(ObsPA, Major, Minor, PA);
            closest = dist_Desired - eRadius;
            if (closest < CircleRadius)
            {
                return true; // Start out on a hit
            }

            // The velocity is the time derivative of the position quadratic at T. It sets the step
            // size; for example Major 0.02 at a speed of 0.5 Earth radii per hour gives 0.004
            // hours.
            VelX = dX + 2.0 * d2X * T;
            VelY = dY + 2.0 * d2Y * T;
            Step = Major/10/Math.Sqrt(VelX*VelX+VelY*VelY); //Time for the shadow to move a tenth of Major
            
            // PathCurr keeps the gap at T, so each of the two passes restarts from it.
            double PathCurr = closest;
            double PathPrev;
            int CountErr;
            // Two passes, forward then backward in time from T. Each walks on while the gap
            // shrinks or stays equal, since the edge's nearest approach need not coincide with the
            // centre's closest approach.
            for (CountErr = 0; CountErr < 2; CountErr++)
            {
                closest = PathCurr;
                PathPrev = PathCurr;

                TestT = T;
                dist_Desired = PD/cBess_a;
                // A pass ends when the gap grows, or when dist_Desired reaches CircleRadius +
                // Major, which the below-horizon branch forces.
                while (dist_Desired < CircleRadius + Major && closest <= PathPrev)
                {
                    PathPrev = closest;
                    TestT += Step;

                    GST = GST_Mid + TestT * cMu;
                    ShadowX = XatMin + dX * TestT + d2X * TestT * TestT;
                    ShadowY = YatMin + dY * TestT + d2Y * TestT * TestT;
                    // The observer's fundamental-plane coordinates change with GST, so they are
                    // recomputed at every step. An ObsZ below zero ends the pass.
                    Astronomy.Bess_GeodeticToF(ObsLat, ObsLong, ObsElev, RA, DE, GST, out ObsX, out ObsY, out ObsZ);
                    if (ObsZ < 0.0)
                    {
                        dist_Desired = CircleRadius + Major; //Forced exit
                    }
                    else
                    {
                        // The same gap as before the loop, now from the recomputed positions; the
                        // first gap under CircleRadius counts as a hit.
                        dist_Desired = System.Math.Sqrt((ObsY - ShadowY) * (ObsY - ShadowY) + (ObsX - ShadowX) * (ObsX - ShadowX));
                        ObsPA = System.Math.Atan2(ObsX - ShadowX, ObsY - ShadowY); //For a point this *is* PA
                        eRadius = Trig.EllipseRadius(ObsPA, Major, Minor, PA);
                        closest = dist_Desired - eRadius;
                        if (closest < CircleRadius)
                        {
                            return true;
                        }
                    }
                }

                Step = -Step; //Restart at original time, stepping the other way
            }

            // Neither direction brought the edge within CircleRadius of the observer.
            return false;
        }


        /// <summary>
        /// Find the minimum distance from the center of the path for an observer (at the given place).
        /// </summary>
        /// <param name="ObsLat">Geodetic Latitude (radians).</param>
        /// <param name="ObsLong">Geodetic Longitude (radians) East positive</param>
        /// <param name="ObsElev">Geodetic Elevation (above Ellipsoid).</param>
        /// <param name="StartH">Start search (in hours from main event time)</param>
        /// <param name="EndH">End search (in hours from main event time)</param>
        /// <param name="blnVisible">True if shadow is ever above horizon for Observer between StartH and EndH times.</param>
        /// <param name="MinH">Hours from main event for the minimum distance to the event path.</param>
        /// <param name="ObsDistance">Observer minimum distance from center of path (in kilometers)</param>
        /// <param name="ObsPA">Observer position angle (N = 0 .. E = 90deg) from center of path.</param>
        /// <param name="ShadowPA">Shadow position angle (in radians)</param>
        public void MinPathDistance(double ObsLat, double ObsLong, double ObsElev, double StartH, double EndH,
            out bool blnVisible, out double MinH, out double ObsDistance, out double ObsPA, out double ShadowPA)
        {
            // These defaults are returned unchanged when the shadow is above the horizon at none
            // of the three sampled times.
            blnVisible = false;
            MinH = 0.0;
            ObsDistance = 0.0;
            ObsPA = 0.0;
            ShadowPA = 0.0;

            double tanphiprime;
            double rratio; //Elevation in Earth radii
            double TestHour;
            double Hprime;
            // A sentinel larger than any distance in Earth radii, so the first visible sample
            // always replaces it.
            double MinDistance = 1000.0;
            double dist;
            double xdiff;
            double ydiff;
            double ObsX;
            double ObsY;
            double U0;
            double V0;
            double W0;
            double U;
            double V;
            double dU;
            double dV;
            double denom;
            double shift;

            // The star's hour angle at T = 0 for this observer. Longitude is east-positive, so it
            // adds to GST − RA, and each later time adds cMu per hour.
            double GMST = GST_Mid - RA + ObsLong;
            // Metres to kilometres, divided by cBess_a, which is in kilometres.
            rratio = ObsElev / 1000 / cBess_a;
            // The angle atan((b/a)·tan ObsLat). The next two lines combine it with the elevation
            // ratio to place the observer relative to the Earth's centre in Earth radii.
            tanphiprime = Math.Atan2(cBess_b * Math.Tan(ObsLat), cBess_a);
            ObsX = 0.9966471416431749 * Math.Sin(tanphiprime) + rratio * Math.Sin(ObsLat); //rho sin(phi')
            ObsY = Math.Cos(tanphiprime) + rratio * Math.Cos(ObsLat); //rho cos(phi')

            double cosDE = Math.Cos(DE);
            double sinDE = Math.Sin(DE);
            int i;
            bool blnLoop;

            //Verify proper time range before iterations (for sanity of approach)
            if (Math.Abs(EndH - StartH) > 24.0)
            {
                // Spans over 24 hours are rejected; for example StartH −13 and EndH 12 make 25
                // hours.
                ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException(
                    "Duration of search > 24 hrs.");
                throw ex;
            }

            // Three candidate seeds: T = 0, StartH and EndH. Each counts only if W0 > 0, meaning
            // the observer's coordinate toward the star is positive, and the closest visible one
            // seeds the iteration.
            TestHour = 0.0;
            Hprime = GMST + TestHour * cMu;
            // U0, V0 and W0 are the observer's fundamental-plane coordinates at this time, on the
            // same axes as the shadow's X and Y.
            U0 = ObsY * Math.Sin(Hprime);
            V0 = ObsX * cosDE - ObsY * sinDE * Math.Cos(Hprime);
            W0 = ObsX * sinDE + ObsY * cosDE * Math.Cos(Hprime);
            if (W0 > 0.0)
            {
                blnVisible = true;
                xdiff = XatMin + dX * TestHour + d2X * TestHour * TestHour - U0;
                ydiff = YatMin + dY * TestHour + d2Y * TestHour * TestHour - V0;
                MinDistance = Math.Sqrt(xdiff * xdiff + ydiff * ydiff);
                MinH = TestHour;
            }

            TestHour = StartH;
            Hprime = GMST + TestHour * cMu;
            U0 = ObsY * Math.Sin(Hprime);
            V0 = ObsX * cosDE - ObsY * sinDE * Math.Cos(Hprime);
            W0 = ObsX * sinDE + ObsY * cosDE * Math.Cos(Hprime);
            if (W0 > 0.0)
            {
                blnVisible = true;
                xdiff = XatMin + dX * TestHour + d2X * TestHour * TestHour - U0;
                ydiff = YatMin + dY * TestHour + d2Y * TestHour * TestHour - V0;
                dist = Math.Sqrt(xdiff * xdiff + ydiff * ydiff);
                if (dist < MinDistance)
                {
                    MinH = TestHour;
                    MinDistance = dist;
                }
            }

            TestHour = EndH;
            Hprime = GMST + TestHour * cMu;
            U0 = ObsY * Math.Sin(Hprime);
            V0 = ObsX * cosDE - ObsY * sinDE * Math.Cos(Hprime);
            W0 = ObsX * sinDE + ObsY * cosDE * Math.Cos(Hprime);
            if (W0 > 0.0)
            {
                blnVisible = true;
                xdiff = XatMin + dX * TestHour + d2X * TestHour * TestHour - U0;
                ydiff = YatMin + dY * TestHour + d2Y * TestHour * TestHour - V0;
                dist = Math.Sqrt(xdiff * xdiff + ydiff * ydiff);
                if (dist < MinDistance)
                {
                    MinH = TestHour;
                    MinDistance = dist;
                }
            }

            // With no visible seed, returns the zeroed outputs and blnVisible false.
            if (!blnVisible) return;

            //Newton's method iterations to zero of d(dist^2)/dt
            TestHour = MinH;
            // Newton iteration on the squared distance. With U and V as the shadow-minus-observer
            // offsets, it seeks the zero of U·dU + V·dV by stepping shift = (U·dU + V·dV)/(dU² +
            // dV²), which drops the second-derivative terms.
            i = 0;
            blnLoop = false;
            do
            {
                Hprime = GMST + TestHour * cMu;
                U = XatMin + dX * TestHour + d2X * TestHour * TestHour - ObsY * Math.Sin(Hprime);
                V = YatMin + dY * TestHour + d2Y * TestHour * TestHour - ObsX * cosDE + ObsY * Math.Cos(Hprime) * sinDE;
                // dU and dV are the derivatives of U and V, including the observer's rotation
                // through cMu.
                dU = dX + 2.0 * d2X * TestHour - cMu * ObsY * Math.Cos(Hprime);
                dV = dY + 2.0 * d2Y * TestHour - cMu * ObsY * Math.Sin(Hprime) * sinDE;
                denom = dU * dU + dV * dV;
                shift = (U * dU + V * dV)/denom; // instead of cos/sin stuff
                // Steps are capped at one hour either way: a raw shift of 3.2 becomes 1, while
                // −0.4 stays −0.4.
                if (Math.Abs(shift) > 1.0)
                {
                    shift = Math.Sign(shift);
                }
                i++;
                // Converged once a step is under 0.0001 hours; more than 30 iterations ends the
                // loop and leads to the exception below.
                if (Math.Abs(shift) < 0.0001) blnLoop = true;
                else TestHour -= shift;
                if (i > 30)
                {
                    break;
                }
            } while (!blnLoop);
            // Non-convergence is reported as an exception rather than as a best guess.
            if (!blnLoop)
            {
                System.InvalidOperationException err = new InvalidOperationException("No convergence to min path distance.");
                throw err; 
            }

            W0 = ObsX * sinDE + ObsY * cosDE * Math.Cos(Hprime);
            if (W0 <= 0.0)  //Shadow *center* is off Earth.
            {
                while (Math.Abs(TestHour - MinH) > 0.0001)
                {
                    double MidHour = (TestHour + MinH)/2.0;
                    Hprime = GMST + MidHour*cMu;
                    W0 = ObsX * sinDE + ObsY * cosDE * Math.Cos(Hprime);
                    if (W0 <= 0.0)
                    {
                        TestHour = MidHour;
                    }
                    else
                    {
                        MinH = MidHour;
                    }
                }
            }

            // Final outputs are taken at TestHour. ObsDistance converts Earth radii to kilometres
            // through cBess_a, and both angles use Atan2 with the X component first, giving
            // position angles from +Y toward +X.
            MinH = TestHour;
            Hprime = GMST + TestHour*cMu;
            U = XatMin + dX * TestHour + d2X * TestHour * TestHour - ObsY * Math.Sin(Hprime);
            V = YatMin + dY * TestHour + d2Y * TestHour * TestHour - ObsX * cosDE + ObsY * Math.Cos(Hprime) * sinDE;
            ObsDistance = Math.Sqrt(U * U + V * V) * cBess_a; //Convert to kilometers
            ObsPA = Math.Atan2(U, V);
            // ShadowPA is the direction of the velocity, the derivative of the position quadratic,
            // at the found time.
            ShadowPA = Math.Atan2(dX + 2.0 * d2X * TestHour, dY + 2.0 * d2Y * TestHour);
        }

        /// <summary>
        /// Find the minimum path distance for a given focal plane (xHat, yHat) point.
        /// </summary>
        /// <param name="GuessH">Initial guess at time in hours of minimum (Start by try center of path).</param>
        /// <param name="MinH">Time in hours at minimum distance to point.</param>
        /// <param name="pX">focal plane (xHat, yHat) point in same units as global shadow (Earth radii typically).</param>
        /// <param name="pY">focal plane (xHat, yHat) point in same units as global shadow (Earth radii typically).</param>
        /// <param name="MinX">Global x, y position of minimum distance.</param>
        /// <param name="MinY">Global x, y position of minimum distance.</param>
        public void MinFPDistance(double pX, double pY, double GuessH, out double MinH, out double MinX, out double MinY)
        {
            // Same capped Newton iteration as MinPathDistance, but against a fixed
            // fundamental-plane point, so dU and dV have no rotation term. It throws after more
            // than 30 iterations without a step under 0.0001 hours.
            double TestHour = GuessH;
            double U;
            double V;
            double dU;
            double dV;
            double denom;
            double shift;
            int i = 0;
            bool blnLoop = false;
            do
            {
                U = XatMin + dX * TestHour + d2X * TestHour * TestHour - pX;
                V = YatMin + dY * TestHour + d2Y * TestHour * TestHour - pY;
                dU = dX + 2.0 * d2X * TestHour;
                dV = dY + 2.0 * d2Y * TestHour;
                denom = dU * dU + dV * dV;
                shift = (U * dU + V * dV)/denom; // instead of cos/sin stuff
                if (Math.Abs(shift) > 1.0)
                {
                    shift = Math.Sign(shift);
                }
                i++;
                if (Math.Abs(shift) < 0.0001) blnLoop = true;
                else TestHour -= shift;
                if (i > 30)
                {
                    break;
                }
            } while (!blnLoop);
            if (!blnLoop)
            {
                System.InvalidOperationException err = new InvalidOperationException("No convergence to min path distance.");
                throw err;
            }

            MinH = TestHour;
            // U and V were computed at the final TestHour, so adding the point back recovers the
            // shadow centre at MinH.
            MinX = U + pX;
            MinY = V + pY;
        }
    }
}
