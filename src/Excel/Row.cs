/*
 * Provides the row layer between Sheet and Cell. Extension helpers fetch or create NPOI rows and
 * cells. A Row wrapper, like Cell, resolves its IRow lazily and caches it once found. Cells are
 * addressed either by explicit column or through a shared cursor that each GetNext and SetNext
 * call reads and advances. Enumeration walks only the cells that physically exist and hands out
 * Cell wrappers for their real column indexes.
 */
using NPOI.SS.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GallaVia.Excel
{
	internal static class Extensions
	{
		/// <summary>
		/// A null sheet yields null instead of throwing, which lets the Sheet and Row helpers chain
		/// with null-conditional calls.
		/// </summary>
		internal static IRow GetOrCreateRow(this ISheet isheet, int row)
		{
			IRow irow = isheet?.GetRow(row);
			if (irow == null) irow = isheet?.CreateRow(row);
			return irow;
		}

		internal static ICell GetOrCreateCell(this IRow irow, int cell)
		{
			ICell icell = irow?.GetCell(cell);
			if (icell == null) icell = irow?.CreateCell(cell);
			return icell;
		}
	}

	/// <summary>
	/// <para><see cref="SetNext"/> / <see cref="GetNext"/> should always be the preferred method.</para>
	/// <para>Alternating Set Col and Next Col will not work. Either use either always or never.</para>
	/// </summary>
	public class Row : IEnumerable<Cell>
	{
		/// <summary>
		/// Cached IRow; stays null until the row exists in the sheet.
		/// </summary>
		private IRow irow;

		public Cell this[int col] => Get(col);

		public Sheet GetSheet { get; }

		public int Index { get; }

		/// <summary>
		/// Column cursor for GetNext and SetNext. It starts at 0 and advances by one per call
		/// whatever the value type, so SetNext("a").SetNext(2.0) writes columns 0 and 1.
		/// </summary>
		private int ColIndex { get; set; } = 0;

		public Row(Sheet sheet, int row)
		{
			GetSheet = sheet;
			Index = row;
		}

		/// <summary>
		/// Returns existing IRow. May be null.
		/// </summary>
		internal IRow GetIRow => irow ?? (irow = GetSheet.GetRow(Index));

		/// <summary>
		/// Returns existing IRow or creates a new one.
		/// </summary>
		private IRow GetOrCreateIRow => irow ?? (irow = GetSheet.GetOrCreateRow(Index));

		internal ICell GetICell(int col) => GetIRow?.GetCell(col);

		internal ICell GetOrCreateICell(int col) => GetOrCreateIRow?.GetOrCreateCell(col);

		/// <summary>
		/// A missing row gives a null count, and the lifted comparison null &gt; 0 is false.
		/// </summary>
		public bool HasAnyCells => GetIRow?.PhysicalNumberOfCells > 0;

		/// <summary>
		/// Counts cells that physically exist, not the last column: a row with cells only in
		/// columns 0 and 3 returns 2.
		/// </summary>
		public int GetColCount() => GetIRow?.Cells.Count ?? 0;

		/// <summary>
		/// Only builds the wrapper; no IRow or ICell is created until a setter on the Cell runs.
		/// </summary>
		public Cell Get(int col) => new Cell(this, col);

		public void Get(int col, out Cell cell)
		{
			cell = new Cell(this, col);
		}

		/// <summary>
		/// Same as Get: creation is left to the Cell's own setters.
		/// </summary>
		public void GetOrCreate(int col, out Cell cell)
		{
			cell = new Cell(this, col);
		}

		public void Get(int col, out string value) => Get(col).Get(out value);

		public void Set(int col, string value) => Get(col).Set(value);

		public void Get(int col, out bool value) => Get(col).Get(out value);

		public void Set(int col, bool value) => Get(col).Set(value);

		public void Get(int col, out DateTime value) => Get(col).Get(out value);

		public void Set(int col, DateTime value) => Get(col).Set(value);

		public void Get(int col, out double value) => Get(col).Get(out value);

		public void Set(int col, double value) => Get(col).Set(value);

		public Row GetNext(out string value)
		{
			Get(ColIndex++, out value);
			return this;
		}

		public Row SetNext(string value)
		{
			GetOrCreateICell(ColIndex++)?.SetCellValue(value);
			return this;
		}

		public Row GetNext(out bool value)
		{
			Get(ColIndex++, out value);
			return this;
		}

		public Row SetNext(bool value)
		{
			GetOrCreateICell(ColIndex++).SetCellValue(value);
			return this;
		}

		public Row GetNext(out DateTime value)
		{
			// Reads the cell directly rather than through Cell.Get. An absent cell gives
			// DateTime.MinValue and still advances the cursor.
			value = GetICell(ColIndex++)?.DateCellValue ?? DateTime.MinValue;
			return this;
		}

		public Row SetNext(DateTime value)
		{
			GetOrCreateICell(ColIndex++).SetCellValue(value);
			return this;
		}

		public Row GetNext(out double value)
		{
			value = GetICell(ColIndex++)?.NumericCellValue ?? 0;
			return this;
		}

		public Row SetNext(double value)
		{
			GetOrCreateICell(ColIndex++).SetCellValue(value);
			return this;
		}

		public bool GetIsMergedCell(int col) => Get(col).IsMerged;

		public IEnumerator<Cell> GetEnumerator() => new CellEnumerator(this);
		IEnumerator IEnumerable.GetEnumerator() => new CellEnumerator(this);

		public class CellEnumerator : IEnumerator<Cell>
		{
			private readonly Row row;
			private int index = -1;

			public Cell Current { get; private set; } = null;

			public CellEnumerator(Row row) => this.row = row ?? throw new ArgumentNullException(nameof(row));

			object IEnumerator.Current => Current;

			public bool MoveNext()
			{
				// The row is looked up on each step, so a row created during enumeration starts
				// yielding cells. Gaps between columns are skipped because only physical cells are
				// listed.
				if (row.GetIRow?.Cells != null && ++index < row.GetIRow.Cells.Count)
				{
					Current = new Cell(row, row.GetIRow.Cells[index].ColumnIndex);
					return true;
				}
				Current = null;
				return false;
			}

			public void Reset() => index = -1;

			public void Dispose() { }
		}

		/// <summary>
		/// The default style of new cells is based on A1, which is unchangable. This will change the style of all cells to the styling of the provided cell.
		/// </summary>
		/// <param name="cell"></param>
		public void CopyCellStyleToRow(Cell cell)
		{
			// Every existing cell of this row gets the same style object, so later changes to that
			// style show in all of them. Columns with no cell are left alone.
			ICellStyle style = cell.GetICellStyle ?? throw new ArgumentNullException(nameof(cell), "Provided cell has null style");
			foreach (Cell rowCell in this)
			{
				if (rowCell.GetICell != null) rowCell.GetICell.CellStyle = style;
			}
		}
	}
}
