/*
 * Runs three parts of the library in turn: a byte record written and read back in the same order,
 * a Roman numeral round trip, and a workbook saved to the temp folder and loaded again.
 */
using System;
using System.IO;
using GallaVia;
using GallaVia.Excel;

namespace GallaVia.Example
{
    public static class Example
    {
        public static void Main()
        {
            // A record written with ByteList and read back in the same order with ByteArray.
            ByteArray record = new ByteList().Append(42).Append(3.5).Append("Grüße").ToByteArray();
            record.Update(out int number).Update(out double fraction).Update(out string text);
            Console.WriteLine($"Record: {number}, {fraction}, {text}");

            string roman = 1994.ToRoman();
            Console.WriteLine($"Roman: 1994 -> {roman} -> {roman.FromRoman()}");

            string path = Path.Combine(Path.GetTempPath(), "gallavia-example");
            var workbook = new Workbook();
            workbook["Sales"].Get(0).SetNext("Apples").SetNext(12.5);
            // Save gets the path without an extension, and what it returns is disposed before Load
            // reads that same path back.
            workbook.Save(path).Dispose();

            Workbook loaded = Workbook.Load(path);
            loaded.GetSheet("Sales").Get(0, 1, out double apples);
            Console.WriteLine($"Workbook: Sales!B1 = {apples}");
        }
    }
}
