/*
 * Checks the Excel wrapper: values of each kind and font flags survive save and load, toggling
 * bold reuses fonts, reads convert between kinds or fall back to defaults, and sheets, rows and
 * cells enumerate in order.
 */
using System;
using System.IO;
using System.Linq;
using GallaVia.Excel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace GallaVia.Tests
{
    public class ExcelTests : TempFolder
    {
        /// <summary>
        /// Has a time of day, so the round trip checks that DateTime cells keep the time as well as
        /// the day.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 2, 29, 12, 30, 0);

        [Fact]
        public void ValuesAndFontsSurviveSaveAndLoad()
        {
            var workbook = new Workbook();
            Sheet sheet = workbook["Data"];
            sheet.Set(0, 0, "text");
            sheet.Set(0, 1, true);
            sheet.Set(0, 2, 12.5);
            sheet.Set(0, 3, Day);
            // Indexing the workbook by "Data" again gives the same sheet, and SetNext fills row 1
            // from column 0, which the GetNext calls after loading read back in the same order.
            workbook["Data"].Get(1).SetNext("next").SetNext(false).SetNext(Day).SetNext(-3.0);
            Cell cell = sheet[2][1];
            cell.Set(7.0);
            cell.IsBold = true;
            cell.IsItalic = true;
            sheet[2][2].IsStrikeout = true;

            // Save adds .xlsx to the given path, and Load takes the same path without it.
            workbook.Save(Path.Combine(dir, "book")).Dispose();
            Assert.True(File.Exists(Path.Combine(dir, "book.xlsx")));
            Sheet loaded = Workbook.Load(Path.Combine(dir, "book")).GetSheet("Data");

            loaded.Get(0, 0, out string text);
            loaded.Get(0, 1, out bool flag);
            loaded.Get(0, 2, out double number);
            loaded.Get(0, 3, out DateTime day);
            Assert.Equal(("text", true, 12.5, Day), (text, flag, number, day));
            loaded[1].GetNext(out text).GetNext(out flag).GetNext(out day).GetNext(out number);
            Assert.Equal(("next", false, Day, -3.0), (text, flag, day, number));

            Cell loadedCell = loaded[2][1];
            loadedCell.Get(out text);
            // The number 7.0 reads back as the text "7", and each cell keeps only its own font
            // flags.
            Assert.Equal("7", text);
            Assert.True(loadedCell.IsBold && loadedCell.IsItalic && !loadedCell.IsStrikeout);
            Assert.True(loaded[2][2].IsStrikeout && !loaded[2][2].IsBold);
            loaded[2][1].IsBold = false;
            Assert.False(loaded[2][1].IsBold);
        }

        [Fact]
        public void TogglingAFontReusesTheWorkbooksFonts()
        {
            var workbook = new Workbook();
            Row row = workbook["S"][0];
            for (int c = 0; c < 3; c++)
            {
                row.Set(c, "x");
                row[c].IsBold = true;
            }
            row[0].IsBold = false;
            string path = Path.Combine(dir, "fonts");
            workbook.Save(path).Dispose();

            // Bold is set on three cells and then cleared on one, and the saved file is expected
            // to hold only two fonts rather than one per cell.
            using var stream = File.OpenRead(path + ".xlsx");
            Assert.Equal(2, new XSSFWorkbook(stream).NumberOfFonts);
        }

        [Fact]
        public void CellReadsConvertBetweenKinds()
        {
            Row row = new Workbook()["S"][0];
            row.Set(0, "true");
            row.Set(1, 2.0);
            // The text "true" and the number 2 both read as true, and a cell that was never set
            // reads as null for a string and 0 for a double.
            row.Get(0, out bool fromText);
            row.Get(1, out bool fromNumber);
            row.Get(2, out string missing);
            row.Get(2, out double missingNumber);
            Assert.True(fromText && fromNumber);
            Assert.Null(missing);
            Assert.Equal(0, missingNumber);
        }

        [Fact]
        public void MissingSheetReadsDefaults()
        {
            var workbook = new Workbook();
            // GetSheet with an unknown name gives an object that reads defaults, throws on Name,
            // and adds no sheet.
            Sheet missing = workbook.GetSheet("Nope");
            missing.Get(0, 0, out string text);
            missing.Get(0, 0, out double number);
            Assert.Null(text);
            Assert.Equal(0, number);
            Assert.ThrowsAny<Exception>(() => missing.Name);
            Assert.Equal(0, workbook.NumberOfSheets);
        }

        [Fact]
        public void EnumerationWalksSheetsRowsAndPresentCells()
        {
            var workbook = new Workbook();
            workbook.CreateSheet("A").Set(2, 0, "x");
            Sheet b = workbook.CreateSheet("B");
            b.Set(0, 1, "b1");
            b.Set(0, 4, "b4");

            // Sheets come in creation order, rows run up to the last used one including the empty
            // row 1, and a row yields only the cells it has, so GetColCount is 2 for columns 1 and
            // 4.
            Assert.Equal(new[] { "A", "B" }, workbook.Select(s => s.Name));
            Assert.Equal(new[] { 0, 1, 2 }, workbook.GetSheet("A").Select(r => r.Index));
            Assert.Equal(new[] { 1, 4 }, b[0].Select(c => c.Col));
            Assert.Equal(2, b[0].GetColCount());
            Assert.False(workbook.GetSheet("A")[1].HasAnyCells);
        }

        [Fact]
        public void RowValuesAreSetAndReadInColumns()
        {
            Sheet sheet = new Workbook()["S"];
            // GetRowValues takes a row, a count and an optional start column and gives null for
            // unset cells; a missing row gives null even with count 0, while an existing row
            // rejects count 0 and a negative start.
            sheet.SetRowValues(3, 1, "a", "b", "c");
            Assert.Equal(new[] { "a", "b", "c" }, sheet.GetRowValues(3, 3, 1));
            Assert.Equal(new[] { null, "a" }, sheet.GetRowValues(3, 2));
            Assert.Null(sheet.GetRowValues(9, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => sheet.GetRowValues(3, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => sheet.GetRowValues(3, 1, -1));
        }

        [Fact]
        public void CopyCellStyleToRowRestylesExistingCells()
        {
            Sheet sheet = new Workbook()["S"];
            sheet.SetRowValues(0, 0, "a", "b");
            sheet[1][0].Set("styled");
            sheet[1][0].IsBold = true;
            // Only the two cells row 0 already has take the bold style, not column 2, and a source
            // cell at [5][5] that was never set throws.
            sheet[0].CopyCellStyleToRow(sheet[1][0]);
            Assert.True(sheet[0][0].IsBold && sheet[0][1].IsBold);
            Assert.False(sheet[0][2].IsBold);
            Assert.Throws<ArgumentNullException>(() => sheet[0].CopyCellStyleToRow(sheet[5][5]));
        }
    }
}
