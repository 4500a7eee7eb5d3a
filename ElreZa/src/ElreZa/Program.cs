/*
 * A command-line entry point that runs all report work only after a license check. Main starts an
 * STA thread running the license form and blocks on a ManualResetEvent until the LicenseChecked
 * handler has stored the result in a static flag. Only on success does it pass the same arguments
 * to Main2. Main2 parses switches, optionally loads a report file and a CSV file turned into a
 * DataSet, and registers the data with a Stimulsoft report. It then shows, designs and exports the
 * report to PDF, in that order, for whichever of these were requested.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ElreZa
{
    internal class Program
    {
        /// <summary>
        /// Set once by the license thread's handler and waited on by Main. It starts unsignalled
        /// and is never reset.
        /// </summary>
        private static ManualResetEvent licenseCheckCompleted = new ManualResetEvent(false);
        /// <summary>
        /// Written on the license thread before the event is set, and read by Main only after
        /// WaitOne returns.
        /// </summary>
        private static bool isLicensed = false;
        private static bool designReport = false;

        [STAThread]
        static void Main2(string[] args)
        {
            string licenseKey = @"YOUR-STIMULSOFT-LICENSE-KEY";
            bool showReport = false;
            bool writePDF = false;
            bool openPDF = false;
            string reportLoadFile = string.Empty;
            string csvFilePath = string.Empty;
            string outputFilePath = string.Empty;
            System.Data.DataSet dataSet = null;

            // Set the license key for StiLicense
            Stimulsoft.Base.StiLicense.Key = licenseKey;

            // Enable visual styles for the application
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Parse command-line arguments to determine the desired action
            for (int i = 0; i < args.Length; i++)
            {
                // Switches are matched without regard to case, and unknown arguments are ignored.
                // Example: "-WritePDF out.pdf" sets writePDF and takes out.pdf as the output path.
                switch (args[i].ToLower())
                {
                    case "-showreport":
                        showReport = true;
                        break;
                    case "-designreport":
                        designReport = true;
                        break;
                    case "-openpdf":
                        openPDF = true;
                        break;
                    case "-writepdf":
                        // A value-taking switch given as the last argument is ignored, so
                        // "-writepdf" alone leaves writePDF false. Otherwise ++i consumes the
                        // value so it is not parsed as a switch.
                        if (i + 1 < args.Length)
                        {
                            outputFilePath = args[++i];
                            // Relative paths resolve against the current working directory, so the
                            // export and Process.Start get an absolute path.
                            outputFilePath = System.IO.Path.GetFullPath(outputFilePath); // Ensure full path
                            writePDF = true;
                        }
                        break;
                    case "-reportfile":
                        if (i + 1 < args.Length)
                        {
                            reportLoadFile = args[++i];
                            reportLoadFile = System.IO.Path.GetFullPath(reportLoadFile); // Ensure full path
                        }
                        break;
                    case "-csvdata":
                        if (i + 1 < args.Length)
                        {
                            csvFilePath = args[++i];
                            csvFilePath = System.IO.Path.GetFullPath(csvFilePath); // Ensure full path
                        }
                        break;
                }
            }

            // Load the report and configure it based on the command-line arguments
            if (!string.IsNullOrEmpty(reportLoadFile))
            {
                // A named report or CSV file that does not exist ends the run before any report
                // object is created.
                if (!System.IO.File.Exists(reportLoadFile))
                {
                    Console.WriteLine("Report file '" + reportLoadFile + "' does not exist.");
                    return;
                }
                else
                {
                    Console.WriteLine("Using report file: " + reportLoadFile);
                }
            }

            if (!string.IsNullOrEmpty(csvFilePath))
            {
                if (!System.IO.File.Exists(csvFilePath))
                {
                    Console.WriteLine("Report file '" + csvFilePath + "' does not exist.");
                    return;
                }

                Console.WriteLine("Using CSV data file: " + csvFilePath);
                try
                {
                    // A CSV read failure is only logged; dataSet stays null and the report is
                    // built without registered CSV data.
                    System.Data.DataTable dataTable = CsvReader.ReadCsv(csvFilePath);

                    if (dataTable != null)
                    {
                        Console.WriteLine($"Rows: {dataTable.Rows.Count}");
                        Console.WriteLine($"Columns: {dataTable.Columns.Count}");

                        // Create the DataSet and add the DataTable
                        dataSet = new System.Data.DataSet();
                        dataSet.DataSetName = "MyDataSet";

                        // The names are fixed: the table is always MyTable inside MyDataSet,
                        // whatever the CSV file is called.
                        dataTable.TableName = "MyTable";
                        dataSet.Tables.Add(dataTable);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading CSV data file: " + csvFilePath + "\n" + ex.Message);
                }
            }

            Stimulsoft.Report.StiReport myReport = new Stimulsoft.Report.StiReport();

            // Without -reportfile the report stays the empty one just created. A load error is
            // only logged, and processing continues with the other steps.
            if (reportLoadFile != null && reportLoadFile != "")
            {
                try
                {
                    myReport.Load(reportLoadFile);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error loading report file: " + reportLoadFile + "\n" + e.Message);
                }
            }

            // Add the data source to the report
            if (dataSet != null)
            {
                // Removes the report's database entries, registers the data set under the name
                // Data, and synchronizes the dictionary so its data sources follow the registered
                // tables.
                myReport.Dictionary.Databases.Clear();
                myReport.RegData("Data", dataSet, false);
                myReport.Dictionary.Synchronize();
            }

            // Show the report if requested
            if (showReport)
            {
                Console.WriteLine("Showing report...");
                // Show and design both set per-monitor DPI awareness and visual styles before
                // opening their windows.
                Stimulsoft.Report.Win.StiDpiAwarenessHelper.SetPerMonitorDpiAware();
                Application.EnableVisualStyles();
                myReport.Show();

                // Find the form of the report
                Form reportForm = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name.Contains("Sti"));
                // The first open form whose type name contains Sti is taken as the viewer. Closing
                // it calls Application.Exit, which ends the parameterless Application.Run below so
                // Main2 can continue with the remaining actions.
                if (reportForm != null)
                {
                    reportForm.FormClosed += (sender, e) => Application.Exit();
                }

                // Start the application message loop
                Application.Run();
            }

            // Design the report if requested
            if (designReport)
            {
                Console.WriteLine("Designing report...");

                // Turns on the flag read by DebugManager.MainConsoleWriteLine, so its messages
                // reach the console while designing.
                Reports.DebugManager.DesignReport = true;

                Stimulsoft.Report.Win.StiDpiAwarenessHelper.SetPerMonitorDpiAware();
                Application.EnableVisualStyles();
                myReport.Design();
            }

            // Write the report to a PDF file if requested
            if (writePDF)
            {
                Console.WriteLine("Writing PDF file: " + outputFilePath);
                // The custom function is registered before rendering so a report expression using
                // it can be resolved. Any error in registering, rendering, exporting or opening is
                // only printed, and the run still reaches Done.
                try
                {
                    // Register functions before report rendering
                    CustomFunctions.RegisterCustomFunctions();

                    if (dataSet != null)
                    {
                        myReport.RegData("Data", dataSet, false);
                    }

                    // Render(false) builds the pages without a progress window; ExportDocument
                    // then writes them as PDF to the absolute output path.
                    myReport.Render(false);
                    myReport.ExportDocument(Stimulsoft.Report.StiExportFormat.Pdf, outputFilePath);
                    if (openPDF)
                    {
                        // Starts the PDF path through the shell, so the file opens in whatever
                        // application is associated with it.
                        System.Diagnostics.Process.Start(outputFilePath);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            // Check if no action was performed and exit with a message
            if (!showReport && !designReport && !writePDF)
            {
                // Reached after any loading work when none of the three actions was requested.
                // -openpdf without -writepdf also ends here, with nothing exported.
                Console.WriteLine("No action specified. Please specify one of the following: -showreport, -designreport, -writepdf <file>. optionally: -openpdf, -reportfile <file> and -csvdata <file>");
                return;
            }

            Console.WriteLine("Done.");
        }

        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments only the usage line is printed, and no license check runs.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: -showreport | -designreport | -openpdf | -writepdf <filename> | -reportfile <filename> | -csvdata <filename>");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Start STAThread for the license check
            Thread licenseCheckThread = new Thread(() => {

                // Create a new invisible form
                InvisibleForm invisibleForm = new InvisibleForm();

                // Subscribe to the LicenseChecked event inside this thread
                invisibleForm.licenseChecker.LicenseChecked += (sender, e) =>
                {
                    // This handler was added after the one InvisibleForm subscribes in its
                    // constructor, so it runs second. On failure, the message box has already been
                    // dismissed and Application.Exit called before Main is released.
                    isLicensed = e.IsLicensed;
                    licenseCheckCompleted.Set(); // Signal that the license check is complete
                    if (!isLicensed)
                    {
                        // ExitThread ends this thread's message loop, so the thread can finish.
                        Application.ExitThread();
                    }
                };

                // Runs a message loop for the form. The form's Load handler performs the check,
                // which raises the event on this thread.
                Application.Run(invisibleForm);
            });
            // The thread hosts an ActiveX control and a WinForms loop, both of which need a
            // single-threaded apartment.
            licenseCheckThread.SetApartmentState(ApartmentState.STA); // Set the thread's apartment state to STA
            licenseCheckThread.Start();

            // Wait for the license check to complete
            licenseCheckCompleted.WaitOne();


            // Proceed with the main part of the program
            if (isLicensed)
            {
                Main2(args);
            }
            else
            {
                Console.WriteLine("License check failed. Exiting application.");
                Application.Exit();
            }

        }

    }
}
