/*
 * Each test changes the sample database through RunFolder.Sql, runs the program once and checks
 * one rule in the output, log or flags. Row picks a type 2 record by its Field2 and Field3 values.
 * ExportedCount reads how many invoices are flagged.
 */
using System.Linq;
using Xunit;

namespace ExportAccpac.Tests
{
    /// <summary>The rules that the jobs rest on, each run on the sample database changed as the test needs.</summary>
    public class RuleTests
    {
        /// <summary>The fields of the type 2 record of invoice number iCount with the Field3 given.</summary>
        private static string[] Row(RunFolder run, string count, string label)
        {
            // fields[1] is Field2 and fields[2] is Field3. Single fails the test if no record or
            // more than one record matches.
            return run.Records("2").Select(line => line.Split(',')).Single(fields => fields[1] == count && fields[2] == label);
        }

        private static long ExportedCount(RunFolder run)
        {
            // SQLite's COUNT(*) comes back as a long. The tests below expect 1 when nothing new is
            // flagged, so the sample holds one invoice already flagged before any run.
            return (long)run.Sql("SELECT COUNT(*) FROM tblInvoice WHERE ysnExported = 1");
        }

        /// <summary>
        /// Each case sets the method and gives the expected Field5 account for an item line, an
        /// expense line and a line of an invoice with no equipment.
        /// </summary>
        [Theory]
        [InlineData("1", "4600-000", "4610-000", "4020-000")]
        [InlineData("2", "4700-000", "4710-000", "4700-000")]
        public void ItemAndExpenseAccountsFollowTheMethod(string method, string itemAccount, string expenseAccount, string noEquipmentAccount)
        {
            using (RunFolder run = new RunFolder())
            {
                // The method is bound as text to @p0.
                run.Sql("UPDATE tblAccounting_Preferences SET iAccountExportType = @p0", method);
                run.Run();

                Assert.Equal(itemAccount, Row(run, "1", "DRUM-01")[4]);
                Assert.Equal(expenseAccount, Row(run, "1", "Freight")[4]);
                // INV1004 has no contract or equipment, so it takes no prefix from INV1001.
                Assert.Equal(noEquipmentAccount, Row(run, "4", "TONER-01")[4]);
            }
        }

        [Fact]
        public void UnmatchedAccountFallsBackToSuspenseAndFailedLookupGivesMSError()
        {
            using (RunFolder unmatched = new RunFolder())
            using (RunFolder failed = new RunFolder())
            {
                // With 4010-000 gone the item's account finds no match, while dropping
                // tblInventory makes the account lookup query itself fail.
                unmatched.Sql("DELETE FROM tblAccounting_Accounts WHERE AccountNumber = @p0", "4010-000");
                failed.Sql("DROP TABLE tblInventory");
                unmatched.Run();
                failed.Run();

                Assert.Equal("9999-000", Row(unmatched, "1", "DRUM-01")[4]);
                Assert.Equal("MSError", Row(failed, "1", "DRUM-01")[4]);
                // The failed lookup is logged under the method name shown in this prefix.
                Assert.Contains(failed.Log(), entry => entry.StartsWith("MS_ExportAccpac.GetAccount"));
            }
        }

        [Fact]
        public void NewInvoiceLinesAreLabelledByType()
        {
            using (RunFolder run = new RunFolder())
            {
                // Adds an extra TONER-01 line, number 11, to INV1002.
                run.Sql("INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, dblQS, strDescription, dblPrice, ysnShowAmount) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", 11, "INV1002", "TONER-01", 1, "Toner shipment", 45, 1);
                run.Run();

                // Skip(1).Take(2) keeps Field2 and Field3. The expected list has no "2,TONER-01"
                // entry, so the added line is not exported under that label.
                Assert.Equal(new[] { "1,TRAVEL", "1,LABOR", "1,DRUM-01", "1,Other Charge", "1,Freight", "2,Period", "2,Meter", "2,", "3,Text", "4,TONER-01" },
                    run.Records("2").Select(line => string.Join(",", line.Split(',').Skip(1).Take(2))));
            }
        }

