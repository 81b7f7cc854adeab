/*
 * One row of a Horizons observer table, as DecodeEphemeris fills it: the UTC date, the astrometric
 * position in degrees and the 3-sigma error ellipse of that position.
 */
using System;

namespace OccUtil
{
	public class hEphemeris
	{
		public DateTime Date;
		public double Astrometric_RA;
		public double Astrometric_DE;
		public double Major_3sig;
		public double Minor_3sig;
		public double PA_3sig;
	}
}
