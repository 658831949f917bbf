/*
 * Wraps one NPOI cell addressed by its Row and column, and finds or creates the underlying ICell
 * only when it is first needed, caching it afterwards. Readers use GetICell, which returns null
 * when the row or cell does not exist, so getters on an absent cell yield defaults without
 * touching the sheet. Setters use GetOrCreateICell instead. Style flags such as bold are changed
 * by looking for a workbook font that matches the current font with one property altered; a new
 * font is created only if none matches, and is then assigned to the cell.
 */
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Linq;

namespace GallaVia.Excel
{
	public class Cell
	{
		internal ICell cell;

		public Row GetRow { get; }

		public int Col { get; }

		/// <summary>
		/// Only a non-null result is cached, so reads on an absent cell ask the row again each time
		/// and pick up a cell created later.
		/// </summary>
		internal ICell GetICell => cell ?? (cell = GetRow.GetICell(Col));

		internal ICell GetOrCreateICell => cell ?? (cell = GetRow.GetOrCreateICell(Col));

		internal IWorkbook GetIWorkbook => GetRow.GetSheet.Workbook.GetIWorkbook;

		internal ICellStyle GetICellStyle => GetICell?.CellStyle;

		internal IFont GetIFont => GetICellStyle?.GetFont(GetIWorkbook);


		public Cell(Row row, int col)
		{
			GetRow = row;
			Col = col;
		}

		#region Font 
		private IFont FindFont(
			bool? bold = null,
			short? color = null,
			short? fontHeight = null,
			string name = null,
			bool? italic = null,
			bool? strikeout = null,
			FontSuperScript? typeOffset = null,
			FontUnderlineType? underline = null
			)
		{
			// Unspecified properties are taken from the current font so only the requested one
			// changes; null when the cell has no font yet. The workbook takes the height in twips,
			// twenty to a point.
			return GetIFont == null ? null : GetIWorkbook.FindFont(
				bold ?? GetIFont.IsBold,
				color ?? GetIFont.Color,
				(short)((fontHeight ?? GetIFont.FontHeightInPoints.RoundToShort()) * 20),
				name ?? GetIFont.FontName,
				italic ?? GetIFont.IsItalic,
				strikeout ?? GetIFont.IsStrikeout,
				typeOffset ?? GetIFont.TypeOffset,
				underline ?? GetIFont.Underline
				);
		}

		private IFont CreateFont(
			bool? bold = null,
			short? color = null,
			short? fontHeight = null,
			string name = null,
			bool? italic = null,
			bool? strikeout = null,
			FontSuperScript? typeOffset = null,
			FontUnderlineType? underline = null
			)
		{
			// Forces the cell to exist first so GetIFont reads the style of the cell that will
			// receive the new font.
			_ = GetOrCreateICell;
			IFont oldFont = GetIFont;
			IFont newFont = GetIWorkbook.CreateFont();
			// Cloning copies every font property; the lines below then overwrite the ones this
			// method exposes and keep the others as they were.
			newFont.CloneStyleFrom(oldFont);
			newFont.IsBold = bold ?? oldFont.IsBold;
			newFont.Color = color ?? oldFont.Color;
			newFont.FontHeightInPoints = fontHeight ?? oldFont.FontHeightInPoints.RoundToShort();
			newFont.FontName = name ?? oldFont.FontName;
			newFont.IsItalic = italic ?? oldFont.IsItalic;
			newFont.IsStrikeout = strikeout ?? oldFont.IsStrikeout;
			newFont.TypeOffset = typeOffset ?? oldFont.TypeOffset;
			newFont.Underline = underline ?? oldFont.Underline;
			return newFont;
		}

		private IFont FindOrCreateFont(
			bool? bold = null,
			short? color = null,
			short? fontHeight = null,
			string name = null,
			bool? italic = null,
			bool? strikeout = null,
			FontSuperScript? typeOffset = null,
			FontUnderlineType? underline = null
			)
		{
			// Creating the cell before searching gives FindFont a current font to copy unchanged
			// properties from.
			_ = GetOrCreateICell;
			return FindFont(bold, color, fontHeight, name, italic, strikeout, typeOffset, underline)
				?? CreateFont(bold, color, fontHeight, name, italic, strikeout, typeOffset, underline);
		}

