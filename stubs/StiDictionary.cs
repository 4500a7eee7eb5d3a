// Stand-in for the Stimulsoft report library (not served here): the report's data dictionary,
// its data sources and the registry of functions that report expressions can call.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        internal Dictionary<string, DataSet> RegisteredData { get; } = new Dictionary<string, DataSet>();

        /// <summary>
        /// Data connections; none are read from a template.
        /// </summary>
        public List<object> Databases { get; } = new List<object>();

        public List<StiDataSource> DataSources { get; } = new List<StiDataSource>();

        /// <summary>
        /// Makes one data source per table of the registered data.
        /// </summary>
        public void Synchronize()
        {
            DataSources.Clear();
            foreach (DataSet dataSet in RegisteredData.Values)
            {
                DataSources.AddRange(dataSet.Tables.Cast<DataTable>().Select(table => new StiDataSource(table)));
            }
        }
    }

    public class StiDataSource
    {
        internal StiDataSource(DataTable table)
        {
            Name = table.TableName;
            Columns = table.Columns.Cast<DataColumn>().Select(column => new StiDataColumn { Name = column.ColumnName }).ToList();
            Rows = table.Rows.Cast<DataRow>().Select(row => new StiRow(row)).ToList();
        }

        public string Name { get; }
        public List<StiDataColumn> Columns { get; }
        public List<StiRow> Rows { get; }
    }

    public class StiDataColumn
    {
        public string Name { get; internal set; }
    }

    public class StiRow
    {
        private readonly DataRow row;

        internal StiRow(DataRow row)
        {
            this.row = row;
        }

        /// <summary>
        /// The cell of that column; null for an empty cell or an unknown column.
        /// </summary>
        public object this[string columnName] => row.Table.Columns.Contains(columnName) && !row.IsNull(columnName) ? row[columnName] : null;
    }

    public static class StiFunctions
    {
        /// <summary>
        /// Registered functions by "category.name", as report expressions find them.
        /// </summary>
        public static Dictionary<string, MethodInfo> Functions { get; } = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// The method must exist on typeOfFunction with these argument types and names and this
        /// return type; the same name again replaces it.
        /// </summary>
        public static void AddFunction(string category, string groupFunctionName, string functionName, string description,
            Type typeOfFunction, Type returnType, string returnDescription, Type[] argumentTypes, string[] argumentNames, string[] argumentDescriptions)
        {
            MethodInfo method = typeOfFunction.GetMethod(functionName, argumentTypes);
            if (method == null || method.ReturnType != returnType || !method.GetParameters().Select(p => p.Name).SequenceEqual(argumentNames))
            {
                throw new ArgumentException("No method " + functionName + " on " + typeOfFunction.FullName + " fits this signature.");
            }
            Functions[category + "." + functionName] = method;
        }
    }
}
