/*
 * Reads a comma-separated text file into a DataTable. The first line supplies the column names,
 * and each later line is added as a row of string values.
 */
using System;
using System.Data;
using System.IO;

public class CsvReader
{
    public static DataTable ReadCsv(string filePath)
    {
        DataTable dt = new DataTable();
        bool first = true;

        using (StreamReader sr = new StreamReader(filePath))
        {
            while (!sr.EndOfStream)
            {
                // Splits on every comma. A line with more values than there are header columns
                // makes Rows.Add throw, and a line with fewer values leaves the remaining cells
                // empty.
                string[] values = sr.ReadLine().Split(',');
                if (first)
                {
                    foreach (string columnName in values)
                    {
                        // A repeated header name makes Columns.Add throw DuplicateNameException,
                        // so the whole read fails.
                        dt.Columns.Add(columnName);
                    }
                    first = false;
                }
                else
                {
                    dt.Rows.Add(values);
                }
            }
        }

        return dt;
    }
}
