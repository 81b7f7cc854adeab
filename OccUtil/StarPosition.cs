/*
 * Holds one star's catalogue position, errors, proper motion, parallax, radial velocity,
 * magnitudes and source labels, and converts it to and from a tagged element tree. Each public
 * setter raises blnModified only when the value really changes, and blnModified in turn flags the
 * owning PositionList, so an edit to any field bubbles up to the list. ToXMLe writes only the
 * values that are set, at fixed decimal counts. FromXMLe resets the star, reads each known tag
 * back through the setters and finally clears this star's own flag.
 */
using System;
using Math = System.Math;


namespace OccUtil
{
    public class StarPosition
    {
        #region "Properties"
        /// <summary>
        /// Back-reference to the owning list. The constructor leaves it null, and the blnModified
        /// setter tests it before use, so a detached star can still be edited.
        /// </summary>
        public StarPositionList PositionList;

        bool _blnModified;
        /// <summary>
        /// Setting true also sets PositionList.blnModified when a list is attached. Setting false
        /// touches only this star, so the list's flag has to be cleared by the list itself.
        /// Assigning the value already held returns at once with no side effects.
        /// </summary>
        public bool blnModified
        {
            get { return _blnModified; }
            set
            {
                if (_blnModified == value) return;
                _blnModified = value;
                // Only a change to true is passed upward; a star becoming clean does not make its
                // list clean.
                if (value)
                {
                    // If this StarPosition is being modified, set its
                    // positionList's blnModified property also true
                    if (this.PositionList != null) this.PositionList.blnModified = true;
                }
            }
        }

        bool _blnCustom;
        public bool blnCustom
        {
            get { return _blnCustom; }
            // Every setter below follows the same pattern. The field is always assigned, but
            // blnModified is raised only when the value differs, so re-assigning an unchanged
            // value leaves the star clean.
            set { if (this._blnCustom != value) this.blnModified = true; _blnCustom = value; }
        }

        #region "Position"
        string _Name;
        public string Name
        {
            get { return _Name; }
            // Strings compare by value. An empty Name counts as absent, and ToXMLe does not write
            // it.
            set { if (this._Name != value) this.blnModified = true; this._Name = value; }
        }

        double? _Epoch;
        public double? Epoch
        {
            get { return _Epoch; }
            // This uses the lifted nullable comparison, so null to 2000.0 counts as a change while
            // null to null does not. NaN never equals itself, so assigning NaN always marks the
            // star modified, even when NaN is already stored.
            set { if (this._Epoch != value) this.blnModified = true; this._Epoch = value; }
        }

        double? _RA;
        public double? RA
        {
            get { return _RA; }
            // ToXMLe writes this rounded to 10 decimals; for example, 83.63308333333 is saved as
            // 83.6330833333.
            set { if (this._RA != value) this.blnModified = true; this._RA = value; }
        }

        double? _e_RA;
        public double? e_RA
        {
            get { return _e_RA; }
            // Like every e_ field, this error is saved with only 3 decimals, so an error of 0.0004
            // is written as 0.000.
            set { if (this._e_RA != value) this.blnModified = true; this._e_RA = value; }
        }

        double? _DE;
        public double? DE
        {
            get { return _DE; }
            // This is saved with the same 10-decimal precision as RA.
            set { if (this._DE != value) this.blnModified = true; this._DE = value; }
        }

        double? _e_DE;
        public double? e_DE
        {
            get { return _e_DE; }
            // The declination error is saved with 3 decimals, like e_RA.
            set { if (this._e_DE != value) this.blnModified = true; this._e_DE = value; }
        }

        double? _RA_BCRS;
        public double? RA_BCRS
        {
            get { return _RA_BCRS; }
            // This pair is kept apart from RA and DE, each with its own errors. Both pairs are
            // saved and restored independently, so one pair may be set while the other is null.
            set { if (this._RA_BCRS != value) this.blnModified = true; this._RA_BCRS = value; }
        }

        double? _e_RA_BCRS;
        public double? e_RA_BCRS
        {
            get { return _e_RA_BCRS; }
            set { if (this._e_RA_BCRS != value) this.blnModified = true; this._e_RA_BCRS = value; }
        }

