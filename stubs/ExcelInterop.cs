// Stand-in for Microsoft.Office.Interop.Excel (Excel can't run here): reads the workbook with ExcelDataReader, 1-based like Excel.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// Does nothing in this stub; in Excel, Quit closes the application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string path)
        {
            var book = new Workbook { Name = Path.GetFileName(path) };
            using (var stream = File.OpenRead(path))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
                do
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray());
                    var range = new Range { data = rows };
                    book.Worksheets.list.Add(new Worksheet { Name = reader.Name, UsedRange = range, Cells = range });
                } while (reader.NextResult());
            return book;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Excel's Workbooks.Close closes every open workbook.
        /// </summary>
        public void Close() { }
    }

    public class Workbook
    {
        public string Name { get; set; }
        public Sheets Worksheets { get; } = new Sheets();
    }

    public class Sheets
    {
        internal List<Worksheet> list = new List<Worksheet>();
        public int Count => list.Count;
        public Worksheet this[int index] => list[index - 1];
    }

    public class Worksheet
    {
        public string Name { get; set; }
        public Range UsedRange { get; set; }
        public Range Cells { get; set; }
    }

    public class Range
    {
        internal List<object[]> data;
        public int Count { get; set; }
        public object Value { get; set; }
        public Range Rows => new Range { Count = data.Count };
        public Range Columns => new Range { Count = data.Count == 0 ? 0 : data.Max(r => r.Length) };
        public Range this[int row, int column] => new Range { Value = row <= data.Count && column <= data[row - 1].Length ? data[row - 1][column - 1] : null };
    }
}
