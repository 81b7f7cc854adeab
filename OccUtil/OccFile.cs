/*
 * Reads a file of predicted occultation events into lstEvents as Occelmnt records, and writes that
 * list back to the same path in the same layout. Both constructors go through OccInit. With
 * FileMode.Open it reads the file at once; with FileMode.Create it only stores the layout that a
 * later UpdateFile will use. Read loads the whole text and picks the layout from its first
 * character. XML events are children of a root <Occultations> element: DecodeXML turns each into a
 * record and EncodeXML rebuilds it. Fixed files are cut into 540-character slices for Decode540
 * and are written back from each record's strRaw, so changes to the decoded fields of a fixed
 * record never reach the file. Angles are held in radians, and dbldRA is stored scaled by
 * 15·cos(DE), which is undone on writing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace OccUtil
{
	/// <summary>
	/// OccFile provides methods for creating, reading and writing occelmnt files.
	/// 
	/// See class <see cref="OccUtil.Occelmnt"/> for a description of the occelmnt record format supported.
	/// </summary>
	public class OccFile
	{
		/// <summary>
		/// Limit in bytes on the file length. Read checks it before loading the whole file into one
		/// string.
		/// </summary>
		private const Int64 cMaxFileSize = 50000000;

		/// <summary>
		/// The record format for the contents of the occelmnt file currently loaded.
		/// </summary>
		public FileTypes FileType;

		/// <summary>
		/// Path that UpdateFile overwrites. OccInit sets it only after a successful read or create,
		/// so reading and saving always use the same file.
		/// </summary>
		private String strOccFP;			// file path

		/// <summary>
		/// Holds Open or Create. OccInit rejects any other mode before storing it.
		/// </summary>
		private FileMode OpenMode;			// mode file opened

		/// <summary>
		/// The actual occelmnt records.
		/// </summary>
		public List<Occelmnt> lstEvents;	// occelmnts from file

		/// <summary>
		/// The creation time of the occelmnt file.
		/// </summary>
		public DateTime CreationTimeUTC;	// creation time of file

		/// <summary>
		/// Constructor used to open an existing occelmnt file. The file type is determined
		/// by the object and does not need to be specified.
		/// </summary>
		/// <param name="strFileName">
		/// The absolute path name of the occelmnt file.
		/// </param>
		public OccFile(String strFileName)
		{
			// Same as the three-argument constructor with FileMode.Open; FileType is then set by
			// Read from the file's content.
			OccInit(strFileName, FileMode.Open);
		}

		/// <summary>
		/// Constructor used to open an existing occelmnt file or create a new one.
		/// </summary>
		/// <param name="strFileName">
		/// The absolute path name of the occelmnt file.
		/// </param>
		/// <param name="fMode">
		/// The file mode to use. Valid modes are <see cref="System.IO.FileMode.Open"/> and <see cref="System.IO.FileMode.Create"/>.
		/// </param>
		/// <param name="InFileType">
		/// Specifies the file type to use if the file is being created. This value is ignored if the file is opened instead.
		/// The default is XML.
		/// </param>
		public OccFile(String strFileName, FileMode fMode, FileTypes InFileType = FileTypes.XML)
		{
			// With Create, no file is touched here: the path and InFileType are only kept until
			// UpdateFile is called.
			OccInit(strFileName, fMode, InFileType);
		}

		/// <summary>
		/// Shared setup for both constructors. It allocates the event list, then either reads the
		/// file (Open) or records the layout (Create), and stores the path last.
		/// </summary>
		private void OccInit(String strFileName, FileMode fMode, FileTypes InFileType = FileTypes.XML)
		{

			// Allocated before Read, because Read appends to this list; a created file also starts
			// with it empty.
			lstEvents = new List<Occelmnt>();

			if (fMode == FileMode.Open)
			{
				OpenMode = fMode;
				try
				{
					// Any failure in Read, including a decoding error in a single record, is
					// rethrown as a plain Exception that carries only the inner message text, so
					// the constructor fails as a whole.
					Read(strFileName);
				}
				catch (Exception e)
				{
					throw new Exception("Error reading data from occelmnt file <" + e.Message + ">");
				}
			}
			else if (fMode == FileMode.Create)
			{
				OpenMode = fMode;
				FileType = InFileType;
			}
			else
			{
				// Other FileMode values, such as Append or OpenOrCreate, are refused here.
				throw new System.ArgumentException("Invalid file mode.");
			}
			// Reached only when no exception was thrown above, so an OccFile object never holds a
			// path it failed to read.
			strOccFP = strFileName;
		}

		/// <summary>
		/// Read an occelmnt file into the C# data structure. This method will read either the old fixed-length record format
		/// or the newer XML format.
		/// </summary>
		/// <param name="FileName">
		/// The argument FileName is the full path name of the occelmnt file to read.
		/// </param>
		private void Read(String FileName)
		{
			// perform some checks

			if (!File.Exists(FileName))
			{
				// Checked explicitly so the error names the path rather than surfacing later as a
				// reader exception.
				throw new IOException("File not found <" + FileName + ">");
			}

			FileInfo fi = new FileInfo(FileName);

			// Compares the length in bytes on disk; a file of exactly cMaxFileSize bytes is still
			// accepted.
			if (fi.Length > cMaxFileSize)
			{
				throw new Exception("Occelmnt file too large.");
			}

			// The file system creation time stands in for the creation time of the records; fixed
			// records later receive it as an MJD.
			CreationTimeUTC = fi.CreationTimeUtc;

			// start at beginning record and decode

			String strData;
			Occelmnt oRecord;

			try
			{
				// Reads the whole file into memory through StreamReader, which uses UTF-8 unless
				// it detects a byte-order mark.
				using (StreamReader srFile = new StreamReader(FileName))
				{
					strData = srFile.ReadToEnd();
				}
			}
			catch (Exception e)
			{
				throw new Exception("Error reading data from occelmnt file <" + e.Message + ">");
			}

			// The layout is chosen from the first character only: '<' means XML and anything else
			// means fixed records. An empty file makes Substring throw
			// ArgumentOutOfRangeException, which OccInit rewraps.
			if (strData.Substring(0, 1) == "<")
			{
				FileType = FileTypes.XML;

				// parse the whole XML document
				xElement xDoc = new xElement();
				try
				{
					// A parse error here stops the whole read; no partial list is kept from a bad
					// document.
					xDoc.FromString(strData, 0);
				}
				catch (Exception e)
				{
					throw new Exception("Error decoding XML text from file: " + e.Message);
				}

				// Only the root tag is checked at this point. Every child is then handed to
				// DecodeXML, which rejects any child that is not <Event>.
				if (xDoc.tag != "Occultations")
				{
					throw new Exception("Top XML element is NOT <Occultations>");
				}

				foreach (xElement xEvent in xDoc.child)
				{
					try
					{
						oRecord = DecodeXML(xEvent);
					}
					catch (Exception e)
					{
						throw new IOException("Error decoding occelmnt record during read <" + e.Message + ">");
					}

					// Records keep the order they have in the document, and UpdateFile writes them
					// back in that order.
					lstEvents.Add(oRecord);
				}
			}
			else
			{
				FileType = FileTypes.Fixed540;

				// The check uses the byte length on disk, while the slicing below uses character
				// positions. The two agree only when every character is a single byte. For
				// example, 1080 bytes gives two records; 1081 bytes is refused.
				if (fi.Length % 540 != 0)
				{
					throw new System.ArgumentException("Filelength not correct for occelmnt file.");
				}

				Int64 lngNumRecs = fi.Length / 540;
				for (int x = 0 ; x < lngNumRecs ; x++)
				{
					try
					{
						// Record x starts at character x*540; for x = 1 the slice covers
						// characters 540 to 1079.
						oRecord = Decode540(strData.Substring(x * 540, 540));
					}
					catch (Exception e)
					{
						throw new IOException("Error decoding occelmnt record during read.", e);
					}
					// Replaces the creation MJD that Decode540 read from the record, so every
					// fixed record gets the same value, taken from the file's own creation time.
					oRecord.dblCreationMJD = Time.CalToMJD(this.CreationTimeUTC);
					lstEvents.Add(oRecord);
				}
			}
		}

		/// <summary>
		/// Update an occelmnt file with the contents of the structure list of event records.
		/// Both the file format (540 fixed record or XML) and the file name are taken from the 
		/// OccFile object. If the object was created using OccFile(fname), then the file name will
		/// be unchanged and the format will be the one found when the file was read. If the object was created using
		/// OccFile(fname,mode,type)  then the file name and format attributes will be the 
		/// ones specified when the object was created.
		/// </summary>
		public void UpdateFile()
		{
			// An empty list is refused, so UpdateFile never truncates an existing file to nothing.
			if (lstEvents.Count == 0)
			{
				throw new Exception("No data to write.");
			}

			// Builds a new document each time from the current records, so edits to any decoded
			// field are saved in this layout.
			if (FileType == FileTypes.XML)
			{
				// build XML occultations node
				String strXML;
				xElement xDoc = new xElement();
				xDoc.tag = "Occultations";

				try
				{
					foreach (Occelmnt r in lstEvents)
					{
						try
						{
							// A failure while encoding any record aborts the write before the
							// StreamWriter opens, leaving the existing file unchanged.
							xDoc.child.Add(EncodeXML(r));
						}
						catch (Exception e)
						{
							throw new Exception("Error decoding occelmnt record < " + e.Message + ">");
						}
					}

					// get document as a string
					strXML = xDoc.ToString("");

					// write it to the file specified for this OccFile object
					using (StreamWriter sw = new StreamWriter(strOccFP))
					{
						// StreamWriter creates the file or overwrites it completely, writing UTF-8
						// text.
						sw.Write(strXML);
					}
				}
				catch (Exception e)
				{
					throw new Exception("Error updating occelmnt file <" + e.Message + ">");
				}
			}
			else if (FileType == FileTypes.Fixed540)
			{
				try
				{
					// The file is truncated as soon as the writer opens, so an exception partway
					// through the loop leaves it partly written.
					using (StreamWriter sw = new StreamWriter(strOccFP))
					{
						// Each record's strRaw is written exactly as stored, with nothing between
						// records. Read can reload the file only if every strRaw is exactly 540
						// characters long.
						foreach (Occelmnt r in lstEvents)
						{
							// write out 540 format, unchanged from input
							sw.Write(r.strRaw);
						}
					}
				}
				catch (Exception e)
				{
					throw new Exception("Error updating occelmnt file <" + e.Message + ">");
				}
			}
		}

		/// <summary>
		/// Decode an occelmnt record encoded in XML into a <see cref="Occelmnt"/> structure.
		/// </summary>
		/// <param name="xRecord">An XML element of type xElement containing the &lt;Event&gt; tag and all records.</param>
		/// <returns>The decoded contents of this occelmnt XML entry as an Occelmnt structure.</returns>
		private Occelmnt DecodeXML(xElement xRecord)
		{
			// Each child of <Occultations> must be an <Event>; the subsections are its own
			// children.
			if (xRecord.tag != "Event")
			{
				throw new Exception("occelmnt record XML tag is not <Event>");
			}

			Occelmnt r1 = new Occelmnt();
			List<String> s;		// csv product
			int Y, M, D;
			string strTemp;

			// it must be understood that the XML gets completely parsed beforehand
			// so all of the interelement blank space and tabs are gone - error
			// checking must not expect any of THAT

			bool validElements = false;		// assert Elements tag found
			// The six flags record which subsections were seen. Elements, Earth, Star, Object,
			// Errors and ID are all required and checked after the loop; Moons and Orbit are
			// optional and have no flag.
			bool validEarth = false;		// required
			bool validStar = false;			// required
			bool validObject = false;
			bool validErrors = false;
			bool validID = false;

			// Subsections may come in any order, unknown tags are ignored, and a repeated section
			// overwrites the values set by an earlier one.
			foreach (xElement Subrecord in xRecord.child)
			{
				switch (Subrecord.tag)
				{
					// Needs at least 14 CSV fields, in this order: source, duration, year, month,
					// day, UT of closest approach, X and Y at minimum, then dX, dY, d2X, d2Y, d3X
					// and d3Y. Any extra fields are ignored.
					case "Elements":				// elements
						validElements = true;
						s = StringUtil.ParseCSV(Subrecord.content);
						if (s.Count < 14)
						{
							throw new Exception("wrong number of fields in <Elements> section.");
						}
						r1.strSource = s[0].Trim();
						// Numbers are read with the invariant culture, the same culture
						// String.Format uses in EncodeXML, so the comma only separates fields.
						if (!double.TryParse(s[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblDuration))
						{
							throw new Exception("error decoding duration <" + s[1] + ">");
						}
						if (!Int32.TryParse(s[2], out Y))
						{
							throw new Exception("error decoding year <" + s[2] + ">");
						}
						if (!Int32.TryParse(s[3], out M))
						{
							throw new Exception("error decoding month <" + s[3] + ">");
						}
						if (!Int32.TryParse(s[4], out D))
						{
							throw new Exception("error decoding day <" + s[4] + ">");
						}
						// An impossible date, such as month 13 or 31 April, makes the DateTime
						// constructor throw ArgumentOutOfRangeException, which Read wraps as an
						// IOException.
						r1.dteEventDay = new DateTime(Y, M, D);
						if (!double.TryParse(s[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblMidTime))
						{
							throw new Exception("error decoding UT of closest approach <" + s[5] + ">");
						}
						if (!double.TryParse(s[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblXatMin))
						{
							throw new Exception("error decoding min X <" + s[6] + ">");
						}
						if (!double.TryParse(s[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblYatMin))
						{
							throw new Exception("error decoding min Y <" + s[7] + ">");
						}
						if (!double.TryParse(s[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbldX))
						{
							throw new Exception("error decoding dX <" + s[8] + ">");
						}
						if (!double.TryParse(s[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbldY))
						{
							throw new Exception("error decoding dY <" + s[9] + ">");
						}
						if (!double.TryParse(s[10], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbld2X))
						{
							throw new Exception("error decoding d2X <" + s[10] + ">");
						}
						if (!double.TryParse(s[11], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbld2Y))
						{
							throw new Exception("error decoding d2Y <" + s[11] + ">");
						}
						if (!double.TryParse(s[12], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbld3X))
						{
							throw new Exception("error decoding d3X <" + s[12] + ">");
						}
						if (!double.TryParse(s[13], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbld3Y))
						{
							throw new Exception("error decoding d3Y <" + s[13] + ">");
						}
						break;

					case "Earth":
						validEarth = true;
						// Four fields: substellar longitude and latitude, then subsolar longitude
						// and latitude. They are stored exactly as written, with no unit change.
						s = StringUtil.ParseCSV(Subrecord.content);
						if (s.Count < 4)
						{
							throw new Exception("wrong number of fields in <Earth> section.");
						}
						if (!double.TryParse(s[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblSubstellarLong))
						{
							throw new Exception("error decoding substellar long <" + s[0] + ">");
						}
						if (!double.TryParse(s[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblSubstellarLat))
						{
							throw new Exception("error decoding substellar lat <" + s[1] + ">");
						}
						if (!double.TryParse(s[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblSubsolarLong))
						{
							throw new Exception("error decoding subsolar long <" + s[2] + ">");
						}
						if (!double.TryParse(s[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblSubsolarLat))
						{
							throw new Exception("error decoding subsolar lat <" + s[3] + ">");
						}
						break;

					case "Star":
						validStar = true;
						// Needs 9 fields: name, RA, DE, B, V and R magnitudes, diameter, double
						// code and K2. Two more fields give the apparent RA and DE.
						s = StringUtil.ParseCSV(Subrecord.content);
						if (s.Count < 9)
						{
							throw new Exception("wrong number of fields in <Star> section.");
						}
						r1.strStarName = s[0].Trim();
						if (!double.TryParse(s[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblRA))
						{
							throw new Exception("error decoding RA <" + s[1] + ">");
						}
						// RA is written in hours and stored in radians: hours × 15 gives degrees,
						// then × π/180. For example, 6.5 h → 97.5° → 1.7017 rad.
						r1.dblRA = r1.dblRA * 15.0;
						r1.dblRA = r1.dblRA * Math.PI / 180.0;
						if (!double.TryParse(s[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblDE))
						{
							throw new Exception("error decoding DE <" + s[2] + ">");
						}
						r1.dblDE = r1.dblDE * Math.PI / 180.0;
						strTemp = s[3].Trim();
						// An empty magnitude field, or a value of 25 or more, is stored as null.
						// EncodeXML writes null back as an empty field.
						if (strTemp == string.Empty)
						{
							r1.dblStarMagB = null;
						}
						else
						{
							double bmag;
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out bmag))
							{
								throw new Exception("error decoding Star Bmag <" + strTemp + ">");
							}
							if (bmag >= 25)
							{
								r1.dblStarMagB = null;
							}
							else
							{
								r1.dblStarMagB = bmag;
							}
						}
						strTemp = s[4].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblStarMagV = null;
						}
						else
						{
							double vmag;
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out vmag))
							{
								throw new Exception("error decoding Star Vmag <" + strTemp + ">");
							}
							if (vmag >= 25)
							{
								r1.dblStarMagV = null;
							}
							else
							{
								r1.dblStarMagV = vmag;
							}
						}
						strTemp = s[5].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblStarMagR = null;
						}
						else
						{
							double rmag;
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out rmag))
							{
								throw new Exception("error decoding Star Rmag <" + strTemp + ">");
							}
							if (rmag >= 25)
							{
								r1.dblStarMagR = null;
							}
							else
							{
								r1.dblStarMagR = rmag;
							}
						}
						if (!double.TryParse(s[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblStarDiam))
						{
							throw new Exception("error decoding Star diameter <" + strTemp + ">");
						}
						r1.strDoubleCode = s[7].Trim();
						r1.strK2 = s[8].Trim();
						// Check for Apparent RA and Dec.
						if (s.Count != 11)
						{
							// The apparent position is read only when there are exactly 11 fields;
							// 10 or 12 fields leave both values null.
							r1.dblApparentRA = null;
							r1.dblApparentDE = null;
						}
						else
						{
							double bmag;
							if (!double.TryParse(s[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out bmag))
							{
								throw new Exception("error decoding RA <" + s[1] + ">");
							}
							// Uses the same hours-to-radians conversion as the catalogue RA; the
							// apparent DE is converted from degrees.
							r1.dblApparentRA = bmag * 15.0;
							r1.dblApparentRA = r1.dblApparentRA * Math.PI / 180.0;
							if (!double.TryParse(s[10], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out bmag))
							{
								throw new Exception("error decoding DE <" + s[2] + ">");
							}
							r1.dblApparentDE = bmag * Math.PI / 180.0;
						}
						break;

					case "Object":
						validObject = true;
						// Needs 9 fields: number, name, magnitude, diameter, distance, rings,
						// moons, dRA and dDE. An optional tenth field holds the classes.
						s = StringUtil.ParseCSV(Subrecord.content);
						if (s.Count < 9)
						{
							throw new Exception("wrong number of fields in <Object> section.");
						}
						// The asteroid number must be present and numeric; an empty field is an
						// error here, unlike in the fixed layout.
						if (!long.TryParse(s[0], out r1.lngAsteroidNumber))
						{
							throw new Exception("error decoding asteroid number <" + s[0] + ">");
						}
						r1.strAsteroidName = s[1].Trim();
						strTemp = s[2].Trim();
						if (strTemp == string.Empty)
						{
							// -100 marks a missing magnitude. EncodeXML writes any value below -99
							// as an empty field, so the marker round-trips.
							r1.dblAsteroidMag = -100.0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblAsteroidMag))
							{
								throw new Exception("error decoding asteroid mag <" + strTemp + ">");
							}
						}
						strTemp = s[3].Trim();
						if (strTemp == string.Empty)
						{
							// Zero marks a missing diameter; EncodeXML writes 0 back as an empty
							// field.
							r1.dblAsteroidDiamKM = 0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblAsteroidDiamKM))
							{
								throw new Exception("error decoding asteroid diameter <" + strTemp + ">");
							}
						}
						strTemp = s[4].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblDelta = 0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblDelta))
							{
								throw new Exception("error decoding asteroid distance <" + strTemp + ">");
							}
						}
						strTemp = s[5].Trim();
						if (strTemp == string.Empty)
						{
							// An empty rings or moons count becomes 0, but EncodeXML writes it
							// back as "0", not as an empty field.
							r1.NumRings = 0;
						}
						else
						{
							if (!Int32.TryParse(strTemp, out r1.NumRings))
							{
								throw new Exception("error decoding # rings <" + strTemp + ">");
							}
						}
						strTemp = s[6].Trim();
						if (strTemp == string.Empty)
						{
							r1.NumMoons = 0;
						}
						else
						{
							if (!Int32.TryParse(strTemp, out r1.NumMoons))
							{
								throw new Exception("error decoding # moons <" + strTemp + ">");
							}
						}
						if (!double.TryParse(s[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbldRA))
						{
							throw new Exception("error decoding dRA <" + s[7] + ">");
						}
						if (!double.TryParse(s[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dbldDE))
						{
							throw new Exception("error decoding dDE <" + s[8] + ">");
						}
						// The stored dRA is the file value × 15 × cos(DE). For example, 0.01 at DE
						// 60° gives 0.15 × 0.5 = 0.075. This uses r1.dblDE as set by <Star>; if
						// <Object> comes first, it uses whatever value the new Occelmnt started
						// with.
						r1.dbldRA = (15.0 * r1.dbldRA);
						r1.dbldRA = r1.dbldRA * Math.Cos(r1.dblDE);
						if (s.Count > 9)
						{
							// The classes text is kept exactly as parsed, without trimming, and is
							// written back as the tenth field.
							r1.strClasses = s[9];
						}
						break;

					case "Moons":
						// Each child's content becomes one moon string, whatever its tag. The
						// order is kept, and EncodeXML writes each string back as a <Moon>
						// element.
						foreach (xElement Moon in Subrecord.child)
						{
							r1.lstMoons.Add(Moon.content);
						}
						break;

					case "Orbit":
						// Orbit content is stored as unparsed text; in this layout it is never
						// validated.
						r1.strOrbitInfo = Subrecord.content;
						break;

					case "Errors":
						validErrors = true;
						// Needs six fields: PW, major, minor, PA and sigma, where an empty field
						// becomes 0.0, then the M flag text. This differs from the fixed layout,
						// where PW comes after PA.
						s = StringUtil.ParseCSV(Subrecord.content);
						if (s.Count < 6)
						{
							throw new Exception("wrong number of fields in <Errors> section.");
						}
						strTemp = s[0].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblErrorPW = 0.0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblErrorPW))
							{
								throw new Exception("error decoding pw error <" + strTemp + ">");
							}
						}
						strTemp = s[1].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblErrorMajor = 0.0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblErrorMajor))
							{
								throw new Exception("error decoding error Major <" + strTemp + ">");
							}
						}
						strTemp = s[2].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblErrorMinor = 0.0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblErrorMinor))
							{
								throw new Exception("error decoding error Minor <" + strTemp + ">");
							}
						}
						strTemp = s[3].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblErrorPA = 0.0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblErrorPA))
							{
								throw new Exception("error decoding error PA <" + strTemp + ">");
							}
						}
						strTemp = s[4].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblErrorSigma = 0.0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblErrorSigma))
							{
								throw new Exception("error decoding error Sigma <" + strTemp + ">");
							}
						}
						r1.strMflag = s[5].Trim();
						break;

					case "ID":
						validID = true;
						// Two fields: a file prefix and a creation MJD, which defaults to 0 when
						// the field is empty.
						s = StringUtil.ParseCSV(Subrecord.content);
						if (s.Count < 2)
						{
							throw new Exception("wrong number of fields in <ID> section.");
						}
						r1.strFilePrefix = s[0].Trim();
						strTemp = s[1].Trim();
						if (strTemp == string.Empty)
						{
							r1.dblCreationMJD = 0;
						}
						else
						{
							if (!double.TryParse(strTemp, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r1.dblCreationMJD))
							{
								throw new Exception("error decoding creation MJD <" + strTemp + ">");
							}
						}
						break;
				}
			}

			// The checks run in a fixed order, so an event missing several sections reports only
			// the first of them in this order.
			if (!validElements)
			{
				throw new Exception("No <Elements> section for event.");
			}
			if (!validEarth)
			{
				throw new Exception("No <Earth> section for event.");
			}
			if (!validStar)
			{
				throw new Exception("No <Star> section for event.");
			}
			if (!validObject)
			{
				throw new Exception("No <Object> section for event.");
			}
			if (!validErrors)
			{
				throw new Exception("No <Errors> section for event.");
			}
			if (!validID)
			{
				throw new Exception("No <ID> section for event.");
			}
			return r1;
		}

		/// <summary>
		/// Returns the contents of the Occelmnt structure as an xml element suitable for 
		/// </summary>
		/// <param name="oRecord">The occelmnt structure to encode.</param>
		/// <returns>The contents of the Occelmnt structure as an xml element suitable for 
		/// adding to an xml document, containing all of the generally required fields in
		/// the proper elements of the VMF specification.
		/// </returns>
		private xElement EncodeXML(Occelmnt oRecord)
		{
			// Mirror of DecodeXML. It emits Elements, Earth, Star, Object, then Moons and Orbit
			// only when they hold data, then Errors and ID, using the same field order and unit
			// changes in reverse.
			StringBuilder sb;

			xElement e1 = new xElement();
			e1.tag = "Event";			// build event tag

			xElement e2 = new xElement();

			e2.tag = "Elements";		// build elements sub tag
			// The event date is split into three fields (yyyy, MM, dd). The doubles use default
			// formatting under the invariant culture.
			e2.content = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2:yyyy},{2:MM},{2:dd},{3},{4},{5},{6},{7},{8},{9},{10},{11}", oRecord.strSource
				, oRecord.dblDuration
				, oRecord.dteEventDay
				, oRecord.dblMidTime
				, oRecord.dblXatMin
				, oRecord.dblYatMin
				, oRecord.dbldX
				, oRecord.dbldY
				, oRecord.dbld2X
				, oRecord.dbld2Y
				, oRecord.dbld3X
				, oRecord.dbld3Y);
			e1.child.Add(e2);

			e2 = new xElement();
			e2.tag = "Earth";			// build earth sub tag
			e2.content = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", oRecord.dblSubstellarLong
				, oRecord.dblSubstellarLat
				, oRecord.dblSubsolarLong
				, oRecord.dblSubsolarLat);
			e1.child.Add(e2);

			e2 = new xElement();
			e2.tag = "Star";			// build star sub tag
			sb = new StringBuilder(oRecord.strStarName + ",");
			double dbl;
			// Undoes the read conversion: radians → degrees → hours. For example, 1.7017 rad →
			// 97.5° → 6.5 h.
			dbl = oRecord.dblRA * 180.0 / Math.PI;
			dbl = dbl / 15.0;
			sb.Append(String.Format(CultureInfo.InvariantCulture, "{0},{1},", dbl, (oRecord.dblDE * 180.0 / Math.PI)));
			// A null magnitude becomes an empty field; any other value is written with two
			// decimals, so 11.237 becomes "11.24".
			if (!oRecord.dblStarMagB.HasValue)
			{
				sb.Append(",");
			}
			else
			{
				sb.Append(oRecord.dblStarMagB.Value.ToString("0.00", CultureInfo.InvariantCulture) + ",");
			}
			if (!oRecord.dblStarMagV.HasValue)
			{
				sb.Append(",");
			}
			else
			{
				sb.Append(oRecord.dblStarMagV.Value.ToString("0.00", CultureInfo.InvariantCulture) + ",");
			}
			if (!oRecord.dblStarMagR.HasValue)
			{
				sb.Append(",");
			}
			else
			{
				sb.Append(oRecord.dblStarMagR.Value.ToString("0.00", CultureInfo.InvariantCulture) + ",");
			}
			sb.Append(String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", oRecord.dblStarDiam, oRecord.strDoubleCode, oRecord.strK2));
			// The apparent pair is written only when both values are set, producing the 11-field
			// form that DecodeXML looks for.
			if (oRecord.dblApparentRA.HasValue && oRecord.dblApparentDE.HasValue)
			{
				dbl = oRecord.dblApparentRA.Value * 180.0 / Math.PI;
				dbl = dbl / 15.0;
				sb.Append(String.Format(CultureInfo.InvariantCulture, ",{0},{1}", dbl, (oRecord.dblApparentDE.Value * 180.0 / Math.PI)));
			}
			e2.content = sb.ToString();
			e1.child.Add(e2);

			e2 = new xElement();
			e2.tag = "Object";			// build object tag
			sb = new StringBuilder(String.Format("{0},{1},", oRecord.lngAsteroidNumber, oRecord.strAsteroidName));
			// Below -99 is treated as the missing-magnitude marker, so the value is left empty.
			if (oRecord.dblAsteroidMag < -99.0)
			{
				sb.Append(",");
			}
			else
			{
				sb.Append(oRecord.dblAsteroidMag.ToString("0.00", CultureInfo.InvariantCulture) + ",");
			}
			if (oRecord.dblAsteroidDiamKM == 0)
			{
				sb.Append(",");
			}
			else
			{
				sb.Append(oRecord.dblAsteroidDiamKM.ToString(CultureInfo.InvariantCulture) + ",");
			}
			if (oRecord.dblDelta == 0)
			{
				sb.Append(",");
			}
			else
			{
				sb.Append(oRecord.dblDelta.ToString(CultureInfo.InvariantCulture) + ",");
			}
			sb.Append(oRecord.NumRings.ToString("0") + ",");
			sb.Append(oRecord.NumMoons.ToString("0") + ",");
			// Divides out cos(DE) and 15 to recover the file value. For example, 0.075 at DE 60° →
			// 0.15 → 0.01.
			dbl = oRecord.dbldRA / Math.Cos(oRecord.dblDE);
			dbl = dbl / 15.0;
			sb.Append(String.Format(CultureInfo.InvariantCulture, "{0},{1}", dbl, oRecord.dbldDE));
			// An empty class string omits the tenth field, leaving the 9 fields DecodeXML
			// requires.
			if (oRecord.strClasses != string.Empty)
			{
				sb.Append("," + oRecord.strClasses);
			}
			e2.content = sb.ToString();
			e1.child.Add(e2);

			// build moon subtags
			if (oRecord.lstMoons.Count > 0)
			{
				// <Moons> is written only when the list is not empty, with one <Moon> child per
				// string.
				xElement e3;
				e2 = new xElement();
				e2.tag = "Moons";		// build moons tag containing <Moon> sub tags
				foreach (String s in oRecord.lstMoons)
				{
					e3 = new xElement();
					e3.tag = "Moon";
					e3.content = s;
					e2.child.Add(e3);
				}
				e1.child.Add(e2);
			}

			// build orbital elements subtag
			if (oRecord.strOrbitInfo != string.Empty)
			{
				// <Orbit> is skipped when the text is empty, which DecodeXML accepts because the
				// section is optional.
				e2 = new xElement();
				e2.tag = "Orbit";			// build orbit tag
				e2.content = oRecord.strOrbitInfo;
				e1.child.Add(e2);
			}

			e2 = new xElement();
			e2.tag = "Errors";			// build errors tag
			// Zero error values are written as "0" rather than as empty fields; DecodeXML reads
			// both forms as 0.
			e2.content = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}", oRecord.dblErrorPW
				, oRecord.dblErrorMajor
				, oRecord.dblErrorMinor
				, oRecord.dblErrorPA
				, oRecord.dblErrorSigma
				, oRecord.strMflag);
			e1.child.Add(e2);

			e2 = new xElement();
			e2.tag = "ID";				// build ID tag
			// Writes the stored creation MJD. For records read from a fixed file, this is the
			// value Read set from the file's creation time.
			e2.content = String.Format(CultureInfo.InvariantCulture, "{0},{1}", oRecord.strFilePrefix, oRecord.dblCreationMJD);
			e1.child.Add(e2);

			return e1;					// return completed XML event
		}

		/// <summary>
		/// Decode an occelmnt record in the old fixed format into a <see cref="Occelmnt"/> structure.
		/// </summary>
		/// <param name="strRecord">The string of 540 characters containing the fixed format record to decode.</param>
		/// <returns>The contents of the input string decoded into an occultation structure.</returns>
		private Occelmnt Decode540(String strRecord)
		{
			// Columns below are zero-based character offsets into this exact 540-character slice.
			if (strRecord.Length != 540)
			{
				throw new ArgumentOutOfRangeException("Occelmnt ASCII string wrong length.");
			}

			string s;
			int Y, M, D;

			Occelmnt oRec = new Occelmnt();

			// decode year, month, day

			try
			{
				// Year from columns 1-4, month from a three-letter name in columns 6-8, day from
				// columns 10-11. The month name is parsed by ParseExact "MMM" with a null
				// provider, so it must match the current culture's abbreviations; "Jan" gives 1
				// under English.
				s = strRecord.Substring(1, 4);
				Y = Int32.Parse(s);
				s = strRecord.Substring(6, 3);
				M = DateTime.ParseExact(s, "MMM", null).Month;
				s = strRecord.Substring(10, 2);
				D = Int32.Parse(s);

				oRec.dteEventDay = new DateTime(Y, M, D);
				s = strRecord.Substring(14, 6);
				// A non-numeric asteroid number (columns 14-19) becomes -1, while a negative
				// number is rejected.
				if (!long.TryParse(s, out oRec.lngAsteroidNumber))
				{
					oRec.lngAsteroidNumber = -1;
				}
				else
				{
					if (oRec.lngAsteroidNumber < 0)
					{
						ArgumentOutOfRangeException e = new ArgumentOutOfRangeException
							("Asteroid number < 0.");
						throw e;
					}
				}
				oRec.strAsteroidName = strRecord.Substring(20, 16).Trim();

			}
			catch (Exception e)
			{
				// Any failure in this block is wrapped in a single ArgumentException, with the
				// original kept as the inner exception.
				throw new ArgumentException("Error decoding line 1 or 2 of occelmnt record.", e);
			}

			// decode lines 3 and 4

			try
			{
				// line 3
				s = strRecord.Substring(54, 4).Trim();
				// V magnitude from columns 54-57; blank or 25 and above becomes null.
				if (s.Length == 0)
				{
					oRec.dblStarMagV = null;
				}
				else
				{
					oRec.dblStarMagV = double.Parse(s);
					if ((oRec.dblStarMagV >= 25) && oRec.dblStarMagV != null)
					{
						oRec.dblStarMagV = null;
					}
				}
				s = strRecord.Substring(61, 2).Trim();
				if (s.Length == 0)
				{
					ArgumentOutOfRangeException e = new ArgumentOutOfRangeException
						("No RA hours specified.");
					throw e;
				}
				// RA hours, minutes and seconds (columns 61-62, 64-65 and 67-72) are summed to
				// decimal hours and then converted to radians. For example, 06 30 00.0 → 6.5 h →
				// 1.7017 rad.
				oRec.dblRA = double.Parse(s);
				s = strRecord.Substring(64, 2).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No RA minutes specified.");
				}
				oRec.dblRA = oRec.dblRA + double.Parse(s) / 60.0;
				s = strRecord.Substring(67, 6).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No RA seconds specified.");
				}
				oRec.dblRA = oRec.dblRA + double.Parse(s) / 3600.0;
				oRec.dblRA = oRec.dblRA * 15.0;
				oRec.dblRA = oRec.dblRA * Math.PI / 180.0;

				s = strRecord.Substring(74, 2).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No DE hours specified.");
				}
				// DE degrees, minutes and seconds (columns 74-75, 77-78 and 80-84) are summed as
				// magnitudes, and the sign in column 73 is applied only at the end. This is how
				// "-00 30 00" gives -0.5° rather than +0.5°.
				oRec.dblDE = double.Parse(s);
				s = strRecord.Substring(77, 2).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No DE minutes specified.");
				}
				oRec.dblDE = oRec.dblDE + double.Parse(s) / 60.0;
				s = strRecord.Substring(80, 5).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No DE seconds specified.");
				}
				oRec.dblDE = oRec.dblDE + double.Parse(s) / 3600.0;
				oRec.dblDE = oRec.dblDE * Math.PI / 180.0;

				s = strRecord.Substring(73, 1).Trim();
				if (s == "-")
				{
					oRec.dblDE = -oRec.dblDE;
				}

				// Star name from columns 85-104, and B magnitude from columns 107-110, which uses
				// the same null rule as V.
				oRec.strStarName = strRecord.Substring(85, 20).Trim();
				s = strRecord.Substring(107, 4).Trim();
				if (s.Length == 0)
				{
					oRec.dblStarMagB = null;
				}
				else
				{
					oRec.dblStarMagB = double.Parse(s);
					if ((oRec.dblStarMagB >= 25) && oRec.dblStarMagB != null)
					{
						oRec.dblStarMagB = null;
					}
				}
			}
			catch (Exception e)
			{
				throw new ArgumentException("Error decoding line 4 of occelmnt record.", e);
			}

			// decode lines 5 and 6

			try
			{
				// Asteroid magnitude from columns 113-116, where blank uses the -100 marker.
				// Diameter, duration and distance (columns 117-138) are required.
				s = strRecord.Substring(113, 4).Trim();
				if (s.Length == 0)
				{
					oRec.dblAsteroidMag = -100;
				}
				else
				{
					oRec.dblAsteroidMag = double.Parse(s);
				}
				s = strRecord.Substring(117, 7).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No asteroid diameter specified.");
				}
				oRec.dblAsteroidDiamKM = double.Parse(s);
				s = strRecord.Substring(124, 7).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No max duration specified.");
				}
				oRec.dblDuration = double.Parse(s);
				s = strRecord.Substring(131, 8).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No Delta specified.");
				}
				oRec.dblDelta = double.Parse(s);
				s = strRecord.Substring(149, 10).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No dDE specified.");
				}
				oRec.dbldDE = double.Parse(s);
				s = strRecord.Substring(139, 10).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No dRA specified");
				}
				// dRA (columns 139-148) is scaled by 15 × cos(DE), as in DecodeXML. DE here does
				// not yet include the column 511 correction applied later.
				oRec.dbldRA = 15 * double.Parse(s);
				oRec.dbldRA = oRec.dbldRA * Math.Cos(oRec.dblDE);
			}
			catch (Exception e)
			{
				throw new ArgumentException("Error decoding line 5 of occelmnt record.", e);
			}

			// The four Earth values (columns 161-194) use TryParse, which allows surrounding
			// spaces. A failure throws ArgumentOutOfRangeException directly, without the wrapping
			// used by the other groups.
			if (!double.TryParse(strRecord.Substring(161, 9), out oRec.dblSubstellarLong))
			{
				throw new ArgumentOutOfRangeException("Error decoding substellar longitude.");
			}

			if (!double.TryParse(strRecord.Substring(170, 8), out oRec.dblSubstellarLat))
			{
				throw new ArgumentOutOfRangeException("Error decoding substellar latitude.");
			}

			if (!double.TryParse(strRecord.Substring(178, 9), out oRec.dblSubsolarLong))
			{
				throw new ArgumentOutOfRangeException("Error decoding substellar longitude.");
			}

			if (!double.TryParse(strRecord.Substring(187, 8), out oRec.dblSubsolarLat))
			{
				throw new ArgumentOutOfRangeException("Error decoding substellar latitude.");
			}

			// parse line 7

			try
			{
				// UT of closest approach (columns 197-204) must lie between 0 and 24 inclusive. X,
				// Y and their first and second derivatives follow in 9-character fields.
				s = strRecord.Substring(197, 8).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No UT hours for closest approach.");
				}
				oRec.dblMidTime = double.Parse(s);
				if ((oRec.dblMidTime < 0) || (oRec.dblMidTime > 24))
				{
					throw new ArgumentOutOfRangeException("UT hours at min < 0 or > 24.");
				}
				s = strRecord.Substring(205, 9).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No value for XatMin.");
				}
				oRec.dblXatMin = double.Parse(s);
				s = strRecord.Substring(214, 9).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No value for YatMin.");
				}
				oRec.dblYatMin = double.Parse(s);
				s = strRecord.Substring(223, 9).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No Value for dX.");
				}
				oRec.dbldX = double.Parse(s);
				s = strRecord.Substring(232, 9).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No value for dY.");
				}
				oRec.dbldY = double.Parse(s);
				s = strRecord.Substring(241, 9).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No value for d2X.");
				}
				oRec.dbld2X = double.Parse(s);
				s = strRecord.Substring(250, 9).Trim();
				if (s.Length == 0)
				{
					throw new ArgumentOutOfRangeException("No value for d2Y.");
				}
				oRec.dbld2Y = double.Parse(s);
			}
			catch (Exception e)
			{
				throw new ArgumentException("Error decoding line 7 of occelmnt record.", e);
			}

			// lines 8 and 9 all contain orbital elements, so encode as a single string
			StringBuilder sb = new StringBuilder(strRecord.Substring(261, 8).Trim() + ",");
			sb.Append(strRecord.Substring(269, 10).Trim() + ",");
			sb.Append(strRecord.Substring(279, 4).Trim() + ",");
			sb.Append(strRecord.Substring(283, 2).Trim() + ",");
			sb.Append(strRecord.Substring(285, 8).Trim() + ",");
			sb.Append(strRecord.Substring(293, 10).Trim() + ",");
			sb.Append(strRecord.Substring(303, 10).Trim() + ",");
			sb.Append(strRecord.Substring(313, 10).Trim() + ",");
			sb.Append(strRecord.Substring(323, 10).Trim() + ",");
			sb.Append(strRecord.Substring(333, 10).Trim() + ",");
			sb.Append(strRecord.Substring(343, 10).Trim() + ",");
			sb.Append(strRecord.Substring(353, 4).Trim() + ",");
			sb.Append(strRecord.Substring(357, 4).Trim() + ",");
			sb.Append(strRecord.Substring(361, 4).Trim());
			// Fourteen trimmed fields from columns 261-364 are joined with commas into unvalidated
			// text; EncodeXML emits it as <Orbit>.
			oRec.strOrbitInfo = sb.ToString();

			// parse line 10

			try
			{
				// M flag from columns 440-444. The error values follow in 6-character fields in
				// the order major, minor, PA, PW, sigma, and a blank field becomes 0.
				oRec.strMflag = strRecord.Substring(440, 5).Trim();
				s = strRecord.Substring(445, 6).Trim();
				if (s.Length == 0)
				{
					oRec.dblErrorMajor = 0;
				}
				else
				{
					oRec.dblErrorMajor = double.Parse(s);
				}
				s = strRecord.Substring(451, 6).Trim();
				if (s.Length == 0)
				{
					oRec.dblErrorMinor = 0;
				}
				else
				{
					oRec.dblErrorMinor = double.Parse(s);
				}
				s = strRecord.Substring(457, 6).Trim();
				if (s.Length == 0)
				{
					oRec.dblErrorPA = 0;
				}
				else
				{
					oRec.dblErrorPA = double.Parse(s);
				}
				s = strRecord.Substring(463, 6).Trim();
				if (s.Length == 0)
				{
					oRec.dblErrorPW = 0;
				}
				else
				{
					oRec.dblErrorPW = double.Parse(s);
				}
				s = strRecord.Substring(469, 6).Trim();
				if (s.Length == 0)
				{
					oRec.dblErrorSigma = 0;
				}
				else
				{
					oRec.dblErrorSigma = double.Parse(s);
				}
				// The rings and moons counts are each a single digit, in columns 475 and 476.
				s = strRecord.Substring(475, 1).Trim();
				if (s.Length == 0)
				{
					oRec.NumRings = 0;
				}
				else
				{
					oRec.NumRings = int.Parse(s);
				}
				s = strRecord.Substring(476, 1).Trim();
				if (s.Length == 0)
				{
					oRec.NumMoons = 0;
				}
				else
				{
					oRec.NumMoons = int.Parse(s);
				}
				// K2 flag from column 506, and star diameter from columns 507-508.
				oRec.strK2 = strRecord.Substring(506, 1).Trim();
				s = strRecord.Substring(507, 2).Trim();
				if (s.Length == 0)
				{
					oRec.dblStarDiam = 0;
				}
				else
				{
					oRec.dblStarDiam = double.Parse(s);
				}
				s = strRecord.Substring(509, 2).Trim();
				// Two-digit RA correction from columns 509-510, in units of 0.0001 s of time: × 15
				// gives arcseconds, and × π/648000 gives radians. For example, 25 → 0.0025 s →
				// 0.0375″ → 1.818e-7 rad.
				if (s.Length != 0)
				{
					double dRA = double.Parse(s);
					dRA = (dRA * 0.0001) * 15.0 * Math.PI / 648000.0;
					oRec.dblRA = oRec.dblRA + dRA;
				}
				s = strRecord.Substring(511, 2).Trim();
				if (s.Length != 0)
				{
					// DE correction in units of 0.001″, taking DE's sign from column 73. For
					// example, 40 → 0.04″ → 1.939e-7 rad.
					double dDE = double.Parse(s);
					dDE = (dDE * 0.001) * Math.PI / 648000.0;
					if (strRecord.Substring(73, 1) == "-")
					{
						dDE = -dDE;
					}
					oRec.dblDE = oRec.dblDE + dDE;
				}
				oRec.strDoubleCode = strRecord.Substring(514, 1).Trim();
				// The creation MJD read from columns 515-522 is replaced by Read with the file's
				// own creation time.
				s = strRecord.Substring(515, 8).Trim();
				if (s.Length == 0)
				{
					oRec.dblCreationMJD = 0;
				}
				else
				{
					oRec.dblCreationMJD = double.Parse(s);
				}
				oRec.strFilePrefix = strRecord.Substring(523, 15).Trim();
			}
			catch (Exception e)
			{
				throw new ArgumentException("Error decoding line 10 of occelmnt record.", e);
			}


			// The unaltered text is what UpdateFile writes back for fixed-layout files.
			oRec.strRaw = strRecord;	// record unaltered contents in Occelmnt structure
			return oRec;
		}

		/// <summary>
		/// File types recognized by <see cref="OccFile">OccFile</see>.
		/// </summary>
		public enum FileTypes
		{
			/// <summary>
			/// The legacy file format consisting of fixed 540 character records delimited by carriage returns, linefeeds.
			/// </summary>
			Fixed540,
			/// <summary>
			/// The VMF format consisting of XML.
			/// </summary>
			XML					// VMF file
		}

	}
}