        double? _DE_BCRS;
        public double? DE_BCRS
        {
            get { return _DE_BCRS; }
            // This is saved with 10 decimals, the same as DE.
            set { if (this._DE_BCRS != value) this.blnModified = true; this._DE_BCRS = value; }
        }

        double? _e_DE_BCRS;
        public double? e_DE_BCRS
        {
            get { return _e_DE_BCRS; }
            set { if (this._e_DE_BCRS != value) this.blnModified = true; this._e_DE_BCRS = value; }
        }

        double? _mEpoch;
        public double? mEpoch
        {
            get { return _mEpoch; }
            // Epoch-type values (Epoch, mEpoch, epoch_mRA, epoch_mDE) are saved with 12 decimals,
            // the finest precision used in ToXMLe.
            set { if (this._mEpoch != value) this.blnModified = true; this._mEpoch = value; }
        }

        double? _mRA;
        public double? mRA
        {
            get { return _mRA; }
            // This is saved with 10 decimals, the same as RA.
            set { if (this._mRA != value) this.blnModified = true; this._mRA = value; }
        }

        double? _e_mRA;
        public double? e_mRA
        {
            get { return _e_mRA; }
            // This is saved with 3 decimals, like the other errors.
            set { if (this._e_mRA != value) this.blnModified = true; this._e_mRA = value; }
        }

        string _mSource;
        public string mSource
        {
            get { return _mSource; }
            // Source strings start empty after Init and are skipped by ToXMLe while empty. ToXMLe
            // trims them when writing, and FromXMLe takes them back as stored.
            set { if (this._mSource != value) this.blnModified = true; this._mSource = value; }
        }

        double? _epoch_mRA;
        public double? epoch_mRA
        {
            get { return _epoch_mRA; }
            // This has its own epoch, independent of mEpoch and epoch_mDE. Each one is saved and
            // restored separately.
            set { if (this._epoch_mRA != value) this.blnModified = true; this._epoch_mRA = value; }
        }

        double? _mDE;
        public double? mDE
        {
            get { return _mDE; }
            // This is saved with 10 decimals, like the other declinations.
            set { if (this._mDE != value) this.blnModified = true; this._mDE = value; }
        }

        double? _e_mDE;
        public double? e_mDE
        {
            get { return _e_mDE; }
            set { if (this._e_mDE != value) this.blnModified = true; this._e_mDE = value; }
        }

        double? _epoch_mDE;
        public double? epoch_mDE
        {
            get { return _epoch_mDE; }
            // This is saved with 12 decimals, like the other epochs.
            set { if (this._epoch_mDE != value) this.blnModified = true; this._epoch_mDE = value; }
        }

        string _pmSource;
        public string pmSource
        {
            get { return _pmSource; }
            // This label is written right after the proper-motion values in ToXMLe.
            set { if (this._pmSource != value) this.blnModified = true; this._pmSource = value; }
        }

        double? _pmRA;
        public double? pmRA
        {
            get { return _pmRA; }
            // Proper-motion, parallax and radial-velocity values and their errors are saved
            // rounded to 3 decimals; for example, a pmRA of -12.34567 is written as -12.346.
            set { if (this._pmRA != value) this.blnModified = true; this._pmRA = value; }
        }

        double? _e_pmRA;
        public double? e_pmRA
        {
            get { return _e_pmRA; }
            set { if (this._e_pmRA != value) this.blnModified = true; this._e_pmRA = value; }
        }

        double? _pmDE;
        public double? pmDE
        {
            get { return _pmDE; }
            // This may be negative. The minus sign survives both the format string and TryParse on
            // reload.
            set { if (this._pmDE != value) this.blnModified = true; this._pmDE = value; }
        }

        double? _e_pmDE;
        public double? e_pmDE
        {
            get { return _e_pmDE; }
            set { if (this._e_pmDE != value) this.blnModified = true; this._e_pmDE = value; }
        }

        string _plxSource;
        public string plxSource
        {
            get { return _plxSource; }
            // This label is written right after Plx and e_Plx.
            set { if (this._plxSource != value) this.blnModified = true; this._plxSource = value; }
        }

        double? _Plx;
        public double? Plx
        {
            get { return _Plx; }
            // No range or sign check is made here or on load, so any double is accepted.
            set { if (this._Plx != value) this.blnModified = true; this._Plx = value; }
        }

