/*
 * Stand-in for the Excel interop assembly (no Excel or COM on this machine). It holds only the
 * members that AstRepToXML calls and reads .xls and .xlsx workbooks for real through NPOI:
 * worksheet cells and workbook-level defined names. Range.Value gives what Excel gives: null for
 * an empty cell, double for a number, string for text, bool for TRUE/FALSE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Visible is only stored here; no window is ever shown, unlike Excel, where setting it shows
    /// or hides the application.
    /// </summary>
    public class Application
    {
        public bool Visible;
        public Workbooks Workbooks = new Workbooks();

        /// <summary>Closes every open workbook; the instance can open no more after that.</summary>
        public void Quit()
        {
            Workbooks.Quit();
        }
    }

    public class Workbooks
    {
        readonly List<Workbook> open = new List<Workbook>();
        bool quit;

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Every argument but Filename is ignored in this stub, so ReadOnly, Password and
            // UpdateLinks change nothing, unlike Excel, which honours them.
            if (quit) throw new InvalidOperationException("Excel has quit.");
            using (var fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var book = new Workbook(WorkbookFactory.Create(fs), open);
                open.Add(book);
                return book;
            }
        }

        internal void Quit()
        {
            foreach (var book in open.ToList()) book.Close(false, null, null);
            quit = true;
        }
    }

    public class Workbook
    {
        readonly IWorkbook book;
        readonly List<Workbook> open;
        public Names Names;

        internal Workbook(IWorkbook book, List<Workbook> open)
        {
            this.book = book;
            this.open = open;
            Names = new Names(book);
        }

        public Dictionary<string, Worksheet> Worksheets
        {
            get
            {
                var sheets = new Dictionary<string, Worksheet>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < book.NumberOfSheets; i++) sheets[book.GetSheetName(i)] = new Worksheet(book.GetSheetAt(i));
                return sheets;
            }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            open.Remove(this);
            // SaveChanges and Filename are ignored and nothing is written back, whereas Excel
            // saves the workbook when SaveChanges is true.
            book.Close();
        }
    }

    public class Names
    {
        readonly IWorkbook book;

        internal Names(IWorkbook book)
        {
            this.book = book;
        }

        public Name Item(string Index)
        {
            var name = book.GetNames(Index).FirstOrDefault(n => n.SheetIndex < 0);
            if (name == null) throw new ArgumentException("No defined name <" + Index + ">.");
            var cell = new CellReference(name.RefersToFormula);
            return new Name { RefersToRange = new Range(book.GetSheet(cell.SheetName), cell.Row, cell.Col) };
        }
    }

    public class Name
    {
        public Range RefersToRange;
    }

    public class Worksheet
    {
        public Range Cells;

        internal Worksheet(ISheet sheet)
        {
            Cells = new Range(sheet, -1, -1);
        }
    }

    public class Range
    {
        readonly ISheet sheet;
        readonly int row, col;

        internal Range(ISheet sheet, int row, int col)
        {
            this.sheet = sheet;
            this.row = row;
            this.col = col;
        }

        /// <summary>The cell at a 1-based row and a column letter, as in Cells[29, "D"].</summary>
        public Range this[int RowIndex, string ColumnIndex]
        {
            get { return new Range(sheet, RowIndex - 1, CellReference.ConvertColStringToIndex(ColumnIndex)); }
        }

        public dynamic Value
        {
            get
            {
                ICell cell = sheet.GetRow(row)?.GetCell(col);
                if (cell == null) return null;
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                switch (type)
                {
                    // A date-formatted cell comes back here as its serial double, whereas Excel's
                    // Value gives a DateTime.
                    case CellType.Numeric: return cell.NumericCellValue;
                    case CellType.String: return cell.StringCellValue;
                    case CellType.Boolean: return cell.BooleanCellValue;
                    default: return null;
                }
            }
        }
    }
}
