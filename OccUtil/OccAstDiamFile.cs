/*
 * Looks up one asteroid's record by number in a file of fixed 25-byte ASCII records sorted by
 * ascending number. Find checks the file length, derives the record count and binary-searches the
 * file, calling Seek to position the stream and Read to fetch each probe. Read goes through
 * ReadRaw, which fills the shared bRecord buffer and bCount, then decodes the text into an
 * OccAstDiam. Seek depends on Count, which only Find sets, so calling Seek before any Find rejects
 * every record number.
 */
using System;
using System.Text;
using System.IO;

namespace OccUtil
{
  public class OccAstDiamFile
{
/// <summary>
/// The filepath for the Asteroid diameter file.
/// </summary>
  public string strFP;
  /// <summary>
/// Number of records in the asteroid diameter file.
/// </summary>
  public Int64 Count;
  /// <summary>
  /// Typical record length.
  /// </summary>
  public const int RecordSize = 25;
  /// <summary>
  /// Bytes returned by the last ReadRaw call. It is 0 at end of file and otherwise always
  /// RecordSize, because a short read throws.
  /// </summary>
  public int bCount;
  public byte[] bRecord = new byte[RecordSize];
  private System.Text.ASCIIEncoding aeTmp;

  public OccAstDiamFile(string fpDiam)
  {
    if (!File.Exists(fpDiam))
      throw new ArgumentException ("Asteroid diameter file <" + fpDiam + "> not found.");
    strFP = fpDiam;
    aeTmp = new System.Text.ASCIIEncoding();
  }

  public OccAstDiam Find(Int64 AstNum)
  {
    Int64 StartRec, EndRec, MidRec;
    if (strFP == string.Empty)
    {
      InvalidOperationException ioe = new InvalidOperationException("No File for read.");
      throw ioe;
    }
    if (AstNum <= 0)
      throw new ArgumentException("Asteroid number missing.");
    OccAstDiam oRet = new OccAstDiam();
    FileInfo fi = new FileInfo(strFP);
    // Every record is exactly 25 bytes, so any remainder means the file is not of this format. For
    // example, 2,500 bytes gives 100 records, while 2,510 is rejected.
    if (fi.Length % RecordSize != 0)
    {
      ArgumentException ae = new ArgumentException("Filelength not correct for Occult asteroid element file.");
      throw ae;
    }
    Count = fi.Length / RecordSize;
    try
    {
      using (FileStream fs = File.Open(strFP, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        StartRec = 0;
        EndRec = Count - 1;
        // The binary search requires records sorted by ascending Num. oRet is one instance that
        // each probe overwrites, so the object returned on a match is the last record read.
        while (StartRec <= EndRec)
        {
          // Taken from the gap rather than (Start+End)/2 so the sum cannot overflow; for example,
          // Start 5 and End 12 give 8.
          MidRec = (EndRec - StartRec) / 2 + StartRec;

          try { Seek(fs, MidRec); }
          catch (Exception e)
          { throw new IOException("Error during search by asteroid number <" + e.Message + ">."); }
          try
          {
            if (Read(fs, oRet) == null)
            {
              throw new IOException("Unexpected EOF while search for asteroid number.");
            }
          }
          catch (Exception e)
          {
            throw new IOException("Error during search by asteroid number <" + e.Message + ">.");
          }

          if (oRet.Num == AstNum)
          {
            return oRet;
          }
          else
          {
            if (oRet.Num < AstNum)
              StartRec = MidRec + 1;
            else
              EndRec = MidRec - 1;
          }
        }
      }
    }
    catch (Exception e)
    {
      // Every failure, including the IOExceptions above, reaches the caller as a plain Exception
      // carrying the inner message.
      throw new Exception ("Error reading asteroid diameter file <" + e.Message + ">");
    }
    // Reached when the search range empties without a match, meaning the number is not in the
    // file.
    return null;
  }
  /// <summary>
  /// Moves the internal pointer of the file stream.
  /// </summary>
  /// <param name="fs">The file stream to be moved.</param>
  /// <param name="RecNum">The record NUMBER to be moved to (record zero being the first).</param>
  public void Seek(FileStream fs, Int64 RecNum)
  {
    if (fs == null)
    {
      InvalidOperationException e = new InvalidOperationException("No File open for read.");
      throw e;
    }
    if (RecNum < 0 || RecNum >= Count)
      throw new ArgumentOutOfRangeException ("Record #");
    try
    {
      // The byte offset is the record number times RecordSize; for example, record 4 starts at
      // byte 100.
      fs.Seek(RecNum * RecordSize, SeekOrigin.Begin);
    }
    catch (Exception ex)
    {
      IOException ioe = new IOException("Error seeking to record number " + RecNum.ToString() + "of asteroid element file.", ex);
      throw ioe;
    }
  }
  public OccAstDiam Read(FileStream fs, OccAstDiam oRecord)
  {
    string strTmp;
    if (fs == null)
    {
      InvalidOperationException ioe = new InvalidOperationException("No file open for read.");
      throw ioe;
    }
    // ReadRaw reads from the current stream position, so the caller must Seek first to read a
    // chosen record.
    ReadRaw(fs);
    // Zero bytes means end of stream, and returning null lets Find tell that apart from a decoded
    // record.
    if (bCount == 0)
      return null;
    try
    {
      strTmp = aeTmp.GetString(bRecord);
    }
    catch (Exception ex)
    {
      IOException ioe = new IOException("Error converting bytes to ASCII during read.", ex);
      throw ioe;
    }
    try
    {
    oRecord.Decode(strTmp);
    } catch (Exception ex)
    {
      IOException ioe = new IOException ("Error decoding asteroid element record during read.",ex);
      throw ioe;
    }
        return oRecord;
  }

  private void ReadRaw(FileStream fs)
  {
    if (fs == null)
    {
      InvalidOperationException e = new InvalidOperationException("No File open for read.");
      throw e;
    }

    try
    {
      bCount = fs.Read(bRecord, 0, RecordSize);
    }
    catch (Exception ex)
    {
      IOException ioe = new IOException("Error reading bytes from asteroid diameter file.", ex);
      throw ioe;
    }
    // A partial record of 1 to 24 bytes means the file ends in the middle of a record.
    if (bCount > 0 & bCount < RecordSize)
    {
      EndOfStreamException ioe = new EndOfStreamException("Unexpected end of file while reading asteroid diameter record.");
      throw ioe;
    }
  }
}

}