        double? _e_Plx;
        public double? e_Plx
        {
            get { return _e_Plx; }
            set { if (this._e_Plx != value) this.blnModified = true; this._e_Plx = value; }
        }

        string _vradSource;
        public string vradSource
        {
            get { return _vradSource; }
            // This label is written right after Vrad and e_Vrad.
            set { if (this._vradSource != value) this.blnModified = true; this._vradSource = value; }
        }

        double? _Vrad;
        public double? Vrad
        {
            get { return _Vrad; }
            // This is saved with 3 decimals; no range check is applied.
            set { if (this._Vrad != value) this.blnModified = true; this._Vrad = value; }
        }

        double? _e_Vrad;
        public double? e_Vrad
        {
            get { return _e_Vrad; }
            set { if (this._e_Vrad != value) this.blnModified = true; this._e_Vrad = value; }
        }

        string _Source;
        public string Source
        {
            get { return _Source; }
            // This label is written between the BCRS block and the mEpoch block in ToXMLe. The
            // order does not matter on load.
            set { if (this._Source != value) this.blnModified = true; this._Source = value; }
        }

        double? _Vmag;
        public double? Vmag
        {
            get { return _Vmag; }
            // Null, not zero, means a magnitude is unknown. Magnitudes are saved with 3 decimals,
            // so a Vmag of 9.87654 is written as 9.877.
            set { if (this._Vmag != value) this.blnModified = true; this._Vmag = value; }
        }

        double? _Bmag;
        public double? Bmag
        {
            get { return _Bmag; }
            // This is saved with 3 decimals, like Vmag.
            set { if (this._Bmag != value) this.blnModified = true; this._Bmag = value; }
        }

        string _CatalogData;
        public string CatalogData
        {
            get { return _CatalogData; }
            // Neither CatalogData nor Issues appears in ToXMLe or FromXMLe. They survive CopyFrom
            // but not a save and reload, after which they sit at their Init defaults.
            set { if (this._CatalogData != value) this.blnModified = true; this._CatalogData = value; }
        }

        bool _Issues;
        public bool Issues
        {
            get { return _Issues; }
            set { if (this._Issues != value) this.blnModified = true; this._Issues = value; }
        }
        #endregion
        #endregion

        /// <summary>
        /// A new star starts detached, with every numeric value null, every string empty and the
        /// modified flag clear.
        /// </summary>
        public StarPosition()
        {
            this.PositionList = null;
            this.Init();
        }

        /// <summary>
        /// Resets every value to its empty default: numbers to null, strings to empty and flags to
        /// false. The constructor calls it, and FromXMLe calls it first so that tags missing from
        /// the tree end up null or empty.
        /// </summary>
        private void Init()
        {
            this._blnModified = false;
            this._blnCustom = false;
            this._Name = "";
            this._Source = "";
            // Both magnitudes are cleared in one chained assignment.
            this._Vmag = this._Bmag = null;
            this._mSource = "";
            this._pmSource = "";
            this._plxSource = "";
            this._vradSource = "";
            this._CatalogData = "";
            this._Issues = false;

            // Primay data
            this._Epoch = null;
            this._RA = null;
            this._e_RA = null;
            this._DE = null;
            this._e_DE = null;
            this._RA_BCRS = null;
            this._e_RA_BCRS = null;
            this._DE_BCRS = null;
            this._e_DE_BCRS = null;

            this._mEpoch = null;
            this._mRA = null;
            this._e_mRA = null;
            this._epoch_mRA = null;
            this._mDE = null;
            this._e_mDE = null;
            this._mEpoch = null;
            this._epoch_mDE = null;

            this._pmRA = null;
            this._e_pmRA = null;
            this._pmDE = null;
            this._e_pmDE = null;

            this._Plx = null;
            this._e_Plx = null;

            this._Vrad = null;
            this._e_Vrad = null;
        }

