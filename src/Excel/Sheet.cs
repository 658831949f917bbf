/*
 * Wraps one NPOI sheet and offers three ways in: typed reads and writes by row and column, Row
 * wrappers from the indexer or Get, and bulk string access to a run of cells in one row. Writes
 * create missing rows and cells through the shared extension helpers, while reads return null or a
 * default for anything absent. Enumeration yields a Row for every index up to the last row number,
 * including rows that do not exist yet.
 */
using NPOI.SS.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GallaVia.Excel
{
	public class Sheet : IEnumerable<Row>
	{
		private ISheet sheet;

		public Row this[int row] => Get(row);

		#region Get/Set Internals
		internal IRow GetRow(int row) => sheet?.GetRow(row);

		internal IRow GetOrCreateRow(int row) => sheet?.GetOrCreateRow(row);

		internal ICell GetCell(int row, int column) => sheet?.GetRow(row)?.GetCell(column);

		internal ICell GetOrCreateCell(int row, int column) => sheet?.GetOrCreateRow(row)?.GetOrCreateCell(column);
		#endregion

		public Row Get(int row) => new Row(this, row);

		#region Get/Set
		public void Get(int row, int column, out string value)
		{
			// Reads StringCellValue directly, unlike Cell.Get, which converts by cell type first.
			value = GetCell(row, column)?.StringCellValue;
		}

		public void Set(int row, int column, string value)
		{
			GetOrCreateCell(row, column)?.SetCellValue(value);
		}

		public void Get(int row, int column, out bool value)
		{
			value = GetCell(row, column)?.BooleanCellValue ?? false;
		}

		public void Set(int row, int column, bool value) => GetOrCreateCell(row, column).SetCellValue(value);

		public void Get(int row, int column, out DateTime value)
		{
			value = GetCell(row, column)?.DateCellValue ?? DateTime.MinValue;
		}

		public void Set(int row, int column, DateTime value) => GetOrCreateCell(row, column).SetCellValue(value);

		public void Get(int row, int column, out double value)
		{
			value = GetCell(row, column)?.NumericCellValue ?? 0;
		}

		public void Set(int row, int column, double value) => GetOrCreateCell(row, column).SetCellValue(value);
		#endregion

		public int LastRowNum { get => sheet.LastRowNum; }
		public Workbook Workbook { get; private set; }

		public string Name { get => sheet.SheetName; }

		internal Sheet(Workbook workbook, ISheet sheet)
		{
			Workbook = workbook;
			this.sheet = sheet;
		}

		/// <summary>
		/// Value i lands in column startIndex + i, so startIndex 2 with three values fills columns
		/// 2, 3 and 4.
		/// </summary>
		public void SetRowValues(int row, int startIndex = 0, params string[] cells)
		{
			IRow irow = sheet.GetOrCreateRow(row);
			for (int i = 0; i < cells.Length; i++) irow.GetOrCreateCell(i + startIndex).SetCellValue(cells[i]);
		}

		public string[] GetRowValues(int row, int length, int startIndex = 0)
		{
			IRow irow = sheet.GetRow(row);
			// An absent row returns null before the arguments are checked. Within a present row,
			// missing cells give null entries.
			if (irow == null) return null;
			if (length <= 0) throw new ArgumentOutOfRangeException(nameof(length), "length must be greater than zero.");
			if (startIndex < 0) throw new ArgumentOutOfRangeException(nameof(startIndex), "startIndex must be greater than or equal to zero.");
			string[] value = new string[length];
			for (int i = 0; i < length; i++) value[i] = irow.GetCell(i + startIndex)?.StringCellValue;
			return value;
		}

		public IEnumerator<Row> GetEnumerator() => new RowEnumerator(this);
		IEnumerator IEnumerable.GetEnumerator() => new RowEnumerator(this);

		public class RowEnumerator : IEnumerator<Row>
		{
			private readonly Sheet sheet;
			private int index = -1;

			public Row Current { get; private set; } = null;

			public RowEnumerator(Sheet sheet) => this.sheet = sheet ?? throw new ArgumentNullException(nameof(sheet));

			object IEnumerator.Current => Current;

			public bool MoveNext()
			{
				// Current is set before the bounds test, so on the final false call it holds a Row
				// one past LastRowNum. With LastRowNum 2 the rows yielded are 0, 1 and 2.
				Current = sheet.Get(++index);
				return index <= sheet.LastRowNum;
			}

			public void Reset() => index = -1;

			public void Dispose() { }
		}
	}
}
