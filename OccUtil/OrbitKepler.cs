/*
 * Holds one asteroid's fitted Keplerian elements and fit statistics, tracks whether any of them
 * changed, and converts them to and from an xElement tree. Every property setter compares the new
 * value with the stored one and raises blnModified only on a real change. Setting blnModified true
 * also marks the owning oEvent when one is attached. ToXMLe writes values in fixed formats and
 * skips unset optional ones, and FromXMLe reads the same tags back through the setters, so loaded
 * values that differ from the current ones mark the object modified.
 */
using System;
using System.Globalization;

namespace OccUtil
{
    /// <summary>
    /// Represents an initial Keplerian orbit fit of a body: Planet or Asteroid
    /// </summary>
    public class OrbitKepler
    {
        /// <summary>
        /// Parenting OccEvent for Orbit (if known) (KeplerOrbit is singular)
        /// </summary>
        public OccEvent oEvent;

        /// <summary>
        /// Outside the property, only the constructor writes this field directly, so the setter
        /// calls made there do not leave a new object marked modified.
        /// </summary>
        private bool _blnModified;

        /// <summary>
        /// Asteroid number for use with MPC elements
        /// </summary>
        private long _AstNumber;

        /// <summary>
        /// MPC name of the asteroid.
        /// </summary>
        private string _AstName;

        /// <summary>
        /// Mean anomaly (at epoch, in degrees).
        /// </summary>
        private double _MA;

        /// <summary>
        /// Argument of perihelion in degrees
        /// </summary>
        private double _ArgP;

        /// <summary>
        /// Longitude of ascending node in degrees
        /// </summary>
        private double _LongN;

        /// <summary>
        /// Inclination to the ecliptic in degrees
        /// </summary>
        private double _Inc;

        /// <summary>
        /// eccentricity
        /// </summary>
        private double _Ecc;

        /// <summary>
        /// Semi-major axis
        /// </summary>
        private double _Semi;

        /// <summary>
        /// perihelion distance
        /// </summary>
        private double _PD;

        /// <summary>
        /// Absolute magnitude
        /// </summary>
        private double _MagH;

        /// <summary>
        /// G-slope parameter for the Asteriod
        /// </summary>
        private double _MagG;

        /// <summary>
        /// log10 of heliocentric distance in AU
        /// </summary>
        private double? _LogR;

        /// <summary>
        /// Epoch date of elements (MJD)
        /// </summary>
        private double _EpochMJD;

        /// <summary>
        /// Equinox for the elements
        /// </summary>
        private double _Equinox;

        /// <summary>
        /// Nullable so that absence can be told apart from zero; a null value writes no element to
        /// the XML.
        /// </summary>
        private double? _SigMajor;
        private double? _SigMinor;
        private double? _SigPA;

        /// <summary>
        /// Fit statistics. The three DateTime fields are written as MM/dd/yyyy HH:mm:ss text, so
        /// any sub-second part is dropped.
        /// </summary>
        private DateTime _FitDate;
        private string _FitDir;
        private long _ObsUsed;
        private long _ObsRejected;
        private DateTime _ObsFirst;
        private DateTime _ObsLast;
        private string _FitSource;
        private string _ObsSource;
        private string _Comments;

        /// <summary>
        /// Only transitions have an effect. Setting the current value does nothing, and a change to
        /// true also sets oEvent.blnModified when oEvent is attached. A change to false is not
        /// passed on, so clearing this flag leaves the event marked.
        /// </summary>
        public bool blnModified
        {
            get
            {
                return _blnModified;
            }
            set
            {
                if (_blnModified == value)
                {
                }
                else
                {
                    _blnModified = value;
                    if (value)
                    {
                        // oEvent is a public field that callers attach; while it is null the
                        // change stays local.
                        if (oEvent != null)
                        {
                            oEvent.blnModified = true;
                        }
                    }
                }
            }
        }

        public long AstNumber
        {
            get
            {
                return _AstNumber;
            }

            set
            {
                // Compares before assigning so only real changes raise the flag; the other setters
                // follow the same pattern.
                if (_AstNumber != value) blnModified = true;
                _AstNumber = value;
            }
        }

        public string AstName
        {
            get
            {
                return _AstName;
            }

            set
            {
                // String != compares content, not references, so assigning an equal string does
                // not mark the object; null and empty count as different values.
                if (_AstName != value) blnModified = true;
                _AstName = value;
            }
        }

