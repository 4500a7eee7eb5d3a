// Stand-in for the Stimulsoft report library (not served here): a plain window in place of its
// viewer and designer, listing what it is given.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Stimulsoft.Report.Win
{
    public static class StiDpiAwarenessHelper
    {
        /// <summary>
        /// Nothing to do under Mono.
        /// </summary>
        public static void SetPerMonitorDpiAware()
        {
        }
    }

    public class StiReportForm : Form
    {
        public StiReportForm(string title, IEnumerable<string> lines)
        {
            Text = title;
            ClientSize = new System.Drawing.Size(800, 450);
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(lines.Cast<object>().ToArray());
            Controls.Add(list);
        }
    }
}
