// Stand-in for WHC.Framework.Commons.Excel (not served here): writes a table to an .xlsx file with NPOI.
using System;
using System.Data;
using System.IO;
using NPOI.XSSF.UserModel;

namespace WHC.Framework.Commons.Excel
{
    public static class NOPItExcelHelper
    {
        /// <summary>Optional title row, a header row of column captions, then one row per data row.</summary>
        public static void DataTableToExcel(DataTable table, string fileName, string title = null)
        {
            var wb = new XSSFWorkbook();
            var sheet = wb.CreateSheet("Sheet1");
            int r = 0;
            if (!string.IsNullOrEmpty(title)) sheet.CreateRow(r++).CreateCell(0).SetCellValue(title);
            var head = sheet.CreateRow(r++);
            for (int c = 0; c < table.Columns.Count; c++) head.CreateCell(c).SetCellValue(table.Columns[c].Caption);
            foreach (DataRow row in table.Rows)
            {
                var x = sheet.CreateRow(r++);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    object v = row[c];
                    if (v is decimal || v is double || v is float || v is int || v is long) x.CreateCell(c).SetCellValue(Convert.ToDouble(v));
                    else x.CreateCell(c).SetCellValue(Convert.ToString(v));
                }
            }
            using (var fs = File.Create(fileName)) wb.Write(fs);
        }
    }
}