		internal void SetFont(IFont font)
		{
			// The cell is created if missing before the font is applied to it.
			CellUtil.SetFont(GetOrCreateICell, font);
		}

		public bool IsBold
		{
			get => GetIFont?.IsBold ?? false;
			set
			{
				// Returning early when nothing changes keeps the cell from being created. An
				// absent cell reads false, so setting false on it leaves the sheet untouched.
				if (IsBold == value) return;
				SetFont(FindOrCreateFont(bold: value));
			}
		}

		public bool IsItalic
		{
			get => GetIFont?.IsItalic ?? false;
			set
			{
				if (IsItalic == value) return;
				SetFont(FindOrCreateFont(italic: value));
			}
		}

		public bool IsStrikeout
		{
			get => GetIFont?.IsStrikeout ?? false;
			set
			{
				if (IsStrikeout == value) return;
				SetFont(FindOrCreateFont(strikeout: value));
			}
		}
		#endregion
		#region Get & Set
		/// <summary>
		/// Converts any cell type to text. Numbers use double.ToString in the current culture, and
		/// a formula yields its formula text rather than its result. A blank cell gives an empty
		/// string, while an absent cell gives null.
		/// </summary>
		public void Get(out string value)
		{
			value = null;
			if (GetICell == null) return;
			switch (GetICell.CellType)
			{
				case CellType.Numeric:
					value = GetICell.NumericCellValue.ToString();
					break;
				case CellType.String:
					value = GetICell.StringCellValue;
					break;
				case CellType.Formula:
					value = GetICell.CellFormula;
					break;
				case CellType.Blank:
					value = "";
					break;
				case CellType.Boolean:
					value = GetICell.BooleanCellValue.ToString();
					break;
				case CellType.Error:
					value = GetICell.ErrorCellValue.ToString();
					break;
				default:
					throw new InvalidCastException(string.Format("Cannot convert from {0} to {1}.",
						GetICell.CellType, typeof(string)));
			}
		}

		public void Set(string value) => GetOrCreateICell.SetCellValue(value);

		/// <summary>
		/// Numbers map to true only when above zero, so -1 and 0 read false. Text goes through
		/// bool.TryParse, so "True" or "false" in any case parse, and anything else leaves false.
		/// Formula and error cells throw.
		/// </summary>
		public void Get(out bool value)
		{
			value = false;
			if (GetICell == null) return;
			switch (GetICell.CellType)
			{
				case CellType.Numeric:
					value = GetICell.NumericCellValue > 0;
					break;
				case CellType.String:
					bool.TryParse(GetICell.StringCellValue, out value);
					break;
				case CellType.Formula:
					throw new InvalidCastException(string.Format("Cannot convert from {0} to {1}.",
						GetICell.CellType, value.GetType()));
				case CellType.Blank:
					break;
				case CellType.Boolean:
					value = GetICell.BooleanCellValue;
					break;
				case CellType.Error:
					throw new InvalidCastException(string.Format("Cannot convert from {0} to {1}.",
						GetICell.CellType, value.GetType()));
				default:
					throw new InvalidCastException(string.Format("Cannot convert from {0} to {1}.",
						GetICell.CellType, value.GetType()));
			}
		}

		public void Set(bool value) => GetOrCreateICell.SetCellValue(value);

		public void Get(out DateTime value)
		{
			// An absent cell reads as DateTime.MinValue.
			value = GetICell?.DateCellValue ?? DateTime.MinValue;
		}

		public void Set(DateTime value) => GetOrCreateICell.SetCellValue(value);

		public void Get(out double value)
		{
			// An absent cell reads as 0.
			value = GetICell?.NumericCellValue ?? 0;
		}

		public void Set(double value) => GetOrCreateICell.SetCellValue(value);

		#endregion
		/// <summary>
		/// False for an absent cell.
		/// </summary>
		public bool IsMerged => GetICell?.IsMergedCell ?? false;
	}
}
