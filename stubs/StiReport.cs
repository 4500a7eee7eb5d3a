// Stand-in for the Stimulsoft report library (not served here): loads an XML template, takes the
// registered data, lays it out as text lines and writes them to a PDF or shows them in a window.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Win;

namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        Pdf
    }

    public class StiReport
    {
        private const int LinesPerPage = 52;
        private string reportName = string.Empty;
        private List<string> renderedLines;

        public StiDictionary Dictionary { get; } = new StiDictionary();

        /// <summary>
        /// A file that is not XML throws; the template's file name becomes the report's title.
        /// </summary>
        public void Load(string path)
        {
            XDocument.Load(path);
            reportName = Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Registering a name again replaces its data. The stand-in does not use the flag.
        /// </summary>
        public void RegData(string name, DataSet dataSet, bool flag)
        {
            Dictionary.RegisteredData[name] = dataSet;
        }

        /// <summary>
        /// The title, then for each data source its name, its column names and a line per row.
        /// </summary>
        public void Render(bool showProgress)
        {
            renderedLines = new List<string> { reportName };
            foreach (StiDataSource source in Dictionary.DataSources)
            {
                renderedLines.Add(source.Name);
                renderedLines.Add(string.Join(", ", source.Columns.Select(c => c.Name)));
                renderedLines.AddRange(source.Rows.Select(row => string.Join(", ", source.Columns.Select(c => row[c.Name]))));
            }
        }

        /// <summary>
        /// Writes the rendered lines as a PDF 1.4 file in Helvetica, not embedded, 52 lines a page.
        /// </summary>
        public void ExportDocument(StiExportFormat format, string path)
        {
            if (renderedLines == null)
            {
                Render(false);
            }
            List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            StringBuilder kids = new StringBuilder();
            int pageCount = System.Math.Max(1, (renderedLines.Count + LinesPerPage - 1) / LinesPerPage);
            for (int page = 0; page < pageCount; page++)
            {
                StringBuilder text = new StringBuilder("BT /F1 10 Tf 14 TL 50 792 Td\n");
                foreach (string line in renderedLines.Skip(page * LinesPerPage).Take(LinesPerPage))
                {
                    text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                }
                text.Append("ET");
                kids.Append(objects.Count + 1).Append(" 0 R ");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>";

            // Latin-1 gives one byte a character, so string lengths are the byte offsets.
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Count; i++)
            {
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xrefOffset = pdf.Length;
            pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xrefOffset + "\n%%EOF\n");
            File.WriteAllBytes(path, Encoding.GetEncoding(28591).GetBytes(pdf.ToString()));
        }

        /// <summary>
        /// Opens a viewer window listing the rendered lines and returns at once.
        /// </summary>
        public void Show()
        {
            if (renderedLines == null)
            {
                Render(false);
            }
            new StiReportForm("Viewer - " + reportName, renderedLines).Show();
        }

        /// <summary>
        /// Opens the designer with the title and the data sources with their columns; returns
        /// when it is closed.
        /// </summary>
        public void Design()
        {
            List<string> lines = new List<string> { reportName };
            foreach (StiDataSource source in Dictionary.DataSources)
            {
                lines.Add(source.Name);
                lines.AddRange(source.Columns.Select(c => "    " + c.Name));
            }
            new StiReportForm("Designer - " + reportName, lines).ShowDialog();
        }
    }
}
