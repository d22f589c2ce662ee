/*
 * Runs the built program end to end in a fresh RunFolder on the sample database. Each test then
 * checks the export file's lines, the log entries or the ysnExported flags in the database. Record
 * builds an expected line of the new-invoice layout: 32 fields padded with empty ones, then the
 * record type.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ExportAccpac.Tests
{
    /// <summary>One test a job of the program, each running it on the sample database.</summary>
    public class JobTests
    {
        /// <summary>A record of the file: the fields given, the rest of Field1 to Field32 empty, then RecType.</summary>
        public static string Record(string fields, string recType)
        {
            // Example: "3,1,1,12/02/2026 00:00:00,249.25" has 5 fields, so 27 commas are appended
            // to reach 32 fields, then ",3" adds the 33rd field.
            return fields + new string(',', 32 - fields.Split(',').Length) + "," + recType;
        }

        [Fact]
        public void ExportsNewInvoicesAsHeaderRowsAndTrailer()
        {
            using (RunFolder run = new RunFolder())
            {
                run.Run();
                // Empty means the program wrote nothing to standard error.
                Assert.Equal("", run.Errors);

                // The first seven lines belong to INV1001: one type 1 header, five type 2 lines
                // and one type 3 trailer.
                string[] lines = run.Export();
                Assert.Equal(new[]
                {
                    Record("1,1,C100,INV1001,Acme Printing 12 King St,1,PO-77,20261102,Net 30,12/02/2026 00:00:00,JS,ONT,Courier,5", "1"),
                    Record("2,1,TRAVEL,\"Total Travel : 1.00 hr\",4200-000,HR,1,50,2300-000,1,6.5", "2"),
                    Record("2,1,LABOR,\"Total Labor : 2.00 hr\",4300-000,HR,2,120,2300-000,1,15.6", "2"),
                    Record("2,1,DRUM-01,\"Drum unit\",4010-000,EA,1,30,2300-000,1,3.9", "2"),
                    Record("2,1,Other Charge,\"Fuel surcharge\",4100-000,,1,10,2300-000,1,1.3", "2"),
                    Record("2,1,Freight,\"Parts freight\",4500-000,,1,15,2300-000,1,1.95", "2"),
                    Record("3,1,1,12/02/2026 00:00:00,249.25", "3"),
                }, lines.Take(7));
                // Field4 of each header is the invoice number, so four invoices are exported in
                // this order and INV1005 is not among them.
                Assert.Equal(new[] { "INV1001", "INV1002", "INV1003", "INV1004" }, run.Records("1").Select(line => line.Split(',')[3]));
                // Skip(1) drops INV1001's trailer, already checked above. Only the first five
                // fields of the other trailers are compared.
                Assert.Equal(new[] { "3,2,1,12/15/2026 00:00:00,98.31", "3,3,1,12/31/2026 00:00:00,108", "3,4,1,12/20/2026 00:00:00,101.7" }, run.Records("3").Skip(1).Select(line => string.Join(",", line.Split(',').Take(5))));
            }
        }

        [Fact]
        public void FlagsExportedInvoicesSoTheNextRunSkipsThem()
        {
            using (RunFolder run = new RunFolder())
            {
                run.Run();
                Assert.All(new[] { "INV1001", "INV1002", "INV1003", "INV1004" }, number => Assert.True(run.Exported(number)));
                // INV1005 is left unflagged, matching its absence from the export.
                Assert.False(run.Exported("INV1005"));

                run.Run();
                // The second run finds nothing unflagged, and the folder still holds exactly one
                // accpac_*.txt file.
                Assert.Equal("Processed 0 invoices.", run.Log().Last());
                Assert.Single(run.ExportFiles());
            }
        }

        [Fact]
        public void ExportsInvoicesQueuedByHandInTheManualLayout()
        {
            using (RunFolder run = new RunFolder())
            {
                // Queues INV1001 by hand through AccpacFilter.index before the run.
                run.Queue("INV1001");
                run.Run();

                // The program removes the index file once it has read it.
                Assert.False(File.Exists(Path.Combine(run.Dir, "AccpacFilter.index")));
                // The manual layout repeats these invoice fields at the start of each line and the
                // otherCharge fields at the end; only the middle fields change per line.
                string manual = "INV1001,SB,C100,Acme Printing,20261102,PO-77,Phone,Net 30,JS,Courier,Fuser noise,SO-10,";
                string otherCharge = "Fuel surcharge,10,GST,13,1.3,Acme Printing 12 King St,ST-501,";
                Assert.Equal(new[]
                {
                    manual + "TRAVEL,HR,\"Total Travel : 1.00 hr\",False,,,,50,,,GST,13,6.5," + otherCharge,
                    manual + "LABOUR,HR,\"Total Labor : 2.00 hr\",False,,,,60,,,GST,13,15.6," + otherCharge,
                    manual + "DRUM-01,EA,\"Drum unit\",False,SN-3301,1,18,30,Loyalty,5,GST,13,3.9," + otherCharge,
                }, run.Export().Take(3));
                // The new-invoices pass skips it, though it still uses up its number.
                Assert.Equal(new[] { "1,2,C200,INV1002", "1,3,C100,INV1003", "1,4,C200,INV1004" }, run.Records("1").Select(line => string.Join(",", line.Split(',').Take(4))));
                // Both the manual entry and the total are logged; the total of 4 counts the manual
                // invoice together with the three new ones.
                Assert.Contains("Transaction: INV1001 has been manually added.", run.Log());
                Assert.Contains("Processed 4 invoices.", run.Log());
                Assert.True(run.Exported("INV1001"));
            }
        }

        [Fact]
        public void LogsEachStepAndInvoice()
        {
            using (RunFolder run = new RunFolder())
            {
                run.Queue("INV1004");
                run.Run();

                // Fixes the order: the manual pass runs before the new-invoice pass, and flags are
                // set afterwards, with the hand-queued invoice first.
                Assert.Equal(new[]
                {
                    "Checking for manual invoices...",
                    "Processing Invoice: INV1004",
                    "Transaction: INV1004 has been manually added.",
                    "Checking for new invoices...",
                    "Processed 4 invoices.",
                    "Exported flag for Invoice INV1004 has been set to True",
                    "Exported flag for Invoice INV1001 has been set to True",
                    "Exported flag for Invoice INV1002 has been set to True",
                    "Exported flag for Invoice INV1003 has been set to True",
                }, run.Log());
            }
        }
    }
}
