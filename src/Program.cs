/*
 * Exports unexported invoices from an OLE DB database into a comma-separated text file and then
 * marks them as exported. Main opens one shared connection and calls getPaths to load the log
 * path, output path and account method into static properties. It then calls getInstallDir to find
 * the directory that holds the optional filter index file. Invoice numbers listed in that file are
 * exported first by exportSingleInvoice, one flat row per joined record. exportAllInvoices then
 * adds header, detail and total records for the remaining unexported invoices its query returns,
 * resolving ledger accounts through GetAccount. All rows land in one typed DataSet, which
 * createOutputFile_Invoice writes out, and only after that write succeeds does UpdateExportFlag
 * set ysnExported for the flagged rows.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace ExportAccpac
{
    class Program
    {

        /// <summary>
        /// Set once when the class is initialised, so every WriteToLog call in one run appends to
        /// the same file, and the yyMMddHHmmss stamp gives each run its own log name.
        /// </summary>
        public static string sLogFileName = string.Format("MSExportAccpac_{0}.txt", DateTime.Now.ToString("yyMMddHHmmss"));
        /// <summary>
        /// Set by getInstallDir and always ends with a backslash, so callers append file names
        /// directly after it.
        /// </summary>
        public static string sInstallDir { get; set; }
        /// <summary>
        /// Set by getPaths without a trailing backslash, because WriteToLog inserts its own
        /// separator.
        /// </summary>
        public static string sLogPath { get; set; }
        public static string sOutputFilePath { get; set; }
        /// <summary>
        /// Read from the preferences table in getPaths. exportAllInvoices treats 1 as
        /// contract-based accounts and 2 as model-class accounts, and keeps the R/ER account types
        /// for any other value.
        /// </summary>
        public static int iAccountMethod { get; set; }

        static void Main(string[] args)
        {
            try
            {
                string strRetVal = "";
                string sInvoiceNumber = "";

                db.getUserConnectionString();
                OleDbConnection dbConn = new OleDbConnection(db.ConnectionString);
                // This one open connection is passed to every export method and to the final flag
                // update.
                dbConn.Open();

                // getPaths must run before the first WriteToLog because the log file path is built
                // from sLogPath, and getInstallDir must run before the index file is looked for.
                getPaths();
                getInstallDir();

                DataSetFilter dsInvoices = new DataSetFilter();

                //Check to see if any manual export was requested
                WriteToLog("Checking for manual invoices...");
                // The index file holds a serialized filter table whose P2 column lists invoice
                // numbers to export on request; exportSingleInvoice does not check ysnExported, so
                // these are exported whatever their flag.
                if (File.Exists(sInstallDir + "\\AccpacFilter.index"))
                {
                    using (FileStream fs = new FileStream(sInstallDir + "\\AccpacFilter.index", FileMode.Open))
                    {
                        dsInvoices.ReadXml(fs);
                    }

                    // The file is deleted as soon as it has been read and before any invoice is
                    // processed, so a request is used up even if its export then fails.
                    File.Delete(sInstallDir + "\\AccpacFilter.index");

                    // tblFilter stays loaded after this loop; exportAllInvoices checks it so that
                    // an invoice exported here is not written a second time in the other layout.
                    for (int i = 0; i < dsInvoices.tblFilter.Count; i++)
                    {
                        sInvoiceNumber = dsInvoices.tblFilter[i].P2;

                        WriteToLog(string.Format("Processing Invoice: {0}", sInvoiceNumber));
                        strRetVal = exportSingleInvoice(dbConn, dsInvoices, sInvoiceNumber);
                        if (strRetVal == "0")
                        {
                            WriteToLog(string.Format("Transaction: {0} has been manually added.", sInvoiceNumber));
                        }
                        else
                        {
                            WriteToLog(string.Format("There was an error manually adding Transaction: {0}", sInvoiceNumber));
                        }
                    }
                }

                //Check for New Invoices
                WriteToLog("Checking for new invoices...");
                // The return value is not checked here; rows already added by earlier invoices
                // stay in the table and are still written out.
                strRetVal = exportAllInvoices(dbConn, dsInvoices);

                //Create a Text File
                if (dsInvoices.tblInvoice.Rows.Count > 0)
                {
                    // True on every header row from exportAllInvoices and on the first row of each
                    // manual invoice, so the count is one per exported invoice.
                    DataRow[] foundRows = dsInvoices.tblInvoice.Select("ysnNewInvoice=true");
                    WriteToLog(string.Format("Processed {0} invoices.", foundRows.Length));

                    // Flags are set only after the file is written, so a failed write leaves every
                    // invoice unflagged and the next run, whose query asks for ysnExported=False,
                    // picks them up again.
                    if (createOutputFile_Invoice(dsInvoices, dbConn))
                    {
                        UpdateExportFlag(dsInvoices, dbConn, foundRows);
                    }
                }
                else
                {
                    WriteToLog("Processed 0 invoices.");
                }

                dbConn.Close();
                dbConn.Dispose();

            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped, ending the process; only the original message
                // text is kept.
                throw new Exception(string.Format("MS_ExportAccpac.exportAllInvoices(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Turns each row into one CRLF-terminated line of its ItemArray values in column order,
        /// separated by commas, always leaving out the 33rd value. A row holding A, B and C becomes
        /// "A,B,C\r\n", and null values append as empty text.
        /// </summary>
        private static bool createOutputFile_Invoice(DataSetFilter dsInvoices, OleDbConnection dbConn)
        {
            StringBuilder sdr = new StringBuilder();
            int iCount = 1;

            foreach (DataRow row in dsInvoices.tblInvoice)
            {
                // iCount is the 1-based column position and restarts for each row: the first value
                // gets no leading comma, every later value except position 33 gets one.
                iCount = 1;
                foreach (Object ob in row.ItemArray)
                {
                    if (iCount == 1)
                    {
                        sdr.Append(ob);
                    }
                    else if (iCount != 33)
                    {
                        sdr.Append("," + ob);
                    }
                    iCount = iCount + 1;
                }
                sdr.Append("\r\n");
            }

            // The whole text is built before this single write, so a failure leaves no partial
            // file from this call; the error is logged and false keeps Main from setting export
            // flags.
            try
            {
                // sOutputFilePath is the full file path built in getPaths. Any existing file at
                // that path is overwritten.
                File.WriteAllText(sOutputFilePath, sdr.ToString());
            }
            catch (Exception ex)
            {
                WriteToLog(string.Format("MS_ExportAccpac.createOutputFile_Invoice{0}\r\n", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds three kinds of record per invoice, all sharing Field2 = iCount: type 1 is the
        /// header, type 2 covers lines, other charges and expenses, and type 3 holds the due date
        /// and total. Returns "0" on success, or "MSError" after logging the error and the last SQL
        /// text; the rows of the invoice that failed are then taken out again, so it is neither
        /// written nor flagged.
        /// </summary>
        public static string exportAllInvoices(OleDbConnection dbConn, DataSetFilter dsInvoices)
        {
            string sSQL = "";
            // iFirstRow marks where the current invoice's rows begin and is reset for each
            // invoice, so the catch removes only that invoice's rows; with 12 rows in the table
            // before the fourth invoice, a failure in its tax lookup removes rows from index 12
            // onward.
            int iFirstRow = dsInvoices.tblInvoice.Rows.Count;
            try
            {
                //Invoice Variables
                string sInvoiceNumber = "";
                string sInvoiceType = "";
                string sBillTo = "";
                string sShipTo = "";
                string sInvoiceDate = "";
                string sCustomerPO = "";
                string sPaymentTerms = "";
                string sSalesman = "";
                string sShippedVia = "";
                int iDays = 0;
                int iLineNumber = 0;
                int iCount = 0;
                DateTime dtInvoiceDate = DateTime.MinValue;
                Double dTransactionAmount = 0;

                //Account Variables
                string sAccountType = "R";
                string sErrorAccountType = "ER";

                //Line 2 Variables
                string sDescription = "";
                string sSETypeAccount = "";
                string sLabourRateID = "";
                string sTravelRateID = "";

                //Invoices
                OleDbCommand dbCmdInvoice = new OleDbCommand();
                dbCmdInvoice.Connection = dbConn;
                OleDbCommand dbCmdInvoiceLineItem = new OleDbCommand();
                dbCmdInvoiceLineItem.Connection = dbConn;
                // Inner joins mean only invoices whose payment term, bill-to customer and that
                // customer's tax group all match are returned, besides the null-status and
                // not-exported conditions; results come in invoice-number order.
                sSQL = "SELECT DISTINCTROW tblInvoice.lngSECID, tblInvoice.lngSEID, tblInvoice.dblSubtotal, tblInvoice.dblOC, tblInvoice.dblTax, tblInvoice.dblDiscount, tblInvoice.dblExpense, tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblInvoice.dtmDate, tblInvoice.strCustomerPO, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, tblInvoice.strShippedVia, tblInvoice.strSalesOrderNumber, tblInvoice.strShipTo, tblPaymentTerms.sngNumDays, tblTaxGroups.GroupCode ";
                sSQL += "FROM (tblPaymentTerms INNER JOIN tblInvoice ON tblPaymentTerms.PaymentTerm = tblInvoice.strPaymentTerms) INNER JOIN (tblTaxGroups INNER JOIN tblCustomers ON tblTaxGroups.GroupID = tblCustomers.TaxGroupID) ON tblInvoice.strBillTo = tblCustomers.CustomerID ";
                sSQL += "WHERE (((tblInvoice.strStatus) Is Null) AND ((tblInvoice.ysnExported)=False)) ORDER BY tblInvoice.strInvoiceNumber ASC";
                dbCmdInvoice.CommandText = sSQL;
                // This reader stays open while the nested commands below run their own queries on
                // the same connection.
                OleDbDataReader readerInvoices = dbCmdInvoice.ExecuteReader();
                while (readerInvoices.Read())
                {
                    // iCount is counted before the manual-invoice check, so skipped invoices leave
                    // gaps: if the second invoice returned is in the filter, the next exported one
                    // gets 3.
                    iCount++;
                    // Single quotes are doubled to fit DataTable expression syntax before matching
                    // against the manual invoice numbers.
                    DataRow[] foundRows = dsInvoices.tblFilter.Select(string.Format("P2= '{0}'", readerInvoices["strInvoiceNumber"].ToString().Replace("'", "''")));
                    if (foundRows.Length > 0)
                    {
                        continue;
                    }

                    iFirstRow = dsInvoices.tblInvoice.Rows.Count;
                    sInvoiceNumber = readerInvoices["strInvoiceNumber"].ToString();
                    sInvoiceType = readerInvoices["strType"].ToString();
                    sBillTo = readerInvoices["strBillTo"].ToString();
                    sShipTo = readerInvoices["strShipTo"].ToString();
                    sInvoiceDate = string.Format("{0:yyyyMMdd}", readerInvoices["dtmDate"]);
                    sCustomerPO = readerInvoices["strCustomerPO"].ToString();
                    sPaymentTerms = readerInvoices["strPaymentTerms"].ToString();
                    sSalesman = readerInvoices["strSalesman"].ToString();
                    sShippedVia = readerInvoices["strShippedVia"].ToString();
                    // Convert.ToInt32 rounds a fractional day count to the nearest whole number,
                    // with halves going to the even number, so 2.5 becomes 2.
                    iDays = Convert.ToInt32(readerInvoices["sngNumDays"]);
                    // Total owed: subtotal + other charges + tax + expenses − discount, e.g. 100 +
                    // 10 + 13 + 5 − 8 = 120; it feeds Field5 of the type 3 record.
                    dTransactionAmount = Convert.ToDouble(readerInvoices["dblSubtotal"]) + Convert.ToDouble(readerInvoices["dblOC"]) + Convert.ToDouble(readerInvoices["dblTax"]) + Convert.ToDouble(readerInvoices["dblExpense"]) - Convert.ToDouble(readerInvoices["dblDiscount"]);

                    DataSetFilter.tblInvoiceRow rowInvoice = dsInvoices.tblInvoice.NewtblInvoiceRow();

                    rowInvoice["RecType"] = 1;
                    rowInvoice["Field1"] = 1;
                    rowInvoice["Field2"] = iCount;
                    rowInvoice["Field3"] = sBillTo;
                    rowInvoice["Field4"] = sInvoiceNumber;
                    rowInvoice["Field5"] = sShipTo;
                    rowInvoice["Field6"] = 1;
                    rowInvoice["Field7"] = sCustomerPO;
                    rowInvoice["Field8"] = sInvoiceDate;
                    rowInvoice["Field9"] = sPaymentTerms;
                    dtInvoiceDate = Convert.ToDateTime(readerInvoices["dtmDate"]);
                    // Due date = invoice date plus the payment term's days, e.g. 30 days after the
                    // invoice date; the same value goes into Field4 of the type 3 record.
                    rowInvoice["Field10"] = dtInvoiceDate.AddDays(iDays);
                    rowInvoice["Field11"] = sSalesman;
                    rowInvoice["Field12"] = readerInvoices["GroupCode"].ToString();
                    rowInvoice["Field13"] = sShippedVia;
                    rowInvoice["Field14"] = Convert.ToDouble(readerInvoices["dblDiscount"]);
                    rowInvoice["ysnNewInvoice"] = true;

                    dsInvoices.tblInvoice.AddtblInvoiceRow(rowInvoice);

                    // The account type and equipment account start again from "R", "ER" and no
                    // prefix on each invoice, so an invoice without a contract or equipment takes
                    // none from an earlier one. Any method other than 1 or 2 keeps these types.
                    sAccountType = "R";
                    sErrorAccountType = "ER";
                    sSETypeAccount = "";
                    switch (iAccountMethod)
                    {
                        case 1:
                            //Sec
                            if (!string.IsNullOrEmpty(readerInvoices["lngSECID"].ToString()))
                            {
                                // The contract ID becomes the description prefix that the CR and
                                // CER lookups in GetAccount match against.
                                sSETypeAccount = db.getDataField2(string.Format("SELECT strContractID FROM tblServiceEquipmentContract WHERE lngSECID={0}", readerInvoices["lngSECID"].ToString()));
                                sAccountType = "CR";
                                sErrorAccountType = "CER";
                            }
                            break;
                        case 2:
                            //SE
                            sAccountType = "MR";
                            sErrorAccountType = "MER";
                            if (!string.IsNullOrEmpty(readerInvoices["lngSEID"].ToString()))
                            {
                                // With no equipment ID, sSETypeAccount stays empty, so expense
                                // lookups of type MER return nothing and fall back to the Suspense
                                // account.
                                sSETypeAccount = db.getDataField2(string.Format("SELECT tblMCMN.strModelClass FROM tblMCMN INNER JOIN tblServiceEquipment ON tblMCMN.lngMCMNID = tblServiceEquipment.lngMCMNID WHERE (((tblServiceEquipment.lngSEID)={0}))", readerInvoices["lngSEID"].ToString()));
                            }
                            break;
                    }

                    // The rate IDs are looked up only for SB invoices and read only in the SB
                    // branch below, so values left from an earlier invoice are not used.
                    if (sInvoiceType.ToUpper().Equals("SB"))
                    {
                        sLabourRateID = db.getDataField2(string.Format("SELECT strLabourRateID FROM tblServiceTask WHERE strInvoiceNumber='{0}'", EscapeSql(sInvoiceNumber)));
                        sTravelRateID = db.getDataField2(string.Format("SELECT strTravelRateID FROM tblServiceTask WHERE strInvoiceNumber='{0}'", EscapeSql(sInvoiceNumber)));
                    }

                    //Invoice Items
                    sSQL = "SELECT tblInvoiceLineItem.lngLineNumber, tblInvoiceLineItem.strItemNumber, tblInvoiceLineItem.dblQS, tblInvoiceLineItem.strUnit, tblInvoiceLineItem.strDescription, tblInvoiceLineItem.dblDiscount, tblInvoiceLineItem.dblPrice, tblInvoiceLineItem.dblTax ";
                    sSQL += "FROM tblInvoiceLineItem WHERE (((tblInvoiceLineItem.ysnShowAmount)=True) AND ((tblInvoiceLineItem.strInvoiceNumber)=?))";
                    dbCmdInvoiceLineItem.CommandText = sSQL;
                    // OleDb binds ? placeholders by position and ignores the parameter name, so
                    // the list is cleared before each reuse of this command to leave exactly one
                    // value bound.
                    dbCmdInvoiceLineItem.Parameters.Clear();
                    dbCmdInvoiceLineItem.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber);
                    OleDbDataReader readerInvoiceLineItem = dbCmdInvoiceLineItem.ExecuteReader();
                    while (readerInvoiceLineItem.Read())
                    {
                        iLineNumber = Convert.ToInt32(readerInvoiceLineItem["lngLineNumber"]);

                        DataSetFilter.tblInvoiceRow rowInvoiceItem = dsInvoices.tblInvoice.NewtblInvoiceRow();
                        rowInvoiceItem["RecType"] = 2;
                        rowInvoiceItem["Field1"] = 2;
                        rowInvoiceItem["Field2"] = iCount;
                        // In SB invoices, travel and labour total lines are recognised by their
                        // description prefix and mapped to the travel or labour rate accounts; any
                        // other line uses its item number.
                        if (sInvoiceType.ToUpper().Equals("SB"))
                        {
                            if (readerInvoiceLineItem["strDescription"].ToString().StartsWith("Total Travel :") || readerInvoiceLineItem["strDescription"].ToString().StartsWith("Total Travel Used on this call :"))
                            {
                                rowInvoiceItem["Field3"] = "TRAVEL";
                                rowInvoiceItem["Field5"] = GetAccount("TR", "", sTravelRateID);
                            }
                            else if (readerInvoiceLineItem["strDescription"].ToString().StartsWith("Total Labor :") || readerInvoiceLineItem["strDescription"].ToString().StartsWith("Total Labor Used on this call :"))
                            {
                                rowInvoiceItem["Field3"] = "LABOR";
                                rowInvoiceItem["Field5"] = GetAccount("LR", "", sLabourRateID);
                            }
                            else
                            {
                                rowInvoiceItem["Field3"] = readerInvoiceLineItem["strItemNumber"].ToString();
                                rowInvoiceItem["Field5"] = GetAccount(sAccountType, readerInvoiceLineItem["strItemNumber"].ToString(), sSETypeAccount);
                            }
                        }
                        else if (sInvoiceType.ToUpper().Equals("PB"))
                        {
                            // A PB line whose description contains neither phrase gets no Field3
                            // and no Field5.
                            if (readerInvoiceLineItem["strDescription"].ToString().Contains("Period Charge"))
                            {
                                rowInvoiceItem["Field3"] = "Period";
                                rowInvoiceItem["Field5"] = GetAccount(sAccountType, "", sSETypeAccount);
                            }
                            else if (readerInvoiceLineItem["strDescription"].ToString().Contains("Total Charge"))
                            {
                                rowInvoiceItem["Field3"] = "Meter";
                                rowInvoiceItem["Field5"] = GetAccount(sAccountType, "", sSETypeAccount);
                            }
                        }
                        else if (sInvoiceType.ToUpper().Equals("SI"))
                        {
                            // Every SI line is labelled Text and posted to the account whose
                            // AccountType is Other Revenue.
                            rowInvoiceItem["Field3"] = "Text";
                            rowInvoiceItem["Field5"] = GetAccount("N", "Other Revenue", "");
                        }
                        else
                        {
                            rowInvoiceItem["Field3"] = readerInvoiceLineItem["strItemNumber"].ToString();
                            rowInvoiceItem["Field5"] = GetAccount(sAccountType, readerInvoiceLineItem["strItemNumber"].ToString(), sSETypeAccount);
                        }
                        // The parts heading is removed, then the text is trimmed, each CRLF
                        // becomes "|", and it is cut to 300 characters before being quoted. For
                        // example, a heading followed by "Filter\r\nBelt" becomes
                        // "\"Filter|Belt\"". The quotes make the field up to 302 characters.
                        if (!string.IsNullOrEmpty(readerInvoiceLineItem["strDescription"].ToString()))
                        {
                            sDescription = readerInvoiceLineItem["strDescription"].ToString().Replace("Parts Used at this Service Call\r\n", "");
                            sDescription = sDescription.Trim();
                            rowInvoiceItem["Field4"] = "\"" + Truncate(sDescription.Replace("\r\n", "|"), 300) + "\"";
                        }
                        rowInvoiceItem["Field6"] = readerInvoiceLineItem["strUnit"].ToString();
                        rowInvoiceItem["Field7"] = readerInvoiceLineItem["dblQS"].ToString();
                        rowInvoiceItem["Field8"] = readerInvoiceLineItem["dblPrice"].ToString();

                        // Tax details are selected by line number alone.
                        sSQL = String.Format("SELECT tblInvoiceLineItemTaxDetail.lngTaxID, tblInvoiceLineItemTaxDetail.dblTax FROM tblInvoiceLineItemTaxDetail WHERE (((tblInvoiceLineItemTaxDetail.lngLineNumber)={0}))", iLineNumber);
                        OleDbCommand dbCmdInvoiceLineItemTaxDetail = new OleDbCommand();
                        dbCmdInvoiceLineItemTaxDetail.Connection = dbConn;
                        dbCmdInvoiceLineItemTaxDetail.CommandText = sSQL;
                        OleDbDataReader readerInvoiceLineItemTaxDetail = dbCmdInvoiceLineItemTaxDetail.ExecuteReader();
                        // The counter starts at 8, so the first tax row overwrites the unit price
                        // in Field8 with quantity × price, and each tax row fills four consecutive
                        // fields. Quantity 2 at price 50 gives Field8 100, Field9 the tax account,
                        // Field10 1 and Field11 the tax; a second tax row fills Field12 to
                        // Field15. A line with no tax rows keeps the unit price in Field8.
                        int iFieldCounter = 8;
                        while (readerInvoiceLineItemTaxDetail.Read())
                        {
                            rowInvoiceItem[string.Format("Field{0}", iFieldCounter++)] = Convert.ToDouble(readerInvoiceLineItem["dblQS"]) * Convert.ToDouble(readerInvoiceLineItem["dblPrice"]);

                            // Looks up the tax-collected account number for the tax ID, limited to
                            // accounts of type T.
                            rowInvoiceItem[string.Format("Field{0}", iFieldCounter++)] = db.getDataField2(string.Format("SELECT tblAccounting_Accounts.AccountNumber FROM tblAccounting_Accounts WHERE (((tblAccounting_Accounts.ID)={0}) AND ((tblAccounting_Accounts.Type)='T') AND ((tblAccounting_Accounts.AccountType) Like 'Tax Collected:*'))", readerInvoiceLineItemTaxDetail["lngTaxID"]));

                            rowInvoiceItem[string.Format("Field{0}", iFieldCounter++)] = 1;

                            rowInvoiceItem[string.Format("Field{0}", iFieldCounter++)] = Convert.ToDouble(readerInvoiceLineItemTaxDetail["dblTax"]);
                        }
                        // Each line's tax reader is closed before the next line item is read.
                        readerInvoiceLineItemTaxDetail.Close();

                        dsInvoices.tblInvoice.AddtblInvoiceRow(rowInvoiceItem);
                    }
                    // Closed before the same command is executed again for other charges.
                    readerInvoiceLineItem.Close();

                    //Other Charges
                    sSQL = "SELECT tblInvoiceOC.lngOCID, tblInvoiceOC.strDescription, tblInvoiceOC.dblAmount FROM tblInvoiceOC WHERE (((tblInvoiceOC.strInvoiceNumber)=?))";
                    dbCmdInvoiceLineItem.CommandText = sSQL;
                    dbCmdInvoiceLineItem.Parameters.Clear();
                    dbCmdInvoiceLineItem.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber);
                    readerInvoiceLineItem = dbCmdInvoiceLineItem.ExecuteReader();
                    while (readerInvoiceLineItem.Read())
                    {
                        DataSetFilter.tblInvoiceRow rowOtherCharge = dsInvoices.tblInvoice.NewtblInvoiceRow();
                        rowOtherCharge["RecType"] = 2;
                        rowOtherCharge["Field1"] = 2;
                        rowOtherCharge["Field2"] = iCount;
                        // Other charges always post to the Other Revenue account with a quantity
                        // of 1 and the charge amount as price.
                        rowOtherCharge["Field3"] = "Other Charge";
                        rowOtherCharge["Field5"] = GetAccount("N", "Other Revenue", "");
                        rowOtherCharge["Field4"] = "\"" + Truncate(readerInvoiceLineItem["strDescription"].ToString().Replace("\r\n", "|"), 300) + "\"";
                        rowOtherCharge["Field7"] = 1;
                        rowOtherCharge["Field8"] = readerInvoiceLineItem["dblAmount"].ToString();

                        sSQL = String.Format("SELECT tblInvoiceOCTaxDetail.lngTaxID, tblInvoiceOCTaxDetail.dblTax FROM tblInvoiceOCTaxDetail WHERE (((tblInvoiceOCTaxDetail.lngOCID)={0}));", readerInvoiceLineItem["lngOCID"]);
                        OleDbCommand dbCmdTaxDetail = new OleDbCommand();
                        dbCmdTaxDetail.Connection = dbConn;
                        dbCmdTaxDetail.CommandText = sSQL;
                        OleDbDataReader readerTaxDetail = dbCmdTaxDetail.ExecuteReader();
                        // Same four-field pattern as for line items; Field8 is rewritten with the
                        // same charge amount, so it is unchanged.
                        int iFieldCounter = 8;
                        while (readerTaxDetail.Read())
                        {
                            rowOtherCharge[string.Format("Field{0}", iFieldCounter++)] = readerInvoiceLineItem["dblAmount"].ToString();

                            // The T case of GetAccount matches the tax ID and an AccountType
                            // starting with Tax Collected.
                            rowOtherCharge[string.Format("Field{0}", iFieldCounter++)] = GetAccount("T", readerTaxDetail["lngTaxID"].ToString(), "Tax Collected");
                            rowOtherCharge[string.Format("Field{0}", iFieldCounter++)] = 1;
                            rowOtherCharge[string.Format("Field{0}", iFieldCounter++)] = Convert.ToDouble(readerTaxDetail["dblTax"]);
                        }
                        readerTaxDetail.Close();
                        dsInvoices.tblInvoice.AddtblInvoiceRow(rowOtherCharge);
                    }
                    readerInvoiceLineItem.Close();

                    //Other Expenses
                    sSQL = "SELECT tblInvoiceExpenses.lngExpID, tblInvoiceExpenses.strDescription, tblInvoiceExpenses.dblPrice, tblExpenseTypes.strName FROM tblInvoiceExpenses INNER JOIN tblExpenseTypes ON tblInvoiceExpenses.lngExpenseTypeID = tblExpenseTypes.lngExpenseTypeID WHERE (((tblInvoiceExpenses.strInvoiceNumber)=?));";
                    dbCmdInvoiceLineItem.CommandText = sSQL;
                    dbCmdInvoiceLineItem.Parameters.Clear();
                    dbCmdInvoiceLineItem.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber);
                    readerInvoiceLineItem = dbCmdInvoiceLineItem.ExecuteReader();
                    while (readerInvoiceLineItem.Read())
                    {
                        DataSetFilter.tblInvoiceRow rowOtherExpense = dsInvoices.tblInvoice.NewtblInvoiceRow();
                        rowOtherExpense["RecType"] = 2;
                        rowOtherExpense["Field1"] = 2;
                        rowOtherExpense["Field2"] = iCount;
                        rowOtherExpense["Field3"] = readerInvoiceLineItem["strName"].ToString();
                        // Expenses use the expense account type with the expense ID as identifier.
                        // ER matches an account by that ID, while CER and MER match the contract
                        // or model prefix in sSETypeAccount, which falls back to Suspense when it
                        // is empty.
                        rowOtherExpense["Field5"] = GetAccount(sErrorAccountType, readerInvoiceLineItem["lngExpID"].ToString(), sSETypeAccount);
                        rowOtherExpense["Field4"] = "\"" + Truncate(readerInvoiceLineItem["strDescription"].ToString().Replace("\r\n", "|"), 300) + "\"";
                        rowOtherExpense["Field7"] = 1;
                        rowOtherExpense["Field8"] = readerInvoiceLineItem["dblPrice"].ToString();

                        sSQL = String.Format("SELECT tblInvoiceExpTaxDetail.lngTaxID, tblInvoiceExpTaxDetail.dblTax FROM tblInvoiceExpTaxDetail WHERE (((tblInvoiceExpTaxDetail.lngExpID)={0}));", readerInvoiceLineItem["lngExpID"]);
                        OleDbCommand dbCmdTaxDetail = new OleDbCommand();
                        dbCmdTaxDetail.Connection = dbConn;
                        dbCmdTaxDetail.CommandText = sSQL;
                        OleDbDataReader readerTaxDetail = dbCmdTaxDetail.ExecuteReader();
                        int iFieldCounter = 8;
                        while (readerTaxDetail.Read())
                        {
                            rowOtherExpense[string.Format("Field{0}", iFieldCounter++)] = readerInvoiceLineItem["dblPrice"].ToString();

                            rowOtherExpense[string.Format("Field{0}", iFieldCounter++)] = GetAccount("T", readerTaxDetail["lngTaxID"].ToString(), "Tax Collected");
                            rowOtherExpense[string.Format("Field{0}", iFieldCounter++)] = 1;
                            rowOtherExpense[string.Format("Field{0}", iFieldCounter++)] = Convert.ToDouble(readerTaxDetail["dblTax"]);
                        }
                        readerTaxDetail.Close();
                        dsInvoices.tblInvoice.AddtblInvoiceRow(rowOtherExpense);
                    }
                    readerInvoiceLineItem.Close();

                    // The type 3 record closes the invoice with the due date and the
                    // header-derived total, not a sum of the detail rows.
                    DataSetFilter.tblInvoiceRow row = dsInvoices.tblInvoice.NewtblInvoiceRow();
                    row["RecType"] = 3;
                    row["Field1"] = 3;
                    row["Field2"] = iCount;
                    row["Field3"] = 1;
                    row["Field4"] = dtInvoiceDate.AddDays(iDays);
                    row["Field5"] = dTransactionAmount;

                    dsInvoices.tblInvoice.AddtblInvoiceRow(row);
                }
                readerInvoices.Close();

                return "0";
            }
            catch (Exception ex)
            {
                // The message and the last SQL text built are logged; because the loop is left
                // here, invoices after the failing one are not read in this run.
                WriteToLog(String.Format("MS_ExportAccpac.exportAllInvoices(): {0} {1}\r\n", ex.Message, sSQL));
                while (dsInvoices.tblInvoice.Rows.Count > iFirstRow)
                {
                    dsInvoices.tblInvoice.Rows.RemoveAt(iFirstRow);
                }
                return "MSError";
            }
        }

        /// <summary>
        /// Adds one row per record of a single query joining the invoice to its lines and their
        /// optional details, discounts, taxes, other charges and other-charge taxes. Returns "0",
        /// or "MSError" after logging; rows added before an error stay in the table.
        /// </summary>
        public static string exportSingleInvoice(OleDbConnection dbConn, DataSetFilter dsInvoices, string sInvoiceNumber)
        {
            string sSQL = "";
            try
            {
                string sRowInvoiceNumber = "";
                string sInvoiceType = "";
                string sBillTo = "";
                string sShipTo = "";
                string sCustomerName = "";
                string sInvoiceDate = "";
                string sDescription = "";
                string sComments = "";
                string sCustomerPO = "";
                string sOrderSource = "";
                string sPaymentTerms = "";
                string sSalesman = "";
                string sShippedVia = "";
                string sSalesOrderNumber = "";
                bool invoiceNumberDifferent = true;

                OleDbCommand dbCmdTemp = new OleDbCommand();
                dbCmdTemp.Connection = dbConn;
                sSQL = "SELECT DISTINCTROW tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblCustomers.CompanyName, tblInvoice.dtmDate, tblInvoice.strCustomerPO, tblInvoice.strOrderSource, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, tblInvoice.strShippedVia, tblInvoice.memComments, tblInvoice.strSalesOrderNumber, tblInvoiceLineItem.strItemNumber, tblInvoiceLineItem.strUnit, tblInvoiceLineItem.strDescription, tblInvoiceLineItem.ysnContract, tblInvoiceLineItemDetail.strSerialNumber, tblInvoiceLineItemDetail.dblQuantity, tblInvoiceLineItemDetail.dblCost, tblInvoiceLineItem.dblPrice, tblInvoiceLineItemDiscount.strDescription AS DiscountDesc, tblInvoiceLineItemDiscount.dblRate, tblInvoiceLineItemTaxDetail.strTaxName, tblInvoiceLineItemTaxDetail.dblTaxRate, tblInvoiceLineItemTaxDetail.dblTax, tblInvoiceOC.strDescription AS OCDesc, tblInvoiceOC.dblAmount AS OCAmt, tblInvoiceOCTaxDetail.strTaxName AS OCTaxName, tblInvoiceOCTaxDetail.dblTaxRate AS OCTaxRate, tblInvoiceOCTaxDetail.dblTax AS OCTax, tblInvoice.strShipTo, tblInvoiceLineItem.ysnShowAmount ";
                // The left joins multiply rows: a line with two tax details on an invoice with
                // three other charges, each with one tax detail, yields six rows for that line.
                sSQL += "FROM ((((((tblCustomers INNER JOIN tblInvoice ON tblCustomers.CustomerID = tblInvoice.strBillTo) INNER JOIN tblInvoiceLineItem ON tblInvoice.strInvoiceNumber = tblInvoiceLineItem.strInvoiceNumber) LEFT JOIN tblInvoiceOC ON tblInvoice.strInvoiceNumber = tblInvoiceOC.strInvoiceNumber) LEFT JOIN tblInvoiceLineItemDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDetail.lngLineNumber) LEFT JOIN tblInvoiceLineItemDiscount ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDiscount.lngLineNumber) LEFT JOIN tblInvoiceLineItemTaxDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemTaxDetail.lngLineNumber) LEFT JOIN tblInvoiceOCTaxDetail ON tblInvoiceOC.lngOCID = tblInvoiceOCTaxDetail.lngOCID ";
                sSQL += "WHERE ((tblInvoice.strInvoiceNumber)=?)";
                dbCmdTemp.CommandText = sSQL;
                // A null invoice number is bound as an empty string.
                dbCmdTemp.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber ?? "");
                OleDbDataReader readerTemp = dbCmdTemp.ExecuteReader();
                while (readerTemp.Read())
                {
                    // sRowInvoiceNumber starts empty, so the first row counts as a new invoice. Rows
                    // after it with the same number do not, and only the first row gets flagged
                    // later.
                    if (sRowInvoiceNumber != readerTemp["strInvoiceNumber"].ToString())
                    {
                        invoiceNumberDifferent = true;
                    }
                    else
                    {
                        invoiceNumberDifferent = false;
                    }
                    sRowInvoiceNumber = readerTemp["strInvoiceNumber"].ToString();
                    sInvoiceType = readerTemp["strType"].ToString();
                    sBillTo = readerTemp["strBillTo"].ToString();
                    sShipTo = readerTemp["strShipTo"].ToString();
                    sInvoiceDate = string.Format("{0:yyyyMMdd}", readerTemp["dtmDate"]);
                    // An empty comment on a later row keeps the text from the previous row.
                    if (!string.IsNullOrEmpty(readerTemp["memComments"].ToString()))
                    {
                        sComments = Truncate(readerTemp["memComments"].ToString().Replace("\r\n", "|"), 300);
                    }
                    sCustomerPO = readerTemp["strCustomerPO"].ToString();
                    sCustomerName = readerTemp["CompanyName"].ToString();
                    sOrderSource = readerTemp["strOrderSource"].ToString();
                    sPaymentTerms = readerTemp["strPaymentTerms"].ToString();
                    sSalesman = readerTemp["strSalesman"].ToString();
                    sShippedVia = readerTemp["strShippedVia"].ToString();
                    sSalesOrderNumber = readerTemp["strSalesOrderNumber"].ToString();

                    DataSetFilter.tblInvoiceRow row = dsInvoices.tblInvoice.NewtblInvoiceRow();
                    // This layout sets no RecType and puts the invoice number in Field1, which
                    // UpdateExportFlag uses to choose its key column.
                    row["Field1"] = sRowInvoiceNumber;
                    row["Field2"] = sInvoiceType;
                    row["Field3"] = sBillTo;
                    row["Field4"] = sCustomerName;
                    row["Field5"] = sInvoiceDate;
                    row["Field6"] = sCustomerPO;
                    row["Field7"] = sOrderSource;
                    row["Field8"] = sPaymentTerms;
                    row["Field9"] = sSalesman;
                    row["Field10"] = sShippedVia;
                    row["Field11"] = sComments;
                    row["Field12"] = sSalesOrderNumber;
                    row["Field31"] = sShipTo;

                    // The SB and PB labels are used only for lines with ysnShowAmount true; other
                    // lines keep their item number.
                    if (sInvoiceType.ToUpper().Equals("SB") && Convert.ToBoolean(readerTemp["ysnShowAmount"]))
                    {
                        if (readerTemp["strDescription"].ToString().StartsWith("Total Travel :") || readerTemp["strDescription"].ToString().StartsWith("Total Travel Used on this call :"))
                        {
                            row["Field13"] = "TRAVEL";
                        }
                        else if (readerTemp["strDescription"].ToString().StartsWith("Total Labor :") || readerTemp["strDescription"].ToString().StartsWith("Total Labor Used on this call :"))
                        {
                            row["Field13"] = "LABOUR";
                        }
                        else
                        {
                            row["Field13"] = readerTemp["strItemNumber"].ToString();
                        }
                    }
                    else if (sInvoiceType.ToUpper().Equals("PB") && Convert.ToBoolean(readerTemp["ysnShowAmount"]))
                    {
                        row["Field13"] = "COPYBLOCK";
                    }
                    else
                    {
                        row["Field13"] = readerTemp["strItemNumber"].ToString();
                    }
                    row["Field14"] = readerTemp["strUnit"].ToString();

                    if (!string.IsNullOrEmpty(readerTemp["strDescription"].ToString()))
                    {
                        // Unlike exportAllInvoices, the description is not trimmed here.
                        sDescription = readerTemp["strDescription"].ToString().Replace("Parts Used at this Service Call\r\n", "");
                        row["Field15"] = "\"" + Truncate(sDescription.Replace("\r\n", "|"), 300) + "\"";
                    }

                    row["Field16"] = readerTemp["ysnContract"].ToString();
                    row["Field17"] = readerTemp["strSerialNumber"].ToString();
                    row["Field18"] = readerTemp["dblQuantity"].ToString();
                    row["Field19"] = readerTemp["dblCost"].ToString();
                    row["Field20"] = readerTemp["dblPrice"].ToString();
                    row["Field21"] = readerTemp["DiscountDesc"].ToString();
                    row["Field22"] = readerTemp["dblRate"].ToString();
                    row["Field23"] = readerTemp["strTaxName"].ToString();
                    row["Field24"] = readerTemp["dblTaxRate"].ToString();
                    row["Field25"] = readerTemp["dblTax"].ToString();
                    row["Field26"] = readerTemp["OCDesc"].ToString();
                    row["Field27"] = readerTemp["OCAmt"].ToString();
                    row["Field28"] = readerTemp["OCTaxName"].ToString();
                    row["Field29"] = readerTemp["OCTaxRate"].ToString();
                    row["Field30"] = readerTemp["OCTax"].ToString();
                    // This comparison is case-sensitive, while the checks above use ToUpper.
                    if (sInvoiceType == "SB")
                    {
                        row["Field32"] = db.getDataField2(string.Format("SELECT tblServiceTask.strServiceTaskNumber FROM tblServiceTask WHERE (((tblServiceTask.strInvoiceNumber)='{0}'))", EscapeSql(sRowInvoiceNumber)));
                    }
                    // Only the first row has true here, because every row returned carries the
                    // same invoice number, so each manual invoice is counted and flagged once.
                    row["ysnNewInvoice"] = invoiceNumberDifferent;

                    dsInvoices.tblInvoice.AddtblInvoiceRow(row);
                }
                readerTemp.Close();

                return "0";
            }
            catch (Exception ex)
            {
                WriteToLog(String.Format("MS_ExportAccpac.exportAllInvoices(): {0} {1}\r\n", ex.Message, sSQL));
                return "MSError";
            }
        }

        /// <summary>
        /// Returns the first maxLength characters, e.g. ("abcdef", 3) gives "abc"; a null value
        /// throws.
        /// </summary>
        public static string Truncate(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Doubles single quotes for embedding in SQL string literals, e.g. O'Neil becomes O''Neil;
        /// null stays null.
        /// </summary>
        public static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Reads the AppIcon value from an HKLM subkey; if the key or value is missing, the null
        /// access throws and the exception reaches Main's catch.
        /// </summary>
        public static void getInstallDir()
        {
            string sInstallLocation = "";

            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Melmeza\\Miracle Service\\PROFILE"))
            {
                sInstallLocation = key.GetValue("AppIcon").ToString();
            }

            // Keeps only the directory part, e.g. C:\App\icon.ico gives C:\App\.
            sInstallDir = Path.GetDirectoryName(sInstallLocation) + "\\";
        }

        public static void getPaths()
        {
            try
            {
                int iIndex = 0;
                string sOutputFile = "";
                string sCurrentDate = DateTime.Now.ToString("yyyyMMddHHmmss");
                // The log path is lower-cased, and an empty value falls back to the root of C:.
                sLogPath = db.getDataField2("SELECT strLogFilePath FROM tblOptions").ToLower();
                if (string.IsNullOrEmpty(sLogPath))
                {
                    sLogPath = "C:";
                }
                else
                {
                    // A trailing backslash is dropped because WriteToLog adds its own separator.
                    if (sLogPath.EndsWith("\\"))
                    {
                        sLogPath = sLogPath.Substring(0, sLogPath.Length - 1);
                    }
                }

                sOutputFile = db.getDataField2("SELECT strExportFile1 FROM tblAccounting_Preferences").ToLower();
                // Keeps the text before the first ".txt" and appends an underscore, the run's
                // yyyyMMddHHmmss stamp and ".txt"; a name without ".txt" gives index -1, Substring
                // throws and the error is rethrown wrapped.
                iIndex = sOutputFile.IndexOf(".txt");
                sOutputFilePath = string.Format("{0}_{1}.txt", sOutputFile.Substring(0, iIndex), sCurrentDate);
                iAccountMethod = Convert.ToInt32(db.getDataField2("SELECT iAccountExportType FROM tblAccounting_Preferences"));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("MS_ExportAccpac.getPaths(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Appends one timestamped line to the run's log file, creating the log directory when it
        /// is missing.
        /// </summary>
        public static void WriteToLog(string errorMsg)
        {
            try
            {
                String logFilePath = "";

                try
                {
                    if (!Directory.Exists(sLogPath))
                    {
                        Directory.CreateDirectory(sLogPath);
                    }
                    logFilePath = String.Format("{0}\\{1}", sLogPath, sLogFileName);
                }
                catch
                {
                    // If the directory check or creation fails, the same path is still used, so
                    // the write below is attempted anyway.
                    logFilePath = String.Format("{0}\\{1}", sLogPath, sLogFileName);
                }

                TextWriter tw = new StreamWriter(logFilePath, true);
                // The extra CRLF after WriteLine leaves a blank line between entries.
                tw.WriteLine(String.Format("{0} - {1}\r\n", DateTime.Now.ToLongTimeString(), errorMsg));
                tw.Close();
            }
            catch (Exception ex)
            {
                // A write failure is rethrown, so callers inside a try see it as their own error.
                throw new Exception("MS_ExportAccpac.WriteToLog(): " + ex.Message);
            }
        }

        /// <summary>
        /// Sets ysnExported one invoice at a time, keyed on the invoice number of each flagged row: Field4
        /// of a header row, Field1 of a manual-layout row (which has no RecType). Any error
        /// is logged and swallowed, so rows updated before the failure stay flagged and the rest do
        /// not.
        /// </summary>
        private static void UpdateExportFlag(DataSetFilter dsInvoices, OleDbConnection dbConn, DataRow[] foundRows)
        {
            try
            {
                OleDbCommand dbCmdTransaction = new OleDbCommand();
                dbCmdTransaction.Connection = dbConn;

                for (int i = 0; i < foundRows.Length; i++)
                {
                    // Header rows from exportAllInvoices hold the invoice number in Field4, while
                    // manual rows have no RecType and hold it in Field1.
                    string sInvoiceNumber = foundRows[i].Field<string>(foundRows[i].IsNull("RecType") ? "Field1" : "Field4");
                    dbCmdTransaction.CommandText = "UPDATE tblInvoice SET ysnExported=True WHERE strInvoiceNumber=?";
                    dbCmdTransaction.Parameters.Clear();
                    dbCmdTransaction.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber ?? "");
                    dbCmdTransaction.ExecuteNonQuery();
                    WriteToLog(String.Format("Exported flag for Invoice {0} has been set to True", sInvoiceNumber));
                }

            }
            catch (Exception ex)
            {
                WriteToLog(String.Format("MS_ExportAccpac.UpdateExportFlag{0}\r\n", ex.Message));
            }
        }

        /// <summary>
        /// Builds a lookup on tblAccounting_Accounts chosen by sAccountType and returns the account
        /// number. An empty result falls back to the Suspense account, and an exception returns
        /// "MSError", which callers store as the account text.
        /// </summary>
        public static string GetAccount(string sAccountType, string sIdentifier, string sDescription)
        {
            try
            {
                string sSQL = "SELECT AccountNumber FROM tblAccounting_Accounts WHERE ";
                string sAccountNumber = "";
                // Both values are escaped before being placed in SQL text; the ID cases embed
                // sIdentifier without quotes.
                sIdentifier = EscapeSql(sIdentifier);
                sDescription = EscapeSql(sDescription);
                // Like with a trailing * is the Access-style prefix wildcard, so these cases match
                // any AccountType that starts with sDescription.
                switch (sAccountType)
                {
                    // N matches AccountType exactly against sIdentifier, e.g. Other Revenue.
                    case "N":
                        //Use sIdentifier as AccountType - 11/29/2017
                        sAccountNumber = db.getDataField2(sSQL + string.Format("AccountType = '{0}'", sIdentifier));
                        break;

                    case "T":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'T' AND ID = {0} AND AccountType Like '{1}*'", sIdentifier, sDescription));
                        break;

                    case "LR":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'LR' AND AccountType Like '{0}*'", sDescription));
                        break;

                    case "TR":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'TR' AND AccountType Like '{0}*'", sDescription));
                        break;

                    case "ER":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'ER' AND ID = {0}", sIdentifier));
                        break;

                    case "EEXP":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'EEXP' AND ID = {0}", sIdentifier));
                        break;

                    case "CR":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'CR' AND AccountType Like '{0}*'", sDescription));
                        break;

                    case "CER":
                        // The CER, CC, CA, MER, MC and MA cases skip the query when the
                        // description is empty, leaving the result empty so the Suspense fallback
                        // applies.
                        if (!string.IsNullOrEmpty(sDescription))
                        {
                            sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'CER' AND AccountType Like '{0}*'", sDescription));
                        }
                        break;

                    case "CC":
                        if (!string.IsNullOrEmpty(sDescription))
                        {
                            sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'CC' AND AccountType Like '{0}*'", sDescription));
                        }
                        break;

                    case "CA":
                        if (!string.IsNullOrEmpty(sDescription))
                        {
                            sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'CA' AND AccountType Like '{0}*'", sDescription));
                        }
                        break;

                    case "MR":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'MR' AND AccountType Like '{0}*'", sDescription));
                        break;

                    case "MER":
                        if (!string.IsNullOrEmpty(sDescription))
                        {
                            sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'MER' AND AccountType Like '{0}*'", sDescription));
                        }
                        break;

                    case "MC":
                        if (!string.IsNullOrEmpty(sDescription))
                        {
                            sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'MC' AND AccountType Like '{0}*'", sDescription));
                        }
                        break;

                    case "MA":
                        if (!string.IsNullOrEmpty(sDescription))
                        {
                            sAccountNumber = db.getDataField2(sSQL + string.Format("Type = 'MA' AND AccountType Like '{0}*'", sDescription));
                        }
                        break;

                    // The CATEGORY case inserts the literal type CATEGORY with the description
                    // prefix.
                    case "CATEGORY":
                        sAccountNumber = db.getDataField2(sSQL + string.Format("Type = '{0}' AND AccountType Like '{1}*'", sAccountType, sDescription));
                        break;

                    default:
                        // Any other type, such as R, CR-free item lookups or MR, is treated as an
                        // inventory item: the item number leads to its category, and the account
                        // whose ID is that category and whose Type equals sAccountType is
                        // returned.
                        sAccountNumber = db.getDataField2(string.Format("SELECT tblAccounting_Accounts.AccountNumber FROM (tblCategory INNER JOIN tblInventory ON tblCategory.CategoryID = tblInventory.CategoryID) INNER JOIN tblAccounting_Accounts ON tblInventory.CategoryID = tblAccounting_Accounts.ID WHERE (((tblInventory.ItemNumber)='{0}') AND ((tblAccounting_Accounts.Type)='{1}'))", sIdentifier, sAccountType));
                        break;

                }

                if (string.IsNullOrEmpty(sAccountNumber))
                {
                    // Empty results, including every skipped case above, fall back to the account
                    // whose AccountType is Suspense.
                    sAccountNumber = db.getDataField2(sSQL + "AccountType = 'Suspense'");
                }

                return sAccountNumber;
            }
            catch (Exception ex)
            {
                WriteToLog(String.Format("MS_ExportAccpac.GetAccount{0}\r\n", ex.Message));
                return "MSError";
            }
        }
    }
}
