/*
 * End-to-end tests that run the program's entry points inside the test process. Each test works in
 * a new temp folder that the constructor makes current and Dispose removes. Run calls a private
 * static Program method by reflection and captures what it prints. RunWithWindow adds an idle-time
 * handler that reads the report window's lines and closes it, so the run can finish. PDF output is
 * checked through the text that pdftotext extracts. Parallel runs are turned off because the
 * current directory, Console.Out and Program's static fields are shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElreZa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElreZa.Tests
{
    /// <summary>
    /// The jobs as a user starts them. Report work runs behind the licence check, from Main2.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Dispose restores this directory, so later tests and the runner see their own directory
        /// again.
        /// </summary>
        private readonly string previousDirectory = Environment.CurrentDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(folder);
            // Relative names in the arguments, such as data.csv and out.pdf, resolve against this
            // folder.
            Environment.CurrentDirectory = folder;
            // The data has three columns and two rows, which the Rows: 2 and Columns: 3 lines and
            // the rendered text must match.
            File.WriteAllText("data.csv", "Id,Name,Age\n1,Alice,30\n2,Bob,25\n");
            // An empty root element is enough for the XML load to succeed. bad.mrt is not XML, so
            // Load throws on it.
            File.WriteAllText("report.mrt", "<StiSerializer application=\"StiReport\" />");
            File.WriteAllText("bad.mrt", "not a template");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDirectory;
            // The recursive delete also removes any PDF a test wrote.
            Directory.Delete(folder, true);
        }

        private static string Run(string method, params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The argument array is passed as the method's single parameter. An exception
                // thrown inside the method surfaces as a TargetInvocationException.
                typeof(Program).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                // Console.Out is restored even on failure, so later output reaches the real
                // console.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Runs Main2 and, once its window is up, reads the window's lines and closes it.
        /// </summary>
        private static string[] RunWithWindow(out string output, params string[] args)
        {
            string[] lines = null;
            // Application.Idle fires once the message loop that runs the window has no messages
            // left, which happens after the window is up.
            EventHandler closeWindow = (sender, e) =>
            {
                // The report window is found by its type name. The check for null lines makes the
                // read happen only once, even if Idle fires again while the window closes.
                Form form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name.Contains("Sti"));
                if (form != null && lines == null)
                {
                    lines = form.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
                    form.Close();
                }
            };
            Application.Idle += closeWindow;
            try
            {
                output = Run("Main2", args);
            }
            finally
            {
                // The handler is unhooked so it cannot close windows in later tests.
                Application.Idle -= closeWindow;
            }
            return lines;
        }

        private static string PdfText(string path)
        {
            // Given "-" as the output file, pdftotext writes the extracted text to standard
            // output.
            Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading all the output before WaitForExit keeps a full pipe from blocking the child
            // process.
            string text = pdftotext.StandardOutput.ReadToEnd();
            pdftotext.WaitForExit();
            return text;
        }

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            Assert.StartsWith("Usage: -showreport | -designreport", Run("Main"));
        }

        [Fact]
        public void LicenceCheckStopsTheStartBeforeAnyReportWork()
        {
            // A separate mono process runs the real Main, which performs the licence check that
            // Main2 skips. The child inherits the temp folder as its working directory.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" -writepdf out.pdf -csvdata data.csv")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process elreza = Process.Start(start))
            {
                string output = elreza.StandardOutput.ReadToEnd();
                // Standard error is drained too, so the child never stalls on a full pipe.
                elreza.StandardError.ReadToEnd();
                // The test waits up to 60 seconds. A non-zero exit code and a missing PDF show
                // that the start was stopped.
                Assert.True(elreza.WaitForExit(60000));
                Assert.NotEqual(0, elreza.ExitCode);
                Assert.DoesNotContain("Writing PDF", output);
            }
            Assert.False(File.Exists("out.pdf"));
        }

        [Fact]
        public void WritePdfWritesTheTemplateTitleAndEveryRowOnce()
        {
            string output = Run("Main2", "-writepdf", "out.pdf", "-reportfile", "report.mrt", "-csvdata", "data.csv");

            // The row and column counts are printed as two consecutive lines.
            Assert.Contains("Rows: 2" + Environment.NewLine + "Columns: 3", output);
            Assert.Contains("Writing PDF file: " + Path.Combine(folder, "out.pdf"), output);
            Assert.EndsWith("Done." + Environment.NewLine, output);
            string[] text = PdfText("out.pdf").Split('\n');
            // The title comes from the template's file name, followed by the table name and the
            // header with its fields joined by commas.
            Assert.Equal(new[] { "report", "MyTable", "Id, Name, Age" }, text.Take(3));
            // Assert.Single on the split lines checks that each row appears exactly once.
            Assert.Single(text, "1, Alice, 30");
            Assert.Single(text, "2, Bob, 25");
        }

        [Fact]
        public void OpenPdfHandsTheWrittenPdfToTheShell()
        {
            // No template or CSV is given, yet the PDF is still written.
            string output = Run("Main2", "-writepdf", "out.pdf", "-openpdf");

            Assert.True(File.Exists("out.pdf"));
            // Mono here has no program to open a PDF with and refuses to run the file itself.
            Assert.Contains("Access denied", output);
            Assert.EndsWith("Done." + Environment.NewLine, output);
        }

        [Fact]
        public void ShowReportListsTheRowsUntilTheViewerIsClosed()
        {
            string output;
            string[] lines = RunWithWindow(out output, "-showreport", "-csvdata", "data.csv");

            // Without -reportfile the title is empty, so the first line is an empty string.
            Assert.Equal(new[] { "", "MyTable", "Id, Name, Age", "1, Alice, 30", "2, Bob, 25" }, lines);
            Assert.EndsWith("Showing report..." + Environment.NewLine + "Done." + Environment.NewLine, output);
        }

        [Fact]
        public void DesignReportShowsTheTemplateAndItsDataUntilTheDesignerIsClosed()
        {
            string output;
            string[] lines;
            try
            {
                lines = RunWithWindow(out output, "-designreport", "-reportfile", "report.mrt", "-csvdata", "data.csv");
            }
            finally
            {
                // This resets Program's static designReport field so it does not carry over into
                // later Main2 runs in this process.
                typeof(Program).GetField("designReport", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }

            // The designer lists the title, the data source and each column indented by four
            // spaces.
            Assert.Equal(new[] { "report", "MyTable", "    Id", "    Name", "    Age" }, lines);
            Assert.EndsWith("Designing report..." + Environment.NewLine + "Done." + Environment.NewLine, output);
        }

        /// <summary>
        /// The stops value says whether the run ends early: true means no "Done." line and no
        /// out.pdf. For a bad template or an unreachable output folder, the message is printed and
        /// the run still reaches "Done.".
        /// </summary>
        [Theory]
        [InlineData("No action specified", true, "-csvdata", "data.csv")]
        [InlineData("Report file '", true, "-writepdf", "out.pdf", "-reportfile", "missing.mrt")]
        [InlineData("Report file '", true, "-writepdf", "out.pdf", "-csvdata", "missing.csv")]
        [InlineData("Error loading report file", false, "-writepdf", "out.pdf", "-reportfile", "bad.mrt")]
        [InlineData("Could not find a part of the path", false, "-writepdf", "no/such/out.pdf")]
        public void MistakesGiveTheProgramsOwnMessage(string message, bool stops, params string[] args)
        {
            string output = Run("Main2", args);

            Assert.Contains(message, output);
            // "Done." must be absent exactly when stops is true.
            Assert.Equal(stops, !output.Contains("Done."));
            if (stops)
            {
                Assert.False(File.Exists("out.pdf"));
            }
        }
    }
}
