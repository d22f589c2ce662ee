/*
 * Builds a throwaway folder that the program runs in. The constructor loads stubs/sample.sql into
 * ExportAccpac.mdb through Sql and writes the registry values file that MONO_REGISTRY_PATH points
 * to. Run starts the program with that folder as its working directory. Export, Records, Log and
 * Exported then read back what the run left behind, and Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Xunit;

namespace ExportAccpac.Tests
{
    /// <summary>
    /// A temporary run folder prepared as stubs/run prepares one: the database made from
    /// stubs/sample.sql and the registry profile; Run starts the built ExportAccpac.exe there
    /// under Mono.
    /// </summary>
    public sealed class RunFolder : IDisposable
    {
        /// <summary>
        /// "N" gives 32 hex digits without hyphens, so every instance gets its own folder and tests
        /// do not share files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "exportaccpac-" + Guid.NewGuid().ToString("N"));
        public string Errors { get; private set; }
        public int ExitCode { get; private set; }

        public RunFolder([CallerFilePath] string testsFile = "")
        {
            // CallerFilePath makes testsFile the calling test's source path under tests/, so two
            // steps up reach the top folder holding stubs and src.
            string top = Path.GetDirectoryName(Path.GetDirectoryName(testsFile));
            Directory.CreateDirectory(Dir);
            Sql(File.ReadAllText(Path.Combine(top, "stubs", "sample.sql")));
            // Takes the text of the first OpenSubKey("...") literal found in Program.cs.
            string key = Regex.Match(File.ReadAllText(Path.Combine(top, "src", "Program.cs")), "OpenSubKey\\(\"([^\"]*)\"\\)").Groups[1].Value;
            // Each doubled backslash from the source literal becomes a folder separator, and the
            // result is lowercased to form the registry key's folder under LocalMachine.
            string keyDir = Path.Combine(Dir, "registry", "LocalMachine", key.Replace("\\\\", "/").ToLowerInvariant());
            Directory.CreateDirectory(keyDir);
            // AppIcon points at app.ico inside the run folder.
            File.WriteAllText(Path.Combine(keyDir, "values.xml"), string.Format("<values><value name=\"AppIcon\" type=\"string\">{0}/app.ico</value></values>", Dir));
        }

        /// <summary>Runs SQL on the run folder's database, binding values to @p0, @p1 …</summary>
        public object Sql(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Dir, "ExportAccpac.mdb")))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind by the names @p0, @p1 and so on, in the order given.
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                // ExecuteScalar returns the first column of the first row, or null when there is
                // no row.
                return command.ExecuteScalar();
            }
        }

        public void Queue(params string[] invoiceNumbers)
        {
            // Writes the XML shape DataSetFilter reads: one <tblFilter> with a <P2> for each
            // number.
            File.WriteAllText(Path.Combine(Dir, "AccpacFilter.index"), "<DataSetFilter>" + string.Concat(invoiceNumbers.Select(n => "<tblFilter><P2>" + n + "</P2></tblFilter>")) + "</DataSetFilter>");
        }

        public void Run()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExportAccpac.exe"));
            start.WorkingDirectory = Dir;
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            // MONO_IOMAP lets path case differ; MONO_REGISTRY_PATH points the registry at the
            // folder written above; LC_ALL=C fixes culture-dependent formatting.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "registry");
            start.EnvironmentVariables["LC_ALL"] = "C";
            using (Process process = Process.Start(start))
            {
                // Standard error is read to the end before WaitForExit, because waiting first
                // could block once the pipe buffer fills.
                Errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
            }
        }

        public string[] ExportFiles()
        {
            return Directory.GetFiles(Dir, "accpac_*.txt");
        }

        /// <summary>The lines of the run's export file.</summary>
        public string[] Export()
        {
            // Single requires exactly one export file, which must end with CRLF. Cutting the last
            // CRLF keeps Split from yielding an empty final line.
            string text = File.ReadAllText(ExportFiles().Single());
            Assert.EndsWith("\r\n", text);
            return text.Substring(0, text.Length - 2).Split(new[] { "\r\n" }, StringSplitOptions.None);
        }

        /// <summary>The export file's lines whose first field is the record type given.</summary>
        public string[] Records(string recordType)
        {
            // The comma keeps type "1" from matching lines that begin with, for example, "10".
            return Export().Where(line => line.StartsWith(recordType + ",")).ToArray();
        }

        /// <summary>The entries of the run's log (the newest), without their times.</summary>
        public string[] Log()
        {
            // File names carry a 12-digit stamp, so ordering by name puts the newest log last.
            string file = Directory.GetFiles(Path.Combine(Dir, "logs")).OrderBy(f => f).Last();
            Assert.Matches("MSExportAccpac_\\d{12}\\.txt$", file);
            // Keeps only lines of the form "hh:mm:ss - text" and returns the text; \r? drops the
            // CR of CRLF line ends.
            return Regex.Matches(File.ReadAllText(file), "^\\d\\d:\\d\\d:\\d\\d - (.*?)\r?$", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        public bool Exported(string invoiceNumber)
        {
            // Convert.ToBoolean turns the stored integer into a bool; with no matching invoice the
            // null result gives false.
            return Convert.ToBoolean(Sql("SELECT ysnExported FROM tblInvoice WHERE strInvoiceNumber = @p0", invoiceNumber));
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
