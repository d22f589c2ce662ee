/*
 * Typed DataSet with two tables, both made and added in the constructor and handed out by
 * read-only properties. tblFilter has one string column, P2. tblInvoice has 32 string columns
 * followed by a bool column and an int column. Each table overrides NewRowFromBuilder and
 * GetRowType, so every row it creates, including rows loaded from XML, is its own typed row class.
 * That is why the indexer and NewtblInvoiceRow can cast without checks.
 */
using System;
using System.Data;

namespace ExportAccpac
{
    /// <summary>
    /// Typed DataSet of the export. tblFilter holds the invoice numbers queued by hand in
    /// AccpacFilter.index (read with ReadXml); tblInvoice holds the records of the import file.
    /// </summary>
    public class DataSetFilter : DataSet
    {
        /// <summary>
        /// Set once in the constructor; the tblFilter and tblInvoice properties always return these
        /// same instances.
        /// </summary>
        private tblFilterDataTable tabletblFilter;
        private tblInvoiceDataTable tabletblInvoice;

        public DataSetFilter()
        {
            // The name matches the root element that RunFolder.Queue writes, <DataSetFilter>.
            DataSetName = "DataSetFilter";
            tabletblFilter = new tblFilterDataTable();
            Tables.Add(tabletblFilter);
            tabletblInvoice = new tblInvoiceDataTable();
            Tables.Add(tabletblInvoice);
        }

        public tblFilterDataTable tblFilter
        {
            get { return tabletblFilter; }
        }

        public tblInvoiceDataTable tblInvoice
        {
            get { return tabletblInvoice; }
        }

        public class tblFilterDataTable : TypedTableBase<tblFilterRow>
        {
            public tblFilterDataTable()
            {
                TableName = "tblFilter";
                // P2 is the only column, so each <tblFilter> element reads as one row. If a row
                // has no P2 value it holds DBNull, and the string cast in the getter then throws
                // InvalidCastException.
                Columns.Add("P2", typeof(string));
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public tblFilterRow this[int index]
            {
                // The cast cannot fail because NewRowFromBuilder below creates every row of this
                // table.
                get { return (tblFilterRow)Rows[index]; }
            }

            /// <summary>
            /// DataTable calls this for each new row, including rows added by ReadXml, so Rows
            /// holds only tblFilterRow objects.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblFilterRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(tblFilterRow);
            }
        }

        public class tblFilterRow : DataRow
        {
            internal tblFilterRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string P2
            {
                get { return (string)this["P2"]; }
                set { this["P2"] = value; }
            }
        }

        /// <summary>
        /// Field1 to Field32, then ysnNewInvoice (the 33rd column, left out of the file), then
        /// RecType.
        /// </summary>
        public class tblInvoiceDataTable : TypedTableBase<tblInvoiceRow>
        {
            public tblInvoiceDataTable()
            {
                TableName = "tblInvoice";
                // Gives Field1 to Field32 at ordinals 0 to 31, which puts ysnNewInvoice at ordinal
                // 32 and RecType at 33.
                for (int i = 1; i <= 32; i++)
                {
                    Columns.Add(string.Format("Field{0}", i), typeof(string));
                }
                Columns.Add("ysnNewInvoice", typeof(bool));
                Columns.Add("RecType", typeof(int));
            }

            public tblInvoiceRow NewtblInvoiceRow()
            {
                // Safe to cast because the override below builds every row as a tblInvoiceRow.
                return (tblInvoiceRow)NewRow();
            }

            public void AddtblInvoiceRow(tblInvoiceRow row)
            {
                // The row must come from this table's NewRow; DataTable rejects a row that belongs
                // to another table.
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblInvoiceRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(tblInvoiceRow);
            }
        }

        /// <summary>
        /// Has no typed properties, so its columns are read and written by name or ordinal.
        /// </summary>
        public class tblInvoiceRow : DataRow
        {
            internal tblInvoiceRow(DataRowBuilder rb) : base(rb)
            {
            }
        }
    }
}