        [Fact]
        public void ManualLinesAreLabelledByType()
        {
            using (RunFolder run = new RunFolder())
            {
                // Index 12 is the field just after the twelve invoice fields of the manual layout,
                // where JobTests finds TRAVEL.
                run.Queue("INV1002", "INV1004");
                run.Run();

                Assert.Equal(new[] { "INV1002,COPYBLOCK", "INV1002,COPYBLOCK", "INV1004,TONER-01", "INV1004,NOTE" },
                    run.Export().Where(line => line.StartsWith("INV")).Select(line => line.Split(',')[0] + "," + line.Split(',')[12]));
            }
        }

        [Fact]
        public void EachTaxFillsFourFieldsFromField8()
        {
            using (RunFolder run = new RunFolder())
            {
                run.Sql("INSERT INTO tblInvoiceLineItemTaxDetail (lngLineNumber, lngTaxID, strTaxName, dblTaxRate, dblTax) VALUES (@p0, @p1, @p2, @p3, @p4)", 2, 2, "PST", 8, 9.6);
                run.Sql("DELETE FROM tblInvoiceLineItemTaxDetail WHERE lngLineNumber = @p0", 7);
                run.Run();

                // The first tax fills Field8 to Field11 and the second fills Field12 to Field15.
                Assert.Equal("2,1,LABOR,\"Total Labor : 2.00 hr\",4300-000,HR,2,120,2300-000,1,15.6,120,2310-000,1,9.6", string.Join(",", Row(run, "1", "LABOR").Take(15)));
                // A line with no tax keeps its unit price in Field8.
                Assert.Equal(JobTests.Record("2,4,TONER-01,\"Toner cartridge\",4020-000,EA,2,45", "2"), string.Join(",", Row(run, "4", "TONER-01")));
            }
        }

        [Fact]
        public void FileThatCannotBeWrittenIsLoggedAndNothingIsFlagged()
        {
            using (RunFolder run = new RunFolder())
            {
                // The folder in this path does not exist, so the export file cannot be created.
                run.Sql("UPDATE tblAccounting_Preferences SET strExportFile1 = @p0", "missing/accpac.txt");
                run.Run();

                Assert.Contains(run.Log(), entry => entry.StartsWith("MS_ExportAccpac.createOutputFile_Invoice"));
                // Still 1: only the invoice flagged before the run.
                Assert.Equal(1, ExportedCount(run));
            }
        }

        [Fact]
        public void InvoiceThatFailsPartWayIsNeitherWrittenNorFlagged()
        {
            using (RunFolder run = new RunFolder())
            {
                run.Sql("UPDATE tblInvoiceLineItemTaxDetail SET dblTax = NULL WHERE lngLineNumber = @p0", 6);
                run.Run();

                Assert.Contains(run.Log(), entry => entry.StartsWith("MS_ExportAccpac.exportAllInvoices()"));
                // INV1001 and INV1002 are written with their trailers. Neither INV1003 nor INV1004
                // appears, and the count of 3 is the flag from before the run plus these two.
                Assert.Equal(new[] { "INV1001", "INV1002" }, run.Records("1").Select(line => line.Split(',')[3]));
                Assert.Equal(2, run.Records("3").Length);
                Assert.False(run.Exported("INV1003"));
                Assert.Equal(3, ExportedCount(run));
            }
        }

        /// <summary>
        /// A wrong file extension and a non-numeric method type are each rejected while the
        /// settings are read.
        /// </summary>
        [Theory]
        [InlineData("UPDATE tblAccounting_Preferences SET strExportFile1 = @p0", "accpac.csv")]
        [InlineData("UPDATE tblAccounting_Preferences SET iAccountExportType = @p0", "two")]
        public void BadSettingStopsTheRunBeforeAnythingIsExported(string sql, string value)
        {
            using (RunFolder run = new RunFolder())
            {
                run.Sql(sql, value);
                run.Run();

                // The run exits with an error before any export file is created or any flag is
                // set.
                Assert.NotEqual(0, run.ExitCode);
                Assert.Contains("MS_ExportAccpac.getPaths()", run.Errors);
                Assert.Empty(run.ExportFiles());
                Assert.Equal(1, ExportedCount(run));
            }
        }
    }
}