        public double MA
        {
            get
            {
                return _MA;
            }

            set
            {
                // Exact floating-point comparison: any difference, even one from rounding in a
                // round trip, counts as a change.
                if (_MA != value) blnModified = true;
                _MA = value;
            }
        }

        public double ArgP
        {
            get
            {
                return _ArgP;
            }

            set
            {
                if (_ArgP != value) blnModified = true;
                _ArgP = value;
            }
        }

        public double LongN
        {
            get
            {
                return _LongN;
            }

            set
            {
                if (_LongN != value) blnModified = true;
                _LongN = value;
            }
        }

        public double Inc
        {
            get
            {
                return _Inc;
            }

            set
            {
                if (_Inc != value) blnModified = true;
                _Inc = value;
            }
        }

        public double Ecc
        {
            get
            {
                return _Ecc;
            }

            set
            {
                if (_Ecc != value) blnModified = true;
                _Ecc = value;
            }
        }

        public double Semi
        {
            get
            {
                return _Semi;
            }

            set
            {
                if (_Semi != value) blnModified = true;
                _Semi = value;
            }
        }

        public double PD
        {
            get
            {
                return _PD;
            }

            set
            {
                if (_PD != value) blnModified = true;
                _PD = value;
            }
        }

        public double MagH
        {
            get
            {
                return _MagH;
            }

            set
            {
                if (_MagH != value) blnModified = true;
                _MagH = value;
            }
        }

        public double MagG
        {
            get
            {
                return _MagG;
            }

            set
            {
                // As with MA, the raw double is compared, so a value re-read at three decimals can
                // differ from the stored one and mark the object.
                if (_MagG != value) blnModified = true;
                _MagG = value;
            }
        }

        public double? LogR
        {
            get
            {
                return _LogR;
            }

            set
            {
                // Lifted comparison on double?: null against null counts as equal, and null
                // against any number counts as a change.
                if (_LogR != value) blnModified = true;
                _LogR = value;
            }
        }

        public double EpochMJD
        {
            get
            {
                return _EpochMJD;
            }

            set
            {
                if (_EpochMJD != value) blnModified = true;
                _EpochMJD = value;
            }
        }

        public double Equinox
        {
            get
            {
                return _Equinox;
            }

            set
            {
                // Assigning the same equinox leaves the modified flag untouched.
                if (_Equinox != value) blnModified = true;
                _Equinox = value;
            }
        }

        public double? SigMajor
        {
            get
            {
                return _SigMajor;
            }

            set
            {
                // Same nullable rule as LogR: moving between null and a number marks the object
                // modified.
                if (_SigMajor != value) blnModified = true;
                _SigMajor = value;
            }
        }

        public double? SigMinor
        {
            get
            {
                return _SigMinor;
            }

            set
            {
                if (_SigMinor != value) blnModified = true;
                _SigMinor = value;
            }
        }

        public double? SigPA
        {
            get
            {
                return _SigPA;
            }

            set
            {
                if (_SigPA != value) blnModified = true;
                _SigPA = value;
            }
        }

        public DateTime FitDate
        {
            get
            {
                return _FitDate;
            }

            set
            {
                // DateTime equality compares ticks only, so a value that differs only in Kind is
                // not counted as a change.
                if (_FitDate != value) blnModified = true;
                _FitDate = value;
            }
        }

        public string FitDir
        {
            get
            {
                return _FitDir;
            }

            set
            {
                // Holds a full path in memory; ToXMLe shortens it against a base directory and
                // FromXMLe rebuilds it.
                if (_FitDir != value) blnModified = true;
                _FitDir = value;
            }
        }

        public long ObsUsed
        {
            get
            {
                return _ObsUsed;
            }

            set
            {
                // Counts are compared as integers, so writing back the same count after a reload
                // does not mark the object.
                if (_ObsUsed != value) blnModified = true;
                _ObsUsed = value;
            }
        }

        public long ObsRejected
        {
            get
            {
                return _ObsRejected;
            }

            set
            {
                if (_ObsRejected != value) blnModified = true;
                _ObsRejected = value;
            }
        }

        public DateTime ObsFirst
        {
            get
            {
                return _ObsFirst;
            }

            set
            {
                // Same DateTime rule as FitDate applies to both observation bounds.
                if (_ObsFirst != value) blnModified = true;
                _ObsFirst = value;
            }
        }

        public DateTime ObsLast
        {
            get
            {
                return _ObsLast;
            }

            set
            {
                if (_ObsLast != value) blnModified = true;
                _ObsLast = value;
            }
        }

