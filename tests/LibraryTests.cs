/*
 * Unit tests for the parts the program relies on: the licence check, the signature search in a
 * binary file, the CSV reader, the file hash and the custom report function. Each test writes its
 * input to a new temp file through Write and passes that path to the code under test. CSV data for
 * the report function follows the same route as in the program. ReadCsv builds a table, the table
 * goes into a DataSet registered on a StiReport, and Synchronize turns it into a data source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AxLicenseControlLib;
using ElreZa;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Xunit;

namespace ElreZa.Tests
{
    public class LibraryTests
    {
        private static string Write(string name, byte[] content)
        {
            // A dashless GUID placed before the name gives every call its own path, so tests never
            // share a file. The name only adds the extension.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private static string Write(string name, string content)
        {
            // The text is encoded as ASCII, so any character outside that range becomes '?' in the
            // file.
            return Write(name, Encoding.ASCII.GetBytes(content));
        }

        /// <summary>
        /// The data source the report library makes from CSV data, as Program registers it.
        /// </summary>
        private static StiDataSource DataSourceFromCsv(string csv)
        {
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(CsvReader.ReadCsv(Write(".csv", csv)));
            StiReport report = new StiReport();
            // Registering and then synchronizing makes one data source per table. With a single
            // table here, Single succeeds, and it throws if there is ever more or fewer than one.
            report.RegData("Data", dataSet, false);
            report.Dictionary.Synchronize();
            return report.Dictionary.DataSources.Single();
        }

        [Fact]
        public void LicenceCheckRefusesAndTellsOnceWhichStepFailed()
        {
            AxLicenseActiveXControl control = new AxLicenseActiveXControl();
            PredatorLicense license = new PredatorLicense(ref control);
            List<LicenseEventArgs> raised = new List<LicenseEventArgs>();
            license.LicenseChecked += (sender, e) => raised.Add(e);
            string error = null;

            // The check is expected to refuse here, and its message comes back through the ref
            // argument.
            Assert.False(license.CheckLicense(ref error));
            // Assert.Single fails on zero events or on several, so the check must raise
            // LicenseChecked exactly once.
            LicenseEventArgs checkedEvent = Assert.Single(raised);
            Assert.False(checkedEvent.IsLicensed);
            Assert.Equal("License error: PSLICENSE_ERRORCODE_FAILED - 1", error);
            Assert.Equal(error, checkedEvent.Error);
        }

        [Fact]
        public unsafe void GetSignatureFindsTheBlockPastTheHeaderOrGivesMinusOne()
        {
            // Each block is the first 32 bytes of the signature string followed by the bytes 1 to
            // 32, which makes 64 bytes.
            byte[] block = InternalVerificationTool.predatoir_signature_string.Take(32).Concat(Enumerable.Range(1, 32).Select(b => (byte)b)).ToArray();
            // A block inside the skipped 512-byte header is not seen.
            string signed = Write(".bin", new byte[100].Concat(block).Concat(new byte[500]).Concat(block).Concat(new byte[100]).ToArray());
            string unsigned = Write(".bin", new byte[800]);
            ulong chk, stamp;
            int fileLength, signedLength;

            // The file holds 100 zero bytes, a block at offset 100 and 500 zero bytes, then the
            // second block at 100 + 64 + 500 = 664. Only that second block lies past the header,
            // so 664 is the result.
            Assert.Equal(664, InternalVerificationTool.GetSignature(&chk, &stamp, &fileLength, &signedLength, signed, InternalVerificationTool.predatoir_signature_string));
            // A file of 800 zero bytes holds no block and gives -1.
            Assert.Equal(-1, InternalVerificationTool.GetSignature(&chk, &stamp, &fileLength, &signedLength, unsigned, InternalVerificationTool.predatoir_signature_string));
            // Even the file whose block GetSignature finds fails the full check, and so do the
            // unsigned file and an empty path.
            Assert.False(InternalVerificationTool.CheckPredatorInternalSignature(signed));
            Assert.False(InternalVerificationTool.CheckPredatorInternalSignature(unsigned));
            Assert.False(InternalVerificationTool.CheckPredatorInternalSignature(""));
        }

        [Fact]
        public void ReadCsvTakesColumnsFromTheHeaderAndARowFromEachLine()
        {
            // The header gives two columns. The line "2" has only one field, so its Name stays
            // DBNull, and the trailing newline adds no row.
            DataTable table = CsvReader.ReadCsv(Write(".csv", "Id,Name\n1,Alice\n2\n"));

            Assert.Equal(new[] { "Id", "Name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("Alice", table.Rows[0]["Name"]);
            Assert.True(table.Rows[1].IsNull("Name"));
            // A line with more fields than the header has columns is rejected with an
            // ArgumentException or a subclass of it.
            Assert.ThrowsAny<ArgumentException>(() => CsvReader.ReadCsv(Write(".csv", "Id\n1,2\n")));
        }

        [Fact]
        public void ComputeHashGivesTheSha256InLowercaseHex()
        {
            // The expected value is the SHA-256 digest of the three ASCII bytes "abc", written as
            // 64 lowercase hex digits.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", HashHelper.ComputeHash(Write(".txt", "abc")));
        }

        [Fact]
        public void CountAndApplyStyleIsRegisteredAndCountsExactMatches()
        {
            // Registration has to run before the lookup. The key is the category and the method
            // name joined by a dot.
            CustomFunctions.RegisterCustomFunctions();
            MethodInfo function = StiFunctions.Functions["CustomCategory.CountAndApplyStyle"];
            StiDataSource source = DataSourceFromCsv("Id,Name\n1,Alice\n2,Bob\n3,Alice\n");

            // The function is invoked through its MethodInfo, as a report expression would call
            // it, with the data source, the column name and the value to count.
            CountAndStyle red = (CountAndStyle)function.Invoke(null, new object[] { source, "Name", "Alice" });
            CountAndStyle green = (CountAndStyle)function.Invoke(null, new object[] { source, "Name", "alice" });
            // "Alice" occurs twice and gives Red, while "alice" matches nothing, so matching is
            // case-sensitive. A count of zero gives Green.
            Assert.Equal(new object[] { 2, "Red" }, new object[] { red.Count, red.Color });
            Assert.Equal(new object[] { 0, "Green" }, new object[] { green.Count, green.Color });
        }

        [Fact]
        public void CountAndApplyStyleGivesZeroAndGreenForBadInput()
        {
            // A null data source and an empty column name both give the zero-count, Green result
            // instead of throwing.
            foreach (CountAndStyle result in new[] {
                CustomFunctions.CountAndApplyStyle(null, "Name", "Alice"),
                CustomFunctions.CountAndApplyStyle(DataSourceFromCsv("Name\nAlice\n"), "", "Alice") })
            {
                Assert.Equal(0, result.Count);
                Assert.Equal("Green", result.Color);
            }
        }
    }
}