        /// <summary>
        /// Copies every value, including CatalogData and Issues, but not PositionList, so this star
        /// stays attached to its own list. It ends by marking this star modified, which also flags
        /// that list.
        /// </summary>
        public void CopyFrom(StarPosition osFrom)
        {
            // A null source is rejected with ArgumentException before any field is touched, so a
            // failed call leaves this star unchanged.
            if (osFrom == null)
            {
                ArgumentException e = new ArgumentException("StarPosition.CopyFrom called on null object.");
                throw e;
            }
            // Most values go straight into backing fields, which skips the per-field change
            // checks. The single assignment at the end marks the star modified whether or not
            // anything actually differed.
            this._blnCustom = osFrom._blnCustom;
            this._Name = osFrom._Name;
            this._Epoch = osFrom._Epoch;
            this._RA = osFrom._RA;
            this._e_RA = osFrom._e_RA;
            this._DE = osFrom._DE;
            this._e_DE = osFrom._e_DE;
            this._RA_BCRS = osFrom._RA_BCRS;
            this.e_RA_BCRS = osFrom.e_RA_BCRS;
            this._DE_BCRS = osFrom._DE_BCRS;
            this.e_DE_BCRS = osFrom.e_DE_BCRS;
            this._mEpoch =  osFrom._mEpoch;
            this._mRA = osFrom._mRA;
            this._e_mRA = osFrom._e_mRA;
            this._epoch_mRA = osFrom._epoch_mRA;
            this._mDE = osFrom._mDE;
            this._e_mDE = osFrom._e_mDE;
            this._epoch_mDE = osFrom._epoch_mDE;
            this._pmRA = osFrom._pmRA;
            this._e_pmRA = osFrom._e_pmRA; 
            this._pmDE = osFrom._pmDE;
            this._e_pmDE = osFrom._e_pmDE; 
            this._Plx = osFrom._Plx;
            this._e_Plx = osFrom._e_Plx; 
            this._Vrad = osFrom._Vrad; 
            this._e_Vrad = osFrom._e_Vrad;
            this._Source = osFrom._Source;
            this._mSource = osFrom._mSource;
            this._pmSource = osFrom._pmSource;
            this._plxSource = osFrom._plxSource;
            this._vradSource = osFrom._vradSource;
            this._CatalogData = osFrom._CatalogData; 
            this._Issues = osFrom._Issues; 
            this._Vmag = osFrom._Vmag;
            this._Bmag = osFrom._Bmag;
            // This is set even when the source held identical values. If a list is attached, it is
            // flagged too.
            blnModified = true;
        }

