/*
 * Adds a report function to Stimulsoft that counts the rows of a report data source whose named
 * column equals a given value, and returns that count with a colour name. RegisterCustomFunctions
 * must run before a report using the function is rendered; it points the engine at the static
 * CountAndApplyStyle method, whose result travels in CountAndStyle. Progress and every row
 * comparison are written to the console.
 */
using System;
using System.Collections.Generic;

using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;

namespace ElreZa
{
    public enum ReportAction
    {
        Show,
        Design
    }
public class CustomFunctions
    {
        public static void RegisterCustomFunctions()
        {
            // Binds the name CountAndApplyStyle, in category CustomCategory, to the static method
            // of the same name on this class. The three parameter types, names and descriptions
            // must stay in step with that method's signature, in the same order.
            StiFunctions.AddFunction(
                "CustomCategory",
                "CountAndApplyStyle",
                "CountAndApplyStyle",
                "Counts rows in a data source and determines a color.",
                typeof(CustomFunctions),
                typeof(CountAndStyle),
                "Returns count and color based on condition.",
                new Type[] { typeof(StiDataSource), typeof(string), typeof(string) },
                new string[] { "dataSource", "columnName", "value" },
                new string[] { "The data source", "The column name", "The value to match" }
            );
        }

        public static CountAndStyle CountAndApplyStyle(StiDataSource dataSource, string columnName, string value)
        {

            // A missing source, a missing row collection or an empty column name counts as zero
            // matches, so the caller gets Green rather than an error.
            if (dataSource == null || dataSource.Rows == null || string.IsNullOrEmpty(columnName))
            {
                Console.WriteLine("Data source, rows, or column name is null");
                return new CountAndStyle { Count = 0, Color = "Green" };
            }

            // Log all available columns for debugging
            Console.WriteLine("Available columns:");
            foreach (var column in dataSource.Columns)
            {
                var templateColumn = column as StiDataColumn;
                if (templateColumn != null)
                {
                    Console.WriteLine($"Column: {templateColumn.Name}");
                }
            }
            Console.WriteLine($"Total rows in data source: {dataSource.Rows.Count}");

            int count = 0;
            foreach (var row in dataSource.Rows)
            {
                // Entries that are not StiRow are logged and skipped, and they never add to the
                // count.
                var templateRow = row as Stimulsoft.Report.Dictionary.StiRow; // Fully qualify StiRow
                if (templateRow == null)
                {
                    Console.WriteLine("Row is null or invalid type");
                    continue;
                }

                // The cell is compared to value by exact, case-sensitive string equality; a null
                // cell gives null, which matches only a null value. Example: cells "A", "B", "A"
                // with value "A" give count 2.
                string columnValue = templateRow[columnName]?.ToString();
                bool isMatch = columnValue == value;
                Console.WriteLine($"Row: Column '{columnName}' value = '{columnValue}', Matches '{value}' = {isMatch}");
                if (isMatch)
                {
                    count++;
                }
            }

            Console.WriteLine($"Final count: {count}");
            // Any match at all turns the colour to Red: count 2 gives Red, and count 0 gives
            // Green.
            string color = count == 0 ? "Green" : "Red";
            return new CountAndStyle { Count = count, Color = color };
        }


    }

    public class CountAndStyle
    {
        public int Count { get; set; }
        public string Color { get; set; }
    }
}
