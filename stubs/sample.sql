-- Stand-in data: a small sample of the field-service application's Access database, as an SQLite
-- script (stubs/OleDb.cs reads it in place of Access). Only the tables and columns that the
-- program reads; column types are named as Access names them.
CREATE TABLE tblOptions (strLogFilePath TEXT);
CREATE TABLE tblAccounting_Preferences (strExportFile1 TEXT, iAccountExportType TEXT);
CREATE TABLE tblAccounting_Accounts (AccountNumber TEXT, AccountType TEXT, Type TEXT, ID LONG);
CREATE TABLE tblCategory (CategoryID LONG);
CREATE TABLE tblInventory (ItemNumber TEXT, CategoryID LONG);
CREATE TABLE tblTaxGroups (GroupID LONG, GroupCode TEXT);
CREATE TABLE tblCustomers (CustomerID TEXT, CompanyName TEXT, TaxGroupID LONG);
CREATE TABLE tblPaymentTerms (PaymentTerm TEXT, sngNumDays SINGLE);
CREATE TABLE tblInvoice (strInvoiceNumber TEXT, strType TEXT, strBillTo TEXT, strShipTo TEXT, dtmDate DATETIME,
    strCustomerPO TEXT, strOrderSource TEXT, strPaymentTerms TEXT, strSalesman TEXT, strShippedVia TEXT,
    strSalesOrderNumber TEXT, memComments MEMO, strStatus TEXT, ysnExported BIT, lngSECID LONG, lngSEID LONG,
    dblSubtotal DOUBLE, dblOC DOUBLE, dblTax DOUBLE, dblDiscount DOUBLE, dblExpense DOUBLE);
CREATE TABLE tblInvoiceLineItem (lngLineNumber LONG, strInvoiceNumber TEXT, strItemNumber TEXT, dblQS DOUBLE,
    strUnit TEXT, strDescription MEMO, dblDiscount DOUBLE, dblPrice DOUBLE, dblTax DOUBLE, ysnShowAmount BIT, ysnContract BIT);
CREATE TABLE tblInvoiceLineItemTaxDetail (lngLineNumber LONG, lngTaxID LONG, strTaxName TEXT, dblTaxRate DOUBLE, dblTax DOUBLE);
CREATE TABLE tblInvoiceLineItemDetail (lngLineNumber LONG, strSerialNumber TEXT, dblQuantity DOUBLE, dblCost DOUBLE);
CREATE TABLE tblInvoiceLineItemDiscount (lngLineNumber LONG, strDescription TEXT, dblRate DOUBLE);
CREATE TABLE tblInvoiceOC (lngOCID LONG, strInvoiceNumber TEXT, strDescription MEMO, dblAmount DOUBLE);
CREATE TABLE tblInvoiceOCTaxDetail (lngOCID LONG, lngTaxID LONG, strTaxName TEXT, dblTaxRate DOUBLE, dblTax DOUBLE);
CREATE TABLE tblInvoiceExpenses (lngExpID LONG, strInvoiceNumber TEXT, lngExpenseTypeID LONG, strDescription MEMO, dblPrice DOUBLE);
CREATE TABLE tblExpenseTypes (lngExpenseTypeID LONG, strName TEXT);
CREATE TABLE tblInvoiceExpTaxDetail (lngExpID LONG, lngTaxID LONG, dblTax DOUBLE);
CREATE TABLE tblServiceEquipmentContract (lngSECID LONG, strContractID TEXT);
CREATE TABLE tblServiceEquipment (lngSEID LONG, lngMCMNID LONG);
CREATE TABLE tblMCMN (lngMCMNID LONG, strModelClass TEXT);
CREATE TABLE tblServiceTask (strInvoiceNumber TEXT, strLabourRateID TEXT, strTravelRateID TEXT, strServiceTaskNumber TEXT);

-- Settings: a relative log folder and export file; 0 takes the plain account types.
INSERT INTO tblOptions VALUES ('logs');
INSERT INTO tblAccounting_Preferences VALUES ('accpac.txt', '0');

