/*
 * Builds throwaway report workbooks for the Excel tests. Positive gives a name-to-value map for a
 * positive report form. Write places each value in column B of sheet DATA, one row per entry, and
 * defines a workbook-level name pointing at that cell, which is how Names.Item in the interop stub
 * finds it. The extension chooses the format: HSSF for ".xls", XSSF for anything else. Each file
 * goes to the temp folder under a random name, so repeated calls never collide.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace AstRepToXML.Tests
{
    /// <summary>Writes a report form: sheet DATA with one cell per workbook-level defined name.</summary>
    public static class ExcelForm
    {
        /// <summary>
        /// Numbers are doubles, so Write stores them as numeric cells; a null value gives a defined
        /// name over a blank cell. A new dictionary is built on every call, so tests can change or
        /// remove entries freely.
        /// </summary>
        public static Dictionary<string, object> Positive()
        {
            return new Dictionary<string, object> {
                { "_Year", 2024d }, { "_Month", "March" }, { "_Day", 14d }, { "_PHour", 19d }, { "_PMin", 30d }, { "_PSec", 15d },
                { "_AstNum", 1234d }, { "_AstName", "Xyz" }, { "_StarCat", "UCAC4" }, { "_StarNum", "123-456789" },
                { "_PosNeg", "P" }, { "_Miss", "N" }, { "_SecondStar", "N" }, { "_Observer", "Jane Doe / John Q. Public" },
                { "_Mialto", "jane@example.org" }, { "_Location", "Town, Region" },
                { "_LatType", "deg.ddddd" }, { "_Latitude", 45.25d }, { "_NorS", "S" },
                { "_LonType", "deg mm sec.ss" }, { "_Longitude", "10 30 36" }, { "_EorW", "W" },
                { "_Altitude", 1000d }, { "_AltType", "ft" }, { "_Datum", "WGS84" }, { "_ScopeType", "SCT 8\"" },
                { "_Aperture", 8d }, { "_AppType", "in" }, { "_TimeMethod", "Video with frame analysis" },
                { "_VTI_Type", "IOTA-VTI" }, { "_TimeSource", "GPS" }, { "_CamType", "Watec" },
                { "_Stability", "Steady" }, { "_Cloud", "Clear" }, { "_SNR", 5d },
                { "_Remark1", "one " }, { "_Remark2", "two" }, { "_Remark3", null }, { "_", "Standard" },
                { "_DHr", 19d }, { "_DMi", 30d }, { "_DSe", 10.12 }, { "_RHr", 19d }, { "_RMi", 30d }, { "_RSe", 12.48 },
                { "_DAcc", 0.0504 }, { "_RAcc", null },
                { "_SMHr", 19d }, { "_SMMi", 31d }, { "_SMSe", 0d }, { "_ASHr", 19d }, { "_ASMi", 31d }, { "_ASSe", 2d },
            };
        }

        public static string Write(Dictionary<string, object> values, string ext = ".xlsx", string d29 = null)
        {
            IWorkbook book = ext == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("DATA");
            // Row and column indexes here are 0-based, so (28, 3) is cell D29. The program reads
            // this cell as Cells[29, "D"].
            if (d29 != null) sheet.CreateRow(28).CreateCell(3).SetCellValue(d29);
            // Row index 40 is sheet row 41, so the first name refers to DATA!$B$41, the next to
            // $B$42, and so on in dictionary order.
            int row = 40;
            foreach (var kv in values)
            {
                ICell cell = sheet.CreateRow(row).CreateCell(1);
                // Any value that is neither a double nor null must be a string; any other type
                // makes the cast throw.
                if (kv.Value is double) cell.SetCellValue((double)kv.Value);
                else if (kv.Value != null) cell.SetCellValue((string)kv.Value);
                IName name = book.CreateName();
                name.NameName = kv.Key;
                name.RefersToFormula = "DATA!$B$" + (row + 1);
                row++;
            }
            string fp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);
            using (var fs = File.Create(fp)) book.Write(fs);
            return fp;
        }
    }
}