        public string FitSource
        {
            get
            {
                return _FitSource;
            }

            set
            {
                // Free text compared by content, like AstName.
                if (_FitSource != value) blnModified = true;
                _FitSource = value;
            }
        }

        public string ObsSource
        {
            get
            {
                return _ObsSource;
            }

            set
            {
                if (_ObsSource != value) blnModified = true;
                _ObsSource = value;
            }
        }

        public string Comments
        {
            get
            {
                return _Comments;
            }

            set
            {
                // Stored untrimmed; ToXMLe writes it only when it is not blank after trimming.
                if (_Comments != value) blnModified = true;
                _Comments = value;
            }
        }

        /// <summary>
        /// Orbit reduced from obseravtions for a specified Solar System body (Planet or Asteriod).
        /// </summary>
        public OrbitKepler()
        {
            //Set some nonexistent values based on 'required' schema
            AstNumber = -1;
            // Empty strings rather than null, because ToXMLe calls Trim on FitDir and Comments and
            // Trim on a null string would throw.
            AstName = string.Empty;
            FitDir = string.Empty;
            FitSource = string.Empty;
            ObsSource = string.Empty;
            Comments = string.Empty;


            // Null here makes ToXMLe skip the SigMajor, SigMinor and SigPA elements.
            SigMajor = null;
            SigMinor = null;
            SigPA = null;
            LogR = null;

            // Must follow the setter calls above, each of which may have raised the flag. oEvent
            // is still null at this point, so nothing outside this object was marked.
            _blnModified = false;
            oEvent = null;
        }

        /// <summary>
        /// Copies through the setters, so each field that differs raises this object's flag and, if
        /// one is attached, the owning event's. oEvent itself is not copied.
        /// </summary>
        public void CopyFrom(OrbitKepler okFrom)
        {
            AstNumber   = okFrom.AstNumber;
            AstName     = okFrom.AstName;
            MA          = okFrom.MA;
            ArgP        = okFrom.ArgP;
            LongN       = okFrom.LongN;
            Inc         = okFrom.Inc;
            Ecc         = okFrom.Ecc;
            Semi        = okFrom.Semi;
            PD          = okFrom.PD;
            MagH        = okFrom.MagH;
            MagG        = okFrom.MagG;
            EpochMJD    = okFrom.EpochMJD;
            Equinox     = okFrom.Equinox;
            SigMajor    = okFrom.SigMajor ;
            SigMinor    = okFrom.SigMinor;
            SigPA       = okFrom.SigPA;
            FitDate     = okFrom.FitDate;
            ObsUsed     = okFrom.ObsUsed;
            ObsRejected = okFrom.ObsRejected;
            ObsFirst    = okFrom.ObsFirst;
            ObsLast     = okFrom.ObsLast;
            FitSource   = okFrom.FitSource;
            ObsSource   = okFrom.ObsSource;
            FitDir      = okFrom.FitDir;
            Comments    = okFrom.Comments;

            // Runs last so the flag ends up equal to the source's, even if the copies above raised
            // it. When the source is unmodified this clears the local flag but leaves any event
            // flag already set.
            blnModified = okFrom.blnModified;
        }