INSERT INTO tblAccounting_Accounts VALUES ('9999-000', 'Suspense', 'S', 0);
INSERT INTO tblAccounting_Accounts VALUES ('4100-000', 'Other Revenue', 'N', 0);
INSERT INTO tblAccounting_Accounts VALUES ('4200-000', 'STD Travel', 'TR', 0);
INSERT INTO tblAccounting_Accounts VALUES ('4300-000', 'STD Labour', 'LR', 0);
INSERT INTO tblAccounting_Accounts VALUES ('2300-000', 'Tax Collected:GST', 'T', 1);
INSERT INTO tblAccounting_Accounts VALUES ('2310-000', 'Tax Collected:PST', 'T', 2);
INSERT INTO tblAccounting_Accounts VALUES ('4010-000', 'Parts Revenue', 'R', 10);
INSERT INTO tblAccounting_Accounts VALUES ('4020-000', 'Supplies Revenue', 'R', 20);
INSERT INTO tblAccounting_Accounts VALUES ('4500-000', 'Freight Recovery', 'ER', 1);
INSERT INTO tblAccounting_Accounts VALUES ('4600-000', 'GOLD Revenue', 'CR', 0);
INSERT INTO tblAccounting_Accounts VALUES ('4610-000', 'GOLD Expense', 'CER', 0);
INSERT INTO tblAccounting_Accounts VALUES ('4700-000', 'COPIER Revenue', 'MR', 0);
INSERT INTO tblAccounting_Accounts VALUES ('4710-000', 'COPIER Expense', 'MER', 0);
INSERT INTO tblCategory VALUES (10);
INSERT INTO tblCategory VALUES (20);
INSERT INTO tblInventory VALUES ('DRUM-01', 10);
INSERT INTO tblInventory VALUES ('TONER-01', 20);

INSERT INTO tblTaxGroups VALUES (1, 'ONT');
INSERT INTO tblCustomers VALUES ('C100', 'Acme Printing', 1);
INSERT INTO tblCustomers VALUES ('C200', 'Baker Law', 1);
INSERT INTO tblPaymentTerms VALUES ('Net 30', 30);
INSERT INTO tblPaymentTerms VALUES ('Net 15', 15);
INSERT INTO tblServiceEquipmentContract VALUES (1, 'GOLD');
INSERT INTO tblMCMN VALUES (1, 'COPIER');
INSERT INTO tblServiceEquipment VALUES (1, 1);
INSERT INTO tblExpenseTypes VALUES (1, 'Freight');

-- A service bill (SB) with travel, labour and a part, an other charge and an expense.
INSERT INTO tblInvoice VALUES ('INV1001', 'SB', 'C100', 'Acme Printing 12 King St', '2026-11-02 00:00:00', 'PO-77', 'Phone', 'Net 30', 'JS', 'Courier', 'SO-10', 'Fuser noise', NULL, 0, 1, 1, 200, 10, 29.25, 5, 15);
INSERT INTO tblServiceTask VALUES ('INV1001', 'STD', 'STD', 'ST-501');
INSERT INTO tblInvoiceLineItem VALUES (1, 'INV1001', 'TRAVEL', 1, 'HR', 'Total Travel : 1.00 hr', 0, 50, 6.5, 1, 0);
INSERT INTO tblInvoiceLineItem VALUES (2, 'INV1001', 'LABOR', 2, 'HR', 'Total Labor : 2.00 hr', 0, 60, 15.6, 1, 0);
INSERT INTO tblInvoiceLineItem VALUES (3, 'INV1001', 'DRUM-01', 1, 'EA', 'Parts Used at this Service Call' || char(13, 10) || 'Drum unit', 0, 30, 3.9, 1, 0);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (1, 1, 'GST', 13, 6.5);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (2, 1, 'GST', 13, 15.6);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (3, 1, 'GST', 13, 3.9);
INSERT INTO tblInvoiceLineItemDetail VALUES (3, 'SN-3301', 1, 18);
INSERT INTO tblInvoiceLineItemDiscount VALUES (3, 'Loyalty', 5);
INSERT INTO tblInvoiceOC VALUES (1, 'INV1001', 'Fuel surcharge', 10);
INSERT INTO tblInvoiceOCTaxDetail VALUES (1, 1, 'GST', 13, 1.3);
INSERT INTO tblInvoiceExpenses VALUES (1, 'INV1001', 1, 'Parts freight', 15);
INSERT INTO tblInvoiceExpTaxDetail VALUES (1, 1, 1.95);

