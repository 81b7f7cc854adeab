/*
 * Loads asteroid names for five classes from text files and reports which classes a given name
 * belongs to. ImportClass picks a reader by class: the fixed-column IAU lists go through
 * ReadNamesIAU, the plain lists are read one name per line, and the Multiple list comes from
 * fixed-column text or CSV. Each list stays null until its class is imported, is replaced whole on
 * each import and is sorted afterwards, so FindClasses can binary-search it. Names must match
 * exactly as stored, including case and spacing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace OccUtil
{
    public class AsteroidClass
    {
        /// <summary>
        /// FindClasses lists matches in its own check order, with Barbarian before Multiple, not in
        /// the order declared here.
        /// </summary>
        public enum Classes { TNO, Centaur, Multiple, Barbarian, ShapeModel }

        /// <summary>
        /// A null list means the class is not consulted at all; this differs from an empty list,
        /// which is consulted and simply matches nothing.
        /// </summary>
        private List<string> TNO;   // sorted alphabetic
        private List<string> Centaur;   // sorted alphabetic
        /// <summary>
        /// ImportClass sorts this list too, and BinarySearch in FindClasses depends on that.
        /// </summary>
        private List<string> Barbarian;
        private List<string> Multiple;
        private List<string> ShapeModel;

        // constructor
        public AsteroidClass()
        {
            TNO = null;
            Centaur = null;
            Barbarian = null;
            Multiple = null;
            ShapeModel = null;
        }

        // import asteroid class data from file
        //
        // AstClass - class identifier
        // fpClass - full path to class file
        //      TNO, Centaur files are in IAU MPC format
        //      Barbarian is a list of names, one per line
        //      Multiple is in fixed-column text format or CSV format
        //      ShapeModel is a list of names, one per line

        // File format:  
        //      https://www.minorplanetcenter.net/iau/lists/Centaurs.html
        //      contains columns for 2/4/5 number designations
        //      name can be in desig column or name column


        // structure of IAU DetachedObjects.txt and Centaur.txt file lines:
        //
        // The Distant/TNO file is named DetachedObjects.txt
        //  https://www.minorplanetcenter.net/iau/lists/DetachedObjects.html
        //
        // header:
        //                                                                   Mean   
        // Designation     Epoch     a(AU)     e       i(deg)Peri(deg)Node(deg)motion     Ref 
        //                                                                   (deg/day)
        //    
        //    419624    2016 33  41.920244 0.225769  11.86  275.79  232.72 0.00378062 2016 37
        // 
        // 420353      2009 25  39.438333 0.237416  16.69   32.24  301.40 0.00501689 2016 37
        // (2004 ST77) 2002 08  55.3541   0.5604    29.502 206.15  35.293 0.0324111  2016 36
        // (2002 XW93) 2003 05  42.0812   0.5324     2.582  76.34 275.566 0.0174656  2016 36

        // The Centaur file is named Centaur.txt or CentaurMPC.txt
        // https://www.minorplanetcenter.net/iau/lists/Centaurs.html
        // header:
        //     Designation          Epoch     a(AU)    e     i(deg)   Peri(deg)   Node(deg) motion  Ref 
        //     (exampes)
        // 2060  Chiron             2452800.5  13.6847 0.3747  6.931 339.036  209.293 0.03399 Chiron Horizons
        // (2002 KX14)              2452622.5  31.4685 0.0869 13.077 275.762  351.645 0.01086  Horizons
        // 426069  (2016 EU34)      2457600.5  13.4222 0.0230 12.699 283.418  355.071 0.03478  Horizons
        // 426087  (2016 EX225)     2457600.5  22.7723 0.0219 11.248  90.367  358.814 0.01445  Horizons

        private List<string> ReadNamesIAU(string strFilename)
        {
            // Returns the names in file order, unsorted and with any duplicates. Every error,
            // including a header line too short for Substring, comes out wrapped as a file
            // access/read error.
            List<string> strNames;
            // read names from IAU MPC formatted file
            // inputs: strFilename - file to read
            //          name is taken from cols 9 - 26
            //          if blank, from cols 27 - 36

            try
            {
                string strLine;
                string strName;

                using (StreamReader srFile = new StreamReader(strFilename))
                {
                    strNames = new List<string>();
                    // skip header
                    strLine = srFile.ReadLine();
                    // The header check needs at least 11 characters. A shorter first line makes
                    // Substring throw, and so does the null that ReadLine returns for an empty
                    // file; both end in the wrapped error below.
                    if (strLine.Substring(0, 11) != ("Designation"))
                    {
                        throw new Exception("No header found in IAU Object list file.");
                    }
                    // skip hyphens
                    strLine = srFile.ReadLine();

                    // Every line after the second must be an object line, because blank lines are
                    // not skipped and fail the length check.
                    while (!srFile.EndOfStream)
                    {
                        strLine = srFile.ReadLine();
                        // 37 characters is the least length that lets Substring(27, 10) read up to
                        // column 36, so a 36-character line throws even when its first name field
                        // is filled.
                        if (strLine.Length < 37) { throw new Exception(" Error: object name line too short <" + strLine + ">"); }
                        strName = strLine.Substring(9, 18).Trim();
                        if (strName != string.Empty)
                        {
                            strNames.Add(strName);
                        }
                        else
                        {
                            // get name from columns 27 - 36
                            strName = strLine.Substring(27, 10).Trim();
                            // A line with both name fields blank aborts the whole read, so no
                            // partial list is returned.
                            if (strName == string.Empty)
                            {
                                throw new Exception("Error: no name for object <" + strLine + ">");
                            }
                            else
                            {
                                strNames.Add(strName);
                            }
                        }

                    }
                }
            }
            catch (Exception oex)
            {
                // Because of this wrapping, ImportClass messages nest two levels deep: the inner
                // error text sits inside this text, which sits inside the class-specific text.
                throw new Exception("File access/read error <" + oex.Message + ">");
            }

            return strNames;
        }

        /// <summary>
        /// Replaces only the list of the class named, while other classes keep what earlier imports
        /// loaded, so classes can be imported in any order and one class can be reloaded alone. A
        /// missing file throws before any list is changed.
        /// </summary>
        public void ImportClass(AsteroidClass.Classes AstClass, string fpClass)
        {

            if (!File.Exists(fpClass)) { throw new Exception("Asteroid class file does not exist <" + fpClass + ">"); }

            switch (AstClass)
            {
                // IAU MPC formatted files (TNO, Centaur ...
                case Classes.TNO:
                    try
                    {
                       // The list is assigned only after ReadNamesIAU returns, so a failed read
                       // leaves the previous TNO list in place.
                       TNO = ReadNamesIAU(fpClass);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error reading TNO class file: <"+ex.Message+">");
                    }
                    // This sort is needed for BinarySearch in FindClasses, because the IAU reader
                    // returns names in file order.
                    TNO.Sort();
                    break;
                case Classes.Centaur:
                    try
                    {
                        Centaur = ReadNamesIAU(fpClass);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error reading TNO class file: <" + ex.Message + ">");
                    }
                    Centaur.Sort();
                    break;

                // barbarians - list of names, one per line
                case Classes.Barbarian:
                    try
                    {
                        using (StreamReader srClass = new StreamReader(fpClass))
                        {
                            Barbarian = new List<string>();
                            // file format:  name
                            while (!srClass.EndOfStream)
                            {
                                // Each line is trimmed and blank lines are skipped. Duplicates are
                                // kept, which does not stop BinarySearch from finding a match.
                                string strLine = srClass.ReadLine().Trim();
                                if (strLine == string.Empty) { continue; }
                                Barbarian.Add(strLine);
                            }
                        }
                        Barbarian.Sort();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Barbarian Error reading data from class file <" + fpClass + "> : error = <" + ex.Message + ">");
                    }
                    break;

                // Multiple objects - import from fixed-column text or CSV file
                // then build an alphabetical list of named multiples
                case Classes.Multiple:
                    try
                    {
                        using (StreamReader srClass = new StreamReader(fpClass))
                        {
                            string strIn;
                            // The format is chosen by extension alone, ignoring case: "list.CSV"
                            // is read as CSV, and any other extension as fixed columns.
                            string strExt = Path.GetExtension(fpClass);
                            bool blnCSV;

                            //evaluate the file format 
                            if (strExt.ToLower() == ".csv") { blnCSV = true; }
                            else { blnCSV = false; }

                            // start list
                            Multiple = new List<string>();
                            // Only CSV files have a header line to skip; a fixed-column file is
                            // read from its first line.
                            if (blnCSV) { srClass.ReadLine(); } // skip header
                            // From here on, strExt holds the last name added. It starts empty, so
                            // the first name is never treated as a repeat.
                            strExt = string.Empty;
                            while (!srClass.EndOfStream)
                            {
                                strIn = srClass.ReadLine();
                                // Only truly empty lines are skipped here. In fixed-column mode, a
                                // line of spaces goes on to the checks below and fails there as
                                // too short or blank.
                                if (strIn == string.Empty) { continue; }

                                // data line
                                if (blnCSV)
                                {
                                    // Number,Name,Prov. Des,RA_00,Dec_00
                                    List<string> cols = StringUtil.ParseCSV(strIn);
                                    if (cols.Count < 2) { throw new Exception("Multiple Error: not enough fields in CSV line <" + strIn + ">"); }
                                    // The second CSV field is taken as the name, following the
                                    // column order noted above.
                                    strIn = cols[1];
                                }
                                else
                                {
                                    // old format
                                    if (strIn.Length < 26) { throw new Exception("Multiple Error: name line too short <" + strIn + ">"); }
                                    //              1         2
                                    //     0123456789012345678
                                    //    Number Name          constraint
                                    strIn = strIn.Substring(8, 17).Trim();
                                }

                                // check if name is empty
                                if (strIn == string.Empty) { throw new Exception("Multiple Error : name is blank <" + strIn + ">"); }

                                // is line same as previous?
                                if (strIn == strExt) { continue; }

                                // new name - add
                                Multiple.Add(strIn);
                                // Only consecutive repeats are dropped: lines naming A, A, B, A
                                // give A, B, A, which the sort then turns into A, A, B.
                                strExt = strIn;
                            }
                        }
                        // The list is sorted, but FindClasses looks up Multiple with Contains, a
                        // linear scan that works in any order.
                        Multiple.Sort();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Multiple Asteroid Error: error reading data from class file <" + fpClass + "> : error = <" + ex.Message + ">");
                    }

                    break;

                // shape models - list of names, one per line
                case Classes.ShapeModel:
                    try
                    {
                        using (StreamReader srClass = new StreamReader(fpClass))
                        {
                            ShapeModel = new List<string>();
                            // file format:  name
                            while (!srClass.EndOfStream)
                            {
                                string strLine = srClass.ReadLine().Trim();
                                if (strLine == string.Empty) { continue; }
                                ShapeModel.Add(strLine);
                            }
                        }
                        ShapeModel.Sort();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("ShapeModel class Error reading data from class file <" + fpClass + "> : error = <" + ex.Message + ">");
                    }
                    break;

                // never gets here
                default:
                    // This is reached only when an integer outside the five defined values is cast
                    // to Classes.
                    throw new Exception("Unknown class <" + AstClass.ToString() + ">");
            }
        }
        // end import asteroid class

        // given asteroid name, see what class(es) it is found in
        public List<Classes> FindClasses(string AsteroidName)
        {
            // The name is trimmed only for this emptiness test. Lookups use it as given, so a name
            // with a leading space matches nothing.
            if (AsteroidName.Trim() == string.Empty) { throw new Exception("Error: empty asteroid name."); }

            // Returns null, not an empty list, when no class matches or no class has been
            // imported, so callers must test for null. Example: a name found in the TNO and
            // Multiple lists yields [TNO, Multiple].
            List<Classes> oList = null;  // will create it when there are items to add
            int index;
            // find TNOs - sorted by name
            if (TNO != null)
            {
                // BinarySearch returns a non-negative index only on an exact match under the
                // default string comparer. Sort used the same comparer, so the stored order and
                // the search agree.
                index = TNO.BinarySearch(AsteroidName);
                if (index >= 0)
                {
                    if (oList == null) { oList = new List<Classes>(); }
                    oList.Add(Classes.TNO);
                }
            }
            // find Centaurs - sorted by name
            if (Centaur != null)
            {
                index = Centaur.BinarySearch(AsteroidName);
                if (index >= 0)
                {
                    if (oList == null) { oList = new List<Classes>(); }
                    oList.Add(Classes.Centaur);
                }
            }
            // find Barbarians - sorted by name
            if (Barbarian != null)
            {
                index = Barbarian.BinarySearch(AsteroidName);
                if (index >= 0)
                {
                    if (oList == null) { oList = new List<Classes>(); }
                    oList.Add(Classes.Barbarian);
                }
            }
            // find Multiples - sorted by name
            if (Multiple != null)
            {
                if (Multiple.Contains(AsteroidName))
                {
                    if (oList == null) { oList = new List<Classes>(); }
                    oList.Add(Classes.Multiple);
                }
            }
            // find shapemodels - sorted by name
            if (ShapeModel != null)
            {
                index = ShapeModel.BinarySearch(AsteroidName);
                if (index >= 0)
                {
                    if (oList == null) { oList = new List<Classes>(); }
                    oList.Add(Classes.ShapeModel);
                }
            }
            return oList;
        }   // end find classes
    }
}
