/*
 * Keeps an in-memory table of at most ten connection entries, keyed by URI, each holding a root
 * name, user name, password and domain as strings. InitializeInMemoryDataBase must run first,
 * since the table field stays null until then. AddConnection rejects a duplicate key or a full
 * table by returning false and setting ErrorCondition instead of throwing. Lookup and deletion
 * both go through GetConnection's primary-key search.
 */
using System;
using System.Data;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
    internal sealed class ConnectDataClass
    {
        private DataTable connectionTable;
        /// <summary>
        /// Holds a ConnectDataError value as an int. It is set only when AddConnection refuses a
        /// row and is never reset to NoError here, so read it only after a false return.
        /// </summary>
        public int ErrorCondition = 0;
        private const string DATATABLE_NAME = "Connections";
        private const int ROW_LIMIT = 10;

        /// <summary>
        /// The member names, not their numbers, become the column names through ToString.
        /// </summary>
        internal enum ColumnNames
        {
            uri       = 0x00000001,
            rootname  = 0x00000002,
            username  = 0x00000003,
            password  = 0x00000004,
            domain    = 0x00000005
        }

        internal enum ConnectDataError
        {
            NoError          = 0x00000000,
            RowLimitReached  = 0x00000001,
            RowAlreadyExists = 0x00000002
        }
        
        public ConnectDataClass()
        {
        }

        public void InitializeInMemoryDataBase()
        {
            connectionTable = new DataTable(ConnectDataClass.DATATABLE_NAME);

            connectionTable.Columns.Add(this.CreateColumn(ColumnNames.uri.ToString(),       true));
            connectionTable.Columns.Add(this.CreateColumn(ColumnNames.rootname.ToString(),  true));
            connectionTable.Columns.Add(this.CreateColumn(ColumnNames.username.ToString(),  true));
            connectionTable.Columns.Add(this.CreateColumn(ColumnNames.password.ToString(),  true));
            connectionTable.Columns.Add(this.CreateColumn(ColumnNames.domain.ToString(),    true));
        
            // Keying on uri lets Rows.Find search by URI, and it makes the table itself reject a
            // second row with the same URI.
            connectionTable.PrimaryKey = new DataColumn[] { connectionTable.Columns[ColumnNames.uri.ToString()] };
        }

        /// <summary>
        /// When isString is false the column is Int32, but every call here passes true.
        /// </summary>
        private DataColumn CreateColumn(string columnName, bool isString)
        {
            DataColumn dc = new DataColumn();

            if (isString)
            {
                dc.DataType = System.Type.GetType("System.String");
            }
            else
            {
                dc.DataType = System.Type.GetType("System.Int32");
            }

            dc.ColumnName = columnName;

            return dc;
        }

        public void DeleteAllConnections()
        {
            try
            {
                connectionTable.Clear();
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        public void DeleteConnection(string uri)
        {
            try
            {
                DataRow dr = this.GetConnection(uri);
                // If the URI is not found, dr is null, so this throws and the catch passes the
                // exception on.
                dr.Delete();
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        public bool AddConnection(string uri, string root, string username, string password, string domain)
        {
            if(this.GetConnection(uri) != null)
            {
                ErrorCondition = (int)ConnectDataError.RowAlreadyExists;
                return false;
            }
            // The count is checked before adding, so with ten rows present the eleventh add is
            // refused.
            if(ConnectDataClass.ROW_LIMIT == connectionTable.Rows.Count)
            {
                ErrorCondition = (int)ConnectDataError.RowLimitReached;
                return false;
            }

            try
            {
                DataRow newRow = connectionTable.NewRow();
            
                newRow[ColumnNames.uri.ToString()]        = uri;
                newRow[ColumnNames.rootname.ToString()]   = root;
                newRow[ColumnNames.username.ToString()]   = username;
                newRow[ColumnNames.password.ToString()]   = password;
                newRow[ColumnNames.domain.ToString()]     = domain;
                

                connectionTable.Rows.Add(newRow);
            }
            catch(Exception e)
            {
                throw e;
            }

            return true;
        }

        public DataRow GetConnection(string rootUri)
        {
            try
            {
                // Any exception, such as the table not yet being created, is reported as null, the
                // same result as no match.
                return connectionTable.Rows.Find(rootUri);
            }
            catch(Exception)
            {
                return null;
            }
        }
    }
}