-- A period bill (PB): a period charge and a meter charge.
INSERT INTO tblInvoice VALUES ('INV1002', 'PB', 'C200', 'Baker Law', '2026-11-30 00:00:00', '', 'Contract', 'Net 15', 'JS', '', '', NULL, NULL, 0, 1, 1, 87, 0, 11.31, 0, 0);
INSERT INTO tblInvoiceLineItem VALUES (4, 'INV1002', 'PERIOD', 1, 'EA', 'Period Charge Nov 2026', 0, 75, 9.75, 1, 1);
INSERT INTO tblInvoiceLineItem VALUES (5, 'INV1002', 'METER', 1200, 'EA', 'Total Charge: 1200 copies', 0, 0.01, 1.56, 1, 1);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (4, 1, 'GST', 13, 9.75);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (5, 1, 'GST', 13, 1.56);

-- A service invoice (SI) of text.
INSERT INTO tblInvoice VALUES ('INV1003', 'SI', 'C100', 'Acme Printing', '2026-12-01 00:00:00', 'PO-80', 'Email', 'Net 30', 'AB', '', '', NULL, NULL, 0, NULL, NULL, 100, 0, 8, 0, 0);
INSERT INTO tblInvoiceLineItem VALUES (6, 'INV1003', '', 1, '', 'Consulting' || char(13, 10) || 'network setup', 0, 100, 8, 1, 0);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (6, 2, 'PST', 8, 8);

-- A sales invoice of items, with a line that is not shown.
INSERT INTO tblInvoice VALUES ('INV1004', 'SO', 'C200', 'Baker Law', '2026-12-05 00:00:00', 'PO-81', 'Web', 'Net 15', 'AB', 'Courier', 'SO-11', NULL, NULL, 0, NULL, NULL, 90, 0, 11.7, 0, 0);
INSERT INTO tblInvoiceLineItem VALUES (7, 'INV1004', 'TONER-01', 2, 'EA', 'Toner cartridge', 0, 45, 11.7, 1, 0);
INSERT INTO tblInvoiceLineItem VALUES (8, 'INV1004', 'NOTE', 0, '', 'Delivered to reception', 0, 0, 0, 0, 0);
INSERT INTO tblInvoiceLineItemTaxDetail VALUES (7, 1, 'GST', 13, 11.7);

-- Neither of these is exported: one already was, one has a status.
INSERT INTO tblInvoice VALUES ('INV0999', 'SO', 'C100', 'Acme Printing', '2026-10-01 00:00:00', '', '', 'Net 30', 'JS', '', '', NULL, NULL, 1, NULL, NULL, 45, 0, 5.85, 0, 0);
INSERT INTO tblInvoiceLineItem VALUES (9, 'INV0999', 'TONER-01', 1, 'EA', 'Toner cartridge', 0, 45, 5.85, 1, 0);
INSERT INTO tblInvoice VALUES ('INV1005', 'SO', 'C200', 'Baker Law', '2026-12-06 00:00:00', '', '', 'Net 15', 'AB', '', '', NULL, 'Void', 0, NULL, NULL, 45, 0, 5.85, 0, 0);
INSERT INTO tblInvoiceLineItem VALUES (10, 'INV1005', 'TONER-01', 1, 'EA', 'Toner cartridge', 0, 45, 5.85, 1, 0);