        /// <summary>
        /// Serialize an OrbitKepler object as an xElement
        /// </summary>
        /// <returns>xml element describing this element.</returns>
        public xElement ToXMLe(string strBaseDir)
        {
            // Builds an OrbitKepler element with one child per value. Optional children are
            // skipped when AstNumber is negative, AstName is empty, a Sig value is null, or FitDir
            // or Comments is blank.
            xElement xml = new xElement();
            xml.tag = "OrbitKepler";
            xElement xmlk;

            if (AstNumber >= 0)
            {
                xmlk = new xElement();
                xmlk.tag = "AstNum";
                xmlk.content = AstNumber.ToString("G17");
                xml.child.Add(xmlk);
            }

            if (AstName != string.Empty)
            {
                xmlk = new xElement();
                xmlk.tag = "AstName";
                xmlk.content = AstName.Trim();
                xml.child.Add(xmlk);
            }

            xmlk = new xElement();
            xmlk.tag = "MA";
            // G17 keeps enough digits for the double to read back with the same value.
            xmlk.content = MA.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "ArgP";
            xmlk.content = ArgP.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "LongN";
            xmlk.content = LongN.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "Inc";
            xmlk.content = Inc.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "Ecc";
            xmlk.content = Ecc.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "Semi";
            xmlk.content = Semi.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "PD";
            xmlk.content = PD.ToString("G17");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "MagH";
            // Magnitudes are rounded to three decimals, so 15.12345 comes back from FromXMLe as
            // 15.123.
            xmlk.content = Math.Round(MagH,3).ToString("0.000");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "MagG";
            xmlk.content = Math.Round(MagG, 3).ToString("0.000");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "EpochMJD";
            // EpochMJD keeps eight decimals and Equinox four; anything finer is lost in a round
            // trip.
            xmlk.content = Math.Round(EpochMJD, 8).ToString("0.00000000");
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "Equinox";
            xmlk.content = Math.Round(Equinox, 4).ToString("0.0000");
            xml.child.Add(xmlk);

            if (SigMajor != null)
            {
                xmlk = new xElement();
                xmlk.tag = "SigMajor";
                // Rounded like the magnitudes. SigPA below keeps one decimal, so 12.34 is written
                // as 12.3.
                xmlk.content = Math.Round(SigMajor.Value, 3).ToString("0.000");
                xml.child.Add(xmlk);
            }

            if (SigMinor != null)
            {
                xmlk = new xElement();
                xmlk.tag = "SigMinor";
                xmlk.content = Math.Round(SigMinor.Value, 3).ToString("0.000");
                xml.child.Add(xmlk);
            }

            if (SigPA != null)
            {
                xmlk = new xElement();
                xmlk.tag = "SigPA";
                xmlk.content = Math.Round(SigPA.Value, 1).ToString("0.0");
                xml.child.Add(xmlk);
            }

            xmlk = new xElement();
            xmlk.tag = "FitDate";
            // A fixed month-first pattern in the invariant culture; FromXMLe parses it back with
            // DateTime.TryParse in the same culture.
            xmlk.content = FitDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "ObsUsed";
            xmlk.content = ObsUsed.ToString();
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "ObsRejected";
            xmlk.content = ObsRejected.ToString();
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "ObsFirst";
            xmlk.content = ObsFirst.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "ObsLast";
            xmlk.content = ObsLast.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xml.child.Add(xmlk);

            // FitSource and ObsSource are always written, even when empty.
            xmlk = new xElement();
            xmlk.tag = "FitSource";
            xmlk.content = FitSource;
            xml.child.Add(xmlk);

            xmlk = new xElement();
            xmlk.tag = "ObsSource";
            xmlk.content = ObsSource;
            xml.child.Add(xmlk);

            // FitDir must begin with strBaseDir, compared case-insensitively. The base and the one
            // character after it, taken as the separator, are removed, so a base of /ev and a
            // FitDir of /ev/fit give fit; with an empty base the whole path is kept.
            if (FitDir.Trim() != string.Empty)
            {
                xmlk = new xElement();
                xmlk.tag = "FitDir";
                xmlk.content = FitDir;

                // The length check comes first so the Substring below cannot run past the end of a
                // shorter FitDir.
                if (xmlk.content.Length < strBaseDir.Length)
                {
                    throw new ArgumentException("FitDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
                }

                if (string.Compare(strBaseDir,
                    xmlk.content.Substring(0, strBaseDir.Length), true) != 0)
                {
                    throw new ArgumentException("FitDir is not under BaseDirectory for Events <" + strBaseDir + ">.");
                }
                // A FitDir exactly equal to the base is written as an empty text.
                if (strBaseDir.Length > 0)
                {
                    xmlk.content = xmlk.content.Substring(Math.Min(xmlk.content.Length, strBaseDir.Length + 1));
                }
                xml.child.Add(xmlk);
            }

            // Comments are written only when they are not blank after trimming, but the stored
            // text is written untrimmed.
            if (Comments.Trim() != string.Empty)
            {
                xmlk = new xElement();
                xmlk.tag = "Comments";
                xmlk.content = Comments;
                xml.child.Add(xmlk);
            }

            return xml;
        }

        /// <summary>
        /// Serialize OrbitKepler from xml.
        /// </summary>
        /// <param name="xmlKep">xml version of OrbitKepler obtained from ToXMLe</param>
        /// <param name="strBaseDir">Base directory prepended to FitDir.</param>
        public void FromXMLe(xElement xmlKep, string strBaseDir)
        {
            long l;
            double dbl;
            DateTime dte;

            // The root tag must match what ToXMLe writes; any other tag throws before anything is
            // changed.
            if (xmlKep.tag != "OrbitKepler")
            {
                throw new Exception("Not an OrbitKepler element.");
            }

            // Children are applied in document order through the setters. Unknown tags are ignored
            // and missing tags leave current values, so a partial element only updates what it
            // holds. A bad value throws partway through, after earlier children have been applied.
            foreach (xElement xmlk in xmlKep.child)
            {
                switch (xmlk.tag)
                {
                    case "AstNum":
                        // Each numeric case parses with TryParse and throws an ArgumentException
                        // naming the tag on failure, leaving that property unchanged.
                        if (!long.TryParse(xmlk.content, out l))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for AstNum xml content in OrbitKepler.");
                            throw nfe;
                        }
                        AstNumber = l;
                        break;
                    case "AstName":
                        // Names are trimmed on read, as they are on write.
                        AstName = xmlk.content.Trim();
                        break;
                    case "MA":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for MA xml content in OrbitKepler.");
                            throw nfe;
                        }
                        MA = dbl;
                        break;
                    case "ArgP":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for ArgP xml content in OrbitKepler.");
                            throw nfe;
                        }
                        ArgP = dbl;
                        break;
                    case "LongN":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for LongN xml content in OrbitKepler.");
                            throw nfe;
                        }
                        LongN = dbl;
                        break;
                    case "Inc":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for Inc xml content in OrbitKepler.");
                            throw nfe;
                        }
                        Inc = dbl;
                        break;
                    case "Ecc":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for Ecc xml content in OrbitKepler.");
                            throw nfe;
                        }
                        Ecc = dbl;
                        break;
                    case "Semi":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for Semi xml content in OrbitKepler.");
                            throw nfe;
                        }
                        Semi = dbl;
                        break;

                    case "PD":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for PD xml content in OrbitKepler.");
                            throw nfe;
                        }
                        PD = dbl;
                        break;

                    case "MagH":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for MagH xml content in OrbitKepler.");
                            throw nfe;
                        }
                        MagH = dbl;
                        break;

                    case "MagG":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for MagG xml content in OrbitKepler.");
                            throw nfe;
                        }
                        MagG = dbl;
                        break;

                    case "EpochMJD":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for EpochMJD xml content in OrbitKepler.");
                            throw nfe;
                        }
                        EpochMJD = dbl;
                        break;

                    case "Equinox":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for Equinox xml content in OrbitKepler.");
                            throw nfe;
                        }
                        Equinox = dbl;
                        break;

                    case "SigMajor":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for SigMajor xml content in OrbitKepler.");
                            throw nfe;
                        }
                        // A present Sig element always yields a value; null comes back only when
                        // the tag is absent.
                        SigMajor = dbl;
                        break;

                    case "SigMinor":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for SigMinor xml content in OrbitKepler.");
                            throw nfe;
                        }
                        SigMinor = dbl;
                        break;

                    case "SigPA":
                        if (!double.TryParse(xmlk.content, out dbl))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for SigPA xml content in OrbitKepler.");
                            throw nfe;
                        }
                        SigPA = dbl;
                        break;

                    case "FitDate":
                        // Date text is parsed by the invariant culture's rules, as ToXMLe writes it.
                        if (!DateTime.TryParse(xmlk.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dte))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for FitDate xml content.");
                            throw nfe;
                        }
                        FitDate = dte;
                        break;

                    case "FitDir":
                        // Rebuilds the full path by joining strBaseDir and the stored text with the
                        // separator that ToXMLe removed.
                        FitDir = strBaseDir + (strBaseDir.Length > 0 && xmlk.content.Length > 0 ? "\\" : "") + xmlk.content;
                        break;

                    case "ObsUsed":
                        if (!long.TryParse(xmlk.content, out l))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for ObsUsed xml content in OrbitKepler.");
                            throw nfe;
                        }
                        ObsUsed = l;
                        break;

                    case "ObsRejected":
                        if (!long.TryParse(xmlk.content, out l))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for ObsRejected xml content in OrbitKepler.");
                            throw nfe;
                        }
                        ObsRejected = l;
                        break;

                    case "ObsFirst":
                        if (!DateTime.TryParse(xmlk.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dte))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for ObsFirst xml content.");
                            throw nfe;
                        }
                        ObsFirst = dte;
                        break;

                    case "ObsLast":
                        if (!DateTime.TryParse(xmlk.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dte))
                        {
                            ArgumentException nfe =
                                new ArgumentException("Invalid value for ObsLast xml content.");
                            throw nfe;
                        }
                        ObsLast = dte;
                        break;

                    case "FitSource":
                        // Text fields are taken as they are, without trimming.
                        FitSource = xmlk.content;
                        break;

                    case "ObsSource":
                        ObsSource = xmlk.content;
                        break;

                    case "Comments":
                        Comments = xmlk.content;
                        break;
                }
            }
        }
    }
}
