/*
 * Wraps an NPOI xlsx workbook and creates a new Sheet wrapper on every sheet lookup. It saves or
 * loads the workbook through FileManager streams. Paths passed to Save and Load get the .xlsx
 * extension appended when it is missing. Enumeration hands out a wrapper for each sheet by index
 * until NumberOfSheets is reached.
 */
using GallaVia.Files;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace GallaVia.Excel
{
	public class Workbook : IEnumerable<Sheet>
	{
		internal IWorkbook GetIWorkbook { get; }

		/// <summary>
		/// Looking up a name that does not exist creates that sheet.
		/// </summary>
		public Sheet this[string name] => GetOrCreateSheet(name);

		/// <summary>
		/// Create new xlsx Workbook object.
		/// </summary>
		public Workbook() => GetIWorkbook = new XSSFWorkbook();

		protected Workbook(IWorkbook iworkbook) => GetIWorkbook = iworkbook;

		public Sheet GetSheetAt(int index) => new Sheet(this, GetIWorkbook.GetSheetAt(index));

		/// <summary>
		/// Wraps whatever NPOI returns, so a missing name gives a Sheet around null.
		/// </summary>
		public Sheet GetSheet(string name) => new Sheet(this, GetIWorkbook.GetSheet(name));

		public Sheet CreateSheet(string name) => new Sheet(this, GetIWorkbook.CreateSheet(name));

		public Sheet GetOrCreateSheet(string name) => new Sheet(this, GetIWorkbook.GetSheet(name) ?? GetIWorkbook.CreateSheet(name));

		public FileManager Save(string filePath)
		{
			if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));
			// Example: "report" becomes "report.xlsx", while "report.xlsx" is left unchanged.
			if (!filePath.EndsWith(GetFileExtension)) filePath += GetFileExtension;
			FileManager fm = FileManager.Create(filePath);
			using FileStream fs = fm.GetWriteStream(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			// The stream is closed by the using declaration when the method returns, after the
			// whole workbook has been written.
			GetIWorkbook.Write(fs, false);
			return fm;
		}

		public static Workbook Load(string filePath)
		{
			if (!filePath.EndsWith(GetFileExtension)) filePath += GetFileExtension;
			// The existence check runs on the path after the extension is added.
			if (!File.Exists(filePath)) throw new ArgumentException("File does not exist", nameof(filePath));
			using FileManager fileManager = new FileManager(filePath);
			using FileStream fileStream = fileManager.GetReadStream(FileMode.Open, FileAccess.Read, FileShare.Read);
			// Both the stream and the FileManager are disposed by their using declarations when
			// the method returns.
			return new Workbook(new XSSFWorkbook(fileStream));
		}

		public static string GetFileExtension => ".xlsx";

		public int NumberOfSheets => GetIWorkbook.NumberOfSheets;

		/// <summary>
		/// Same value as NumberOfSheets.
		/// </summary>
		public int SheetCount => GetIWorkbook.NumberOfSheets;

		public IEnumerator<Sheet> GetEnumerator() => new SheetEnumerator<Sheet>(this);

		IEnumerator IEnumerable.GetEnumerator() => new SheetEnumerator<Sheet>(this);

		public class SheetEnumerator<T> : IEnumerator<T> where T : Sheet
		{
			private Workbook workbook;
			private int index = -1;

			private T current = null;
			public T Current { get => current; private set => current = value; }

			public SheetEnumerator(Workbook workbook) => this.workbook = workbook ?? throw new ArgumentNullException(nameof(workbook));

			object IEnumerator.Current => Current;

			public bool MoveNext()
			{
				// Each step builds a fresh wrapper through GetSheetAt.
				if (++index < workbook.NumberOfSheets)
				{
					Current = (T)workbook.GetSheetAt(index);
					return true;
				}
				else return false;
			}

			public void Reset() => index = -1;

			public void Dispose() { }
		}
	}
}