        /// <summary>
        /// Tranlates this object into an xml
        /// </summary>
        /// <param name="strBaseDir">Base directory - path gets truncated</param>
        /// <returns></returns>
        public xElement ToXMLe(string strBaseDir)
        {
            // Builds a StarPosition element with one tagged child per value that is set; null
            // numbers and empty strings are left out. FromXMLe treats a missing tag as null or
            // empty, so leaving a value out round-trips correctly.
            xElement xml = new xElement();
            xml.tag = "StarPosition";

            // strBaseDir must not be null, because Trim is called on it before any other test.
            strBaseDir = strBaseDir.Trim();
            if (strBaseDir.Length > 0)
            {
                // Only one trailing backslash is removed, so a value ending in two keeps one.
                if (strBaseDir.EndsWith("\\"))
                {
                    strBaseDir = strBaseDir.Substring(0, strBaseDir.Length - 1);
                }
            }

            xElement xel = new xElement();
            xel.tag = "blnCustom";
            // blnCustom is always written, as 1 or 0. This gives every element at least one child,
            // which FromXMLe's empty-child check requires.
            xel.content = (blnCustom ? "1" : "0");
            xml.child.Add(xel);

            // A whitespace-only Name passes this test and is written as empty content after Trim.
            if (Name !="")
            {
                xel = new xElement();
                xel.tag = "Name";
                xel.content = Name.Trim();
                xml.child.Add(xel);
            }

            if (Vmag.HasValue)
            {
                xel = new xElement();
                xel.tag = "Vmag";
                // Math.Round defaults to round-half-to-even before the format string applies. Both
                // ToString here and double.TryParse in FromXMLe use the current culture, so a tree
                // reads back as written only under the same number format.
                xel.content = Math.Round((double)Vmag, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (Bmag.HasValue)
            {
                xel = new xElement();
                xel.tag = "Bmag";
                xel.content = Math.Round((double)Bmag, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (Epoch.HasValue)
            {
                xel = new xElement();
                xel.tag = "Epoch";
                // An epoch keeps 12 decimals; for example, 2016.5 is written as 2016.500000000000.
                xel.content = Math.Round((double)Epoch, 12).ToString("0.000000000000");
                xml.child.Add(xel);
            }

            if (RA.HasValue)
            {
                xel = new xElement();
                xel.tag = "RA";
                // Positions use 10 decimals, while the error in the next element uses only 3.
                xel.content = Math.Round((double)RA, 10).ToString("0.0000000000");
                xml.child.Add(xel);
            }

            if (e_RA.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_RA";
                xel.content = Math.Round((double)e_RA, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (DE.HasValue)
            {
                xel = new xElement();
                xel.tag = "DE";
                xel.content = Math.Round((double)DE, 10).ToString("0.0000000000");
                xml.child.Add(xel);
            }

            if (e_DE.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_DE";
                xel.content = Math.Round((double)e_DE, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            // BCRS values use the same precision as RA and DE and are written right after them.
            if (RA_BCRS.HasValue)
            {
                xel = new xElement();
                xel.tag = "RA_BCRS";
                xel.content = Math.Round((double)RA_BCRS, 10).ToString("0.0000000000");
                xml.child.Add(xel);
            }

            if (e_RA_BCRS.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_RA_BCRS";
                xel.content = Math.Round((double)e_RA_BCRS, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (DE_BCRS.HasValue)
            {
                xel = new xElement();
                xel.tag = "DE_BCRS";
                xel.content = Math.Round((double)DE_BCRS, 10).ToString("0.0000000000");
                xml.child.Add(xel);
            }

            if (e_DE_BCRS.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_DE_BCRS";
                xel.content = Math.Round((double)e_DE_BCRS, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            // The children's order is fixed here, but FromXMLe dispatches on the tag alone, so
            // reordering them would not change loading.
            if (Source != "")
            {
                xel = new xElement();
                xel.tag = "Source";
                xel.content = Source.Trim();
                xml.child.Add(xel);
            }

            // mEpoch, epoch_mRA and epoch_mDE all share the 12-decimal epoch format.
            if (mEpoch.HasValue)
            {
                xel = new xElement();
                xel.tag = "mEpoch";
                xel.content = Math.Round((double)mEpoch, 12).ToString("0.000000000000");
                xml.child.Add(xel);
            }

            if (mRA.HasValue)
            {
                xel = new xElement();
                xel.tag = "mRA";
                xel.content = Math.Round((double)mRA, 10).ToString("0.0000000000");
                xml.child.Add(xel);
            }

            if (e_mRA.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_mRA";
                xel.content = Math.Round((double)e_mRA, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (epoch_mRA.HasValue)
            {
                xel = new xElement();
                xel.tag = "epoch_mRA";
                xel.content = Math.Round((double)epoch_mRA, 12).ToString("0.000000000000");
                xml.child.Add(xel);
            }

            if (mDE.HasValue)
            {
                xel = new xElement();
                xel.tag = "mDE";
                xel.content = Math.Round((double)mDE, 10).ToString("0.0000000000");
                xml.child.Add(xel);
            }

            if (e_mDE.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_mDE";
                xel.content = Math.Round((double)e_mDE, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (epoch_mDE.HasValue)
            {
                xel = new xElement();
                xel.tag = "epoch_mDE";
                xel.content = Math.Round((double)epoch_mDE, 12).ToString("0.000000000000");
                xml.child.Add(xel);
            }

            // An empty label is skipped; one made only of spaces is written as empty content after
            // Trim.
            if (mSource != "")
            {
                xel = new xElement();
                xel.tag = "mSource";
                xel.content = mSource.Trim();
                xml.child.Add(xel);
            }

            // Proper motion is written with 3 decimals, the same as its error.
            if (pmRA.HasValue)
            {
                xel = new xElement();
                xel.tag = "pmRA";
                xel.content = Math.Round((double)pmRA, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (e_pmRA.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_pmRA";
                xel.content = Math.Round((double)e_pmRA, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (pmDE.HasValue)
            {
                xel = new xElement();
                xel.tag = "pmDE";
                xel.content = Math.Round((double)pmDE, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (e_pmDE.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_pmDE";
                xel.content = Math.Round((double)e_pmDE, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (pmSource  != "")
            {
                xel = new xElement();
                xel.tag = "pmSource";
                xel.content = pmSource.Trim();
                xml.child.Add(xel);
            }

            // Parallax and its error both use 3 decimals.
            if (Plx.HasValue)
            {
                xel = new xElement();
                xel.tag = "Plx";
                xel.content = Math.Round((double)Plx, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (e_Plx.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_Plx";
                xel.content = Math.Round((double)e_Plx, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (plxSource != "")
            {
                xel = new xElement();
                xel.tag = "plxSource";
                xel.content = plxSource.Trim();
                xml.child.Add(xel);
            }

            // Radial velocity and its error both use 3 decimals.
            if (Vrad.HasValue)
            {
                xel = new xElement();
                xel.tag = "Vrad";
                xel.content = Math.Round((double)Vrad, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (e_Vrad.HasValue)
            {
                xel = new xElement();
                xel.tag = "e_Vrad";
                xel.content = Math.Round((double)e_Vrad, 3).ToString("0.000");
                xml.child.Add(xel);
            }

            if (vradSource  != "")
            {
                xel = new xElement();
                xel.tag = "vradSource";
                xel.content = vradSource.Trim();
                xml.child.Add(xel);
            }

            // Returns a new tree on every call. Nothing in this object changes, including
            // blnModified.
            return xml;
        }

        /// <summary>
        /// Replaces this star's contents with those of a StarPosition element. It throws
        /// ArgumentException on a wrong tag, a missing or empty child list, a blnCustom other than
        /// 1 or 0, or numeric content that double.TryParse rejects. Values already read stay in
        /// place when it throws.
        /// </summary>
        public void FromXMLe(xElement xmlPos, string strBaseDir)
        {
            // One shared parse target for every numeric tag; each case copies it into its property
            // right after a successful parse.
            double l;

            // The tag is checked before Init, so a wrongly tagged element leaves this star
            // untouched.
            if (xmlPos.tag != "StarPosition")
            {
                System.ArgumentException e = new System.ArgumentException("XML object is not a StarPosition element.");
                throw e;
            }

            // A trailing backslash is added when missing, so a value ending in Data becomes Data\.
            // An empty value stays empty, and a null value throws at Length.
            if (strBaseDir.Length > 0)
            {
                if (!strBaseDir.EndsWith("\\"))
                {
                    strBaseDir += "\\";
                }
            }

            // Init runs before the child checks below, so an element with no children still wipes
            // this star's previous values before the exception is thrown.
            this.Init();

            if (xmlPos.child == null)
            {
                System.ArgumentException e = new System.ArgumentException
                        ("XML object has no properties for Event.");
                throw e;
            }

            if (xmlPos.child.Count == 0)
            {
                System.ArgumentException e = new System.ArgumentException
                        ("XML object has no properties for Event.");
                throw e;
            }

            // Unknown tags fall through the switch and are ignored. A repeated tag is applied
            // again, so its last occurrence wins.
            foreach (xElement xel2 in xmlPos.child)
            {
                switch (xel2.tag)
                {
                    case "blnCustom":
                        // Only the exact strings 1 and 0 are accepted; anything else, including
                        // surrounding spaces, throws.
                        if (xel2.content == "1")
                        {
                            blnCustom = true;
                        }
                        else if (xel2.content == "0")
                        {
                            blnCustom = false;
                        }
                        else
                        {
                            ArgumentException e =
                                new ArgumentException("Invalid value for blnCustom xml content.");
                            throw e;
                        }
                        break;

                    // Names and sources are taken as stored, with no trimming or parsing.
                    case "Name":
                        Name = xel2.content;
                        break;

                    case "Source":
                        Source = xel2.content;
                        break;

                    case "Vmag":
                        // Parsing uses the current culture, the same one ToXMLe formats with.
                        // Content such as an empty string or text fails the parse and throws.
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for Vmag xml content.");
                            throw e;
                        }
                        else
                        {
                            Vmag = l;
                        }
                        break;

                    case "Bmag":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for Bmag xml content.");
                            throw e;
                        }
                        else
                        {
                            Bmag = l;
                        }
                        break;

                    case "Epoch":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for Epoch xml content.");
                            throw e;
                        }
                        else
                        {
                            // Each value goes through its public setter, which raises blnModified
                            // and so also the list's flag. The last line of the method clears this
                            // star's flag again.
                            Epoch = l;
                        }
                        break;

                    case "RA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for RA xml content.");
                            throw e;
                        }
                        else
                        {
                            RA = l;
                        }
                        break;

                    case "e_RA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_RA xml content.");
                            throw e;
                        }
                        else
                        {
                            e_RA = l;
                        }
                        break;

                    case "DE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for DE xml content.");
                            throw e;
                        }
                        else
                        {
                            DE = l;
                        }
                        break;
                    case "e_DE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_DE xml content.");
                            throw e;
                        }
                        else
                        {
                            e_DE = l;
                        }
                        break;
                    // BCRS values are parsed the same way as RA and DE and stored in their own
                    // properties.
                    case "RA_BCRS":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for RA xml content.");
                            throw e;
                        }
                        else
                        {
                            RA_BCRS = l;
                        }
                        break;

                    case "e_RA_BCRS":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_RA xml content.");
                            throw e;
                        }
                        else
                        {
                            e_RA_BCRS = l;
                        }
                        break;

                    case "DE_BCRS":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for DE xml content.");
                            throw e;
                        }
                        else
                        {
                            DE_BCRS = l;
                        }
                        break;
                    case "e_DE_BCRS":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_DE xml content.");
                            throw e;
                        }
                        else
                        {
                            e_DE_BCRS = l;
                        }
                        break;

                    // Epochs are parsed as plain numbers; no range or ordering between the
                    // different epochs is checked.
                    case "mEpoch":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for mEpoch xml content.");
                            throw e;
                        }
                        else
                        {
                            mEpoch = l;
                        }
                        break;

                    case "mRA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for mRA xml content.");
                            throw e;
                        }
                        else
                        {
                            mRA = l;
                        }
                        break;

                    case "e_mRA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_mRA xml content.");
                            throw e;
                        }
                        else
                        {
                            e_mRA = l;
                        }
                        break;

                    case "epoch_mRA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for epoch_mRA xml content.");
                            throw e;
                        }
                        else
                        {
                            epoch_mRA = l;
                        }
                        break;

                    case "mDE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for mDE xml content.");
                            throw e;
                        }
                        else
                        {
                            mDE = l;
                        }
                        break;
                    case "e_mDE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_mDE xml content.");
                            throw e;
                        }
                        else
                        {
                            e_mDE = l;
                        }
                        break;
                    case "epoch_mDE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for epoch_mDE xml content.");
                            throw e;
                        }
                        else
                        {
                            epoch_mDE = l;
                        }
                        break;

                    case "mSource":
                        mSource = xel2.content;
                        break;

                    // A leading minus sign is accepted by TryParse, so negative proper motions
                    // load as written.
                    case "pmRA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for pmRA xml content.");
                            throw e;
                        }
                        else
                        {
                            pmRA = l;
                        }
                        break;

                    case "e_pmRA":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_pmRA xml content.");
                            throw e;
                        }
                        else
                        {
                            e_pmRA = l;
                        }
                        break;

                    case "pmDE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for pmDE xml content.");
                            throw e;
                        }
                        else
                        {
                            pmDE = l;
                        }
                        break;
                    case "e_pmDE":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_pmDE xml content.");
                            throw e;
                        }
                        else
                        {
                            e_pmDE = l;
                        }
                        break;

                    case "pmSource":
                        pmSource = xel2.content;
                        break;

                    // Plx and its error are stored as parsed, with no check on sign or range.
                    case "Plx":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for Plx xml content.");
                            throw e;
                        }
                        else
                        {
                            Plx = l;
                        }
                        break;

                    case "e_Plx":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_Plx xml content.");
                            throw e;
                        }
                        else
                        {
                            e_Plx = l;
                        }
                        break;

                    case "plxSource":
                        plxSource = xel2.content;
                        break;

                    // Radial velocity is stored as parsed; a negative value is kept.
                    case "Vrad":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for Vrad xml content.");
                            throw e;
                        }
                        else
                        {
                            Vrad = l;
                        }
                        break;

                    case "e_Vrad":
                        if (!double.TryParse(xel2.content, out l))
                        {
                            ArgumentException e = new ArgumentException("Invalid value for e_Vrad xml content.");
                            throw e;
                        }
                        else
                        {
                            e_Vrad = l;
                        }
                        break;

                    case "vradSource":
                        vradSource = xel2.content;
                        break;

                }
            }

            // This clears only this star's flag. The setter for false does not reach PositionList,
            // so a list flag raised while parsing stays set until the list clears it.
            this.blnModified = false;
        }
    }

}
