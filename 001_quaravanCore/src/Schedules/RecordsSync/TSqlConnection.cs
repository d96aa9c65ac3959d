using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules.RecordsSync
{
	/// <summary>
	///  Class to create and insert records into an MSSQL Server Database.
	/// </summary>
	internal class TSqlConnection : RecordsSyncSqlConnection
	{
		#region Fields
		private SqlConnection connection;
		private string schemaName = string.Empty;

		// We dont want multiple threads to copy the table at the same time as it will likely fail.
		public static object copyLock = new object();
		/// <summary>
		/// Keyed by small-business uid. InitSmallBusiness must add the key before InsertBulk locks
		/// on it, otherwise the indexer throws KeyNotFoundException, which InsertBulk logs and rethrows.
		/// </summary>
		public static ConcurrentDictionary<string, object> copyLockSmallBusiness = new ConcurrentDictionary<string, object>();

		/// <summary>
		/// Lower bound of the SQL Server datetime type; ConvertToTSqlDateTime writes earlier
		/// values, such as DateTime.MinValue, as NULL.
		/// </summary>
		private static readonly DateTime TSqlDateTimeMinValue = new DateTime(1753, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly string COLOR_COLUMN = "_color";
		private static readonly string BW_COLUMN = "_bw";

		private static readonly string SIMPLEX_COLUMN = "_simplex";
		private static readonly string DUPLEX_COLUMN = "_duplex";

		#region Queries

		/// <summary>
		/// Only these three names are read back, and HasEnoughPermissions compares them
		/// case-sensitively in upper case.
		/// </summary>
		private static readonly string permissionQuery =
@"
SELECT permission_name
FROM fn_my_permissions (NULL, 'DATABASE')
WHERE UPPER(permission_name) IN ('CREATE TABLE', 'SELECT', 'INSERT')";

		private static readonly string createTableCommand =
@"
IF NOT EXISTS (
    SELECT * 
    FROM INFORMATION_SCHEMA.TABLES 
    WHERE TABLE_SCHEMA = @schema 
    AND TABLE_NAME = @table 
)
    BEGIN
        CREATE TABLE [{2}].[{0}].[{1}] (
            {3}
        );
        SELECT 2;      
    END
ELSE
    SELECT 1";

		/// <summary>
		/// Same placeholders as the create command. Returns 2 when dropped and no row when the
		/// table is absent, so ExecuteScalar gives null.
		/// </summary>
		private static readonly string dropTableCommand =
@"
IF EXISTS (
    SELECT * 
    FROM INFORMATION_SCHEMA.TABLES 
    WHERE TABLE_SCHEMA = @schema 
    AND TABLE_NAME = @table 
)
    BEGIN
        DROP TABLE [{2}].[{0}].[{1}];
        SELECT 2;  
    END";
		#endregion

		/// <summary>
		/// These values are the database column names, so renaming one leaves existing tables
		/// without a matching column.
		/// </summary>
		private struct Keys
		{
			internal const string OID = "_id";
			internal const string TYPE = "type";
			internal const string USERNAME = "username";
			internal const string USERFULLNAME = "userfullname";
			internal const string UPN = "upn";
			internal const string EMAIL = "email";
			internal const string PIN = "pin";
			internal const string DEPARTMENT = "department";
			internal const string DOMAINNAME = "domainname";
			internal const string DEVICE = "device";
			internal const string DEVICE_TYPE = "device_type";
			internal const string SENDING_HOST = "sending_host";
			internal const string DOC_NAME = "doc_name";
			internal const string JOB_ID = "job_id";
			internal const string SUBMISSION_TIME = "submission_time";
			internal const string FINISH_TIME = "finish_time";
			internal const string WORKFLOW_ID = "workflow_id";
			internal const string PROJECT = "project";
			internal const string SUBPROJECT = "subproject";
			internal const string COST = "cost";
			internal const string HAS_COLOR = "has_color";
			internal const string ACCOUNTED = "accounted";
			internal const string SCAN_PAGES = "scan_pages";
			internal const string FAX_PAGES = "fax_pages";
			internal const string PRINTS = "prints";
			internal const string CREATED = "created";
			internal const string PAGES = "pages";
			internal const string MODEL = "model";
			internal const string SERIAL = "serial";
			internal const string LOCATION = "location";
			internal const string DESCRIPTION = "description";
		}

		#endregion // Fields

		#region Constructors

		/// <summary>
		///
		/// </summary>
		public TSqlConnection(Map<string, object> args) : base(args)
		{
			// A null or empty schema falls back to dbo.
			if (string.IsNullOrEmpty(SchemaName))
			{
				this.schemaName = "dbo";
			}
			else
			{
				this.schemaName = SchemaName;
			}
		}
		#endregion // Constructors

		#region Properties
		/// <summary>
		/// Valid only after Open; until then connection is null.
		/// </summary>
		public override string Database { get { return connection.Database; } }
		public override string ServerVersion { get { return connection.ServerVersion; } }
		#endregion // Properties

		#region RecordsSyncSqlConnection

		/// <summary>
		/// Create connection string based on username,hostname,database etc...
		/// </summary>
		/// <returns></returns>
		private string GenerateConnectionString()
		{
			// NOTE: SQL server don't allow special charaters @ but should support Non ASCII (Thai,Japaneses).
			// https://technet.microsoft.com/en-us/library/ms174125(v=sql.105).aspx

			var csb = new SqlConnectionStringBuilder();
			csb.ConnectTimeout = base.Timeout;

			// Put \'s and port together into a string if they exist
			string fullAddress = string.Empty;
			// Without a backslash there is no named instance, so the port is required. E.g.
			// "dbhost" and "1433" give "dbhost, 1433". "dbhost\SQLEXPRESS" is used as is and Port
			// is ignored.
			if (Hostname.IndexOf('\u005c') == -1)
			{
				// Check if Port as empty before putting it in the string.
				if (string.IsNullOrEmpty(base.Port))
				{
					throw new RecordsSyncSqlConnection.InvalidArgumentException("port");
				}

				fullAddress = Hostname + ", " + base.Port;
			}
			else
			{
				fullAddress = Hostname;
			}

			// Both branches set the same data source and catalog; only the credentials differ.
			if (Win_Auth) // Used to make code easier to read.
			{
				csb.IntegratedSecurity = true;
				// Fixes bad tag comparison where ':' can't be used (data source=hostname:port)
				// https://www.csharp-examples.net/sql-connection-string-syntax/
				csb.DataSource = fullAddress;
				csb.InitialCatalog = DatabaseName;
				Logger.System().Info("Connection to SQL Server using Windows account");
			}
			else
			{
				// Fixes bad tag comparison where ':' can't be used (data source=hostname:port)
				// https://www.csharp-examples.net/sql-connection-string-syntax/
				csb.DataSource = fullAddress;
				csb.UserID = Username;
				csb.Password = Password;
				csb.InitialCatalog = DatabaseName;
				Logger.System().Info("Connection to SQL Server using SQL Account");
			}

			return csb.ToString();
		}

		/// <summary>
		///
		/// </summary>
		public override void Open()
		{
			string connectionString = GenerateConnectionString();

			// Gets the connectionstring created and use it to create a SqlConnection
			connection = new SqlConnection(connectionString);
			connection.Open();
		}

		/// <summary>
		/// Escapes a name so it can be placed between square brackets.
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			// E.g. "a]b" becomes "a]]b", so "[a]]b]" names a]b. Null passes through unchanged.
			return name == null ? null : name.Replace("]", "]]");
		}

		/// <summary>
		///
		/// </summary>
		public void AlterTable(List<string> columnNames)
		{
			// Each group is added only when none of its columns exists, so a table holding part of
			// a group is left unchanged. Added columns go to the end of the table in this order,
			// which matches the order in CreateDataTableStructure that SqlBulkCopy relies on.
			var columnsToAdd = new List<string> { "model", "serial", "location", "description" };
			var userColumns = new List<string> { "upn", "email" };
			var alterQery = "ALTER TABLE [{0}] ADD model NVARCHAR(1024), serial NVARCHAR(1024), location NVARCHAR(1024), description NVARCHAR(1024) ";
			var alterUserQery = "ALTER TABLE [{0}] ADD upn NVARCHAR(1024), email NVARCHAR(1024) ";
			// True if at least one of the group's columns is already present.
			if (!columnNames.Any(columnsToAdd.Contains))
			{
				using (SqlCommand alterTableCommand = connection.CreateCommand())
				{
					try
					{
						alterTableCommand.CommandText = string.Format(alterQery, EscapeIdentifier(TableName));
						alterTableCommand.ExecuteScalar();
					}
					catch (SqlException ex)
					{
						Logger.System().Error("SqlException, used command: " + alterTableCommand.CommandText);
						throw ex;
					}
				}
			}

			if (!columnNames.Any(userColumns.Contains))
			{
				using (SqlCommand alterTableCommand = connection.CreateCommand())
				{
					try
					{
						alterTableCommand.CommandText = string.Format(alterUserQery, EscapeIdentifier(TableName));
						alterTableCommand.ExecuteScalar();
					}
					catch (SqlException ex)
					{
						Logger.System().Error("SqlException, used command: " + alterTableCommand.CommandText);
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Creates a new table in the database from the <code>columns</code> array.
		/// </summary>
		/// <exception cref="System.ArgumentException">Thrown if the table <code>TableName</code> already exists in <master>Database</code></exception>
		/// <exception cref="System.Exception">Thrown if the table could not be created.</exception>
		internal override void CreateTable()
		{
			using (SqlCommand createTableCommand = connection.CreateCommand())
			{
				try
				{
					string createTableStructure = CreateTableStructure();

					createTableCommand.CommandText = string.Format(
						TSqlConnection.createTableCommand,
						EscapeIdentifier(schemaName),
						EscapeIdentifier(TableName),
						EscapeIdentifier(DatabaseName),
						createTableStructure);
					// Passed as values for the INFORMATION_SCHEMA lookup, not spliced into the SQL
					// text.
					createTableCommand.Parameters.AddWithValue("@schema", (object)schemaName ?? DBNull.Value);
					createTableCommand.Parameters.AddWithValue("@table", (object)TableName ?? DBNull.Value);

					object result = createTableCommand.ExecuteScalar();
					// The batch selects an int literal, so unboxing to int holds. Null maps to 0,
					// which leads to the "could not create" exception.
					int tableStatus = result == null ? 0 : (int)result;
					if (tableStatus != 1)
					{
						if (tableStatus == 2)
						{
							Logger.System().Info("Created new records table '{0}.{1}.{2}'",
								DatabaseName,
								schemaName,
								TableName);
							return;
						}
					}
					else
					{
						throw new ArgumentException(string.Format(
							"Table '{0}.{1}.{2}' already exists",
							DatabaseName,
							schemaName,
							TableName));
					}

					throw new Exception(string.Format(
							"Could not create table '{0}.{1}.{2}'",
							DatabaseName,
							schemaName,
							TableName));
				}
				catch (SqlException ex)
				{
					Logger.System().Error("SqlException, used command: " + createTableCommand.CommandText);
					throw ex;
				}
			}
		}

		/// <summary>
		/// Gets the structure of the records table as a <code>string</code> with correct datatypes.
		/// </summary>
		/// <returns><code>string</code> with structure for records database table</returns>
		private string CreateTableStructure()
		{
			// An empty record list yields only the column definitions.
			DataTable creationTable = CreateBulkDataTable(new List<IRecord>());
			string columnStructure = string.Empty;

			// Go through each column and create all non PRIMARY KEY column settings
			for (int n = 0; n < creationTable.Columns.Count; n++)
			{
				columnStructure += "\n [" + creationTable.Columns[n].ColumnName + "] ";

				switch (creationTable.Columns[n].DataType.ToString())
				{
					case "System.Boolean": { columnStructure += " bit "; break; }
					case "System.Decimal": { columnStructure += " decimal "; break; }
					case "System.Int32": { columnStructure += " int "; break; }
					case "System.Int64": { columnStructure += " bigint "; break; }
					case "System.Int16": { columnStructure += " tinyint "; break; }
					case "System.Guid": { columnStructure += " uniqueidentifier "; break; }
					case "System.DateTime": { columnStructure += " datetime "; break; }
					// Strings and any unlisted type become nvarchar. CreateColumn never sets
					// MaxLength, so it stays -1 and gives nvarchar(1024).
					default: { columnStructure += string.Format(" nvarchar({0}) ", creationTable.Columns[n].MaxLength == -1 ? "1024" : creationTable.Columns[n].MaxLength + ""); break; }
				}

				//IGNORE_DUP_KEY skips the insertion of any rows from a batch where a key is duplicated.
				//NOTE: Postgres does not have an option for this
				if (creationTable.Columns[n].ColumnName == Keys.OID)
				{
					columnStructure += " PRIMARY KEY WITH (IGNORE_DUP_KEY = ON) ";
				}
				else if (creationTable.Columns[n].AllowDBNull == false)
				{
					columnStructure += " NOT NULL ";
				}

				// Every column, including the last, is followed by a comma.
				columnStructure += ",";
			}

			return columnStructure;
		}

		/// <summary>
		/// 
		/// </summary>
		internal override void DropTable()
		{
			using (SqlCommand dropTableCommand = connection.CreateCommand())
			{
				try
				{
					dropTableCommand.CommandText = string.Format(
						TSqlConnection.dropTableCommand,
						EscapeIdentifier(schemaName),
						EscapeIdentifier(TableName),
						EscapeIdentifier(DatabaseName));
					dropTableCommand.Parameters.AddWithValue("@schema", (object)schemaName ?? DBNull.Value);
					dropTableCommand.Parameters.AddWithValue("@table", (object)TableName ?? DBNull.Value);

					object result = dropTableCommand.ExecuteScalar();
					// Null when the table did not exist, so nothing is logged.
					int tableStatus = result == null ? 0 : (int)result;

					//if 2 is returned the table was dropped
					if (tableStatus == 2)
					{
						Logger.System().Info("Dropped table '{0}.{1}.{2}'",
							DatabaseName,
							schemaName,
							TableName);
					}
				}
				catch (SqlException ex)
				{
					Logger.System().Error("SqlException, used command: " + dropTableCommand.CommandText);
					throw ex;
				}
			}
		}

		/// <summary>
		/// A null uid registers every known small-business uid. TryAdd keeps an existing lock
		/// object, so repeated calls never replace a lock in use.
		/// </summary>
		public static void InitSmallBusiness(string uid = null)
		{
			if (uid != null)
			{
				copyLockSmallBusiness.TryAdd(uid, new object());
			}
			else
			{
				foreach (var startupInfo in CloudManager.StartupInfo.SmallBusinessDatas)
				{
					copyLockSmallBusiness.TryAdd(startupInfo.Uid, new object());
				}
			}
		}

		/// <summary>
		///
		/// </summary>
		internal override void InsertBulk(List<IRecord> records)
		{
			try
			{
				// Filtered by table name only, so a table with the same name in another schema
				// also adds to this list.
				List<string> columnNames = connection.GetSchema("Columns", new string[] { null, null, this.TableName, null })
					.AsEnumerable()
					.Select(s => s.Field<String>("Column_Name"))
					.ToList();

				// Small-business hosts lock per tenant uid; all other hosts share one process-wide
				// lock.
				if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					lock (copyLockSmallBusiness[SmallBusiness.StaticUid])
					{
						DataTable table = CreateBulkDataTable(records);
						int columnSize = table.Columns.Count;
						// Fewer columns than the DataTable means an older table, which AlterTable
						// extends before the copy.
						if (columnNames.Count < columnSize)
						{
							AlterTable(columnNames);
						}
						using (SqlBulkCopy copy = new SqlBulkCopy(connection))
						{
							copy.DestinationTableName = "[" + EscapeIdentifier(this.schemaName) + "].[" + EscapeIdentifier(this.TableName) + "]";
							try
							{
								// No ColumnMappings are set, so columns map by ordinal and the
								// DataTable order must match the table's column order.
								copy.WriteToServer(table);
							}
							catch (Exception ex)
							{
								// The failure is logged and rethrown, and the batch is not
								// retried here.
								Logger.System().Error("SqlException, used command: " + ex.ToString());
								throw;
							}
						}
					}
				}
				else
				{
					lock (copyLock)
					{
						DataTable table = CreateBulkDataTable(records);
						int columnSize = table.Columns.Count;
						if (columnNames.Count < columnSize)
						{
							AlterTable(columnNames);
						}
						using (SqlBulkCopy copy = new SqlBulkCopy(connection))
						{
							copy.DestinationTableName = "[" + EscapeIdentifier(this.schemaName) + "].[" + EscapeIdentifier(this.TableName) + "]";
							try
							{
								copy.WriteToServer(table);
							}
							catch (Exception ex)
							{
								Logger.System().Error("SqlException, used command: " + ex.ToString());
								throw;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The failure reaches the caller, so the sync keeps its last sync time.
				Logger.System().Error("Exception: " + ex.ToString());
				throw;
			}
		}

		/// <summary>
		///
		/// </summary>
		private DataTable CreateBulkDataTable(List<IRecord> records)
		{
			DataTable table = new DataTable();

			// Construct structure
			CreateDataTableStructure(table);

			// Add all the records to the table
			foreach (IRecord record in records)
			{
				// It is possible to have an null oid because it will fail to serialize
				DataRow row = AsDataRow(record, table);
				// Records with a null Oid are skipped, not written.
				if (row != null) table.Rows.Add(row);
			}

			// Commit to table
			table.AcceptChanges();
			return table;
		}

		/// <summary>
		/// Creates the columns for the <se>table</se> reference and fills it with a structure.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown if the table is already built, it will automatically drop and rebuild</exception>
		/// <param name="table"></param>
		private void CreateDataTableStructure(DataTable table)
		{
			// Shortcuts for elegance
			Type dbstring = typeof(String);
			Type dbInt = typeof(Int32);
			Type dbdate = typeof(DateTime);

			// Create and adda all columns to the table
			DataColumn column = CreateColumn(Keys.OID, typeof(System.Guid));
			// _id, type and username are the only non-nullable columns; CreateTableStructure makes
			// them PRIMARY KEY or NOT NULL.
			column.AllowDBNull = false;
			table.Columns.Add(column);

			column = CreateColumn(Keys.TYPE, dbstring);
			column.AllowDBNull = false;
			table.Columns.Add(column);

			column = CreateColumn(Keys.USERNAME, dbstring);
			column.AllowDBNull = false;
			table.Columns.Add(column);

			column = CreateColumn(Keys.USERFULLNAME, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.DEPARTMENT, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.DOMAINNAME, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.DEVICE, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.DEVICE_TYPE, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.SENDING_HOST, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.DOC_NAME, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.JOB_ID, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.SUBMISSION_TIME, dbdate);
			table.Columns.Add(column);

			column = CreateColumn(Keys.FINISH_TIME, dbdate);
			table.Columns.Add(column);

			column = CreateColumn(Keys.WORKFLOW_ID, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.PROJECT, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.SUBPROJECT, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.COST, dbInt);
			table.Columns.Add(column);

			column = CreateColumn(Keys.HAS_COLOR, typeof(bool));
			table.Columns.Add(column);

			column = CreateColumn(Keys.ACCOUNTED, dbInt);
			table.Columns.Add(column);

			column = CreateColumn(Keys.PAGES, dbInt);
			table.Columns.Add(column);

			column = CreateColumn(Keys.SCAN_PAGES, dbInt);
			table.Columns.Add(column);

			column = CreateColumn(Keys.FAX_PAGES, dbInt);
			table.Columns.Add(column);

			column = CreateColumn(Keys.CREATED, dbdate);
			table.Columns.Add(column);

			// Add all prints i.e 'A4_color : 5'
			foreach (PaperFormat paper in EnumUtil.GetValues<PaperFormat>())
			{
				// Each format gets four columns, one for each combination of the color and duplex
				// flags.
				string formatStr = paper.ToString().FirstCharacterToLower();

				string key = this.CreatePrintsItemKey(formatStr, true, true);
				column = CreateColumn(key, dbInt);
				table.Columns.Add(column);

				key = this.CreatePrintsItemKey(formatStr, true, false);
				column = CreateColumn(key, dbInt);
				table.Columns.Add(column);

				key = this.CreatePrintsItemKey(formatStr, false, true);
				column = CreateColumn(key, dbInt);
				table.Columns.Add(column);

				key = this.CreatePrintsItemKey(formatStr, false, false);
				column = CreateColumn(key, dbInt);
				table.Columns.Add(column);
			}

			column = CreateColumn(Keys.MODEL, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.SERIAL, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.LOCATION, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.DESCRIPTION, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.UPN, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.EMAIL, dbstring);
			table.Columns.Add(column);

			column = CreateColumn(Keys.PIN, dbstring);
			table.Columns.Add(column);

			// Two records with the same Oid in one batch make Rows.Add throw a
			// ConstraintException, which InsertBulk logs and rethrows.
			table.PrimaryKey = new DataColumn[] { column = table.Columns[Keys.OID] };
		}

		/// <summary>
		/// Creates a column with the specified key and type as <code>DataColumn</code> object.
		/// </summary>
		/// <param name="key">lowercased name of the column used as key in DB</param>
		/// <param name="type">type of the column</param>
		/// <returns>DataColumn representation of the structure</returns>
		private DataColumn CreateColumn(string key, Type type)
		{
			DataColumn column = new DataColumn();

			column.ColumnName = key;
			column.DataType = type;

			// NOTE: This allows NULL to be placed in the column
			// This may cause an issue with older revisions of Ubuntu as they do not like NULL in MSSQL
			// SOLUTION: Set this to `false` but this may cause an issue for `prints` column.
			column.AllowDBNull = true;

			// NOTE: Should never happen.
			column.AutoIncrement = false;

			if (type == typeof(DateTime))
			{
				// DateTime values are stored and read as UTC.
				column.DateTimeMode = DataSetDateTime.Utc;
			}

			return column;
		}

		/// <summary>
		/// Creates a row according to the structure of a previously built datatable with information from an IRecord.
		/// </summary>
		/// <param name="record">record to be serialized</param>
		/// <param name="table">structure to match row</param>
		/// <returns></returns>
		private DataRow AsDataRow(IRecord record, DataTable table)
		{
			if (record.Oid.IsNull) return null;

			// Create a row in the datatable
			DataRow row = table.NewRow();

			// Set appropriate cells to values determined by the record.
			// NOTE: TSQL Does not accept 12-byte guid forms to be read directly through new Guid(array), it will switch the first 4.
			// The 12-byte id is prefixed with 4 zero bytes to form a 16-byte Guid.
			var bytearr = new byte[4].Concat(record.Oid.ToByteArray()).ToArray();
			// Guid(byte[]) needs exactly 16 bytes: 4 zero bytes plus the 12-byte id. The same Oid
			// always gives the same Guid, which lets IGNORE_DUP_KEY drop records that are sent
			// again.
			row[Keys.OID] = new Guid(bytearr);
			row[Keys.TYPE] = record.Type.ToString();
			row[Keys.USERNAME] = record.UserName;
			row[Keys.USERFULLNAME] = record.UserFullname;
			row[Keys.DEPARTMENT] = record.Department;
			row[Keys.DOMAINNAME] = record.DomainName;
			row[Keys.DEVICE] = record.Device;
			row[Keys.DEVICE_TYPE] = record.DeviceType.ToString();
			row[Keys.SENDING_HOST] = record.SendingHost;
			row[Keys.DOC_NAME] = record.DocumentName;
			row[Keys.JOB_ID] = record.JobId;
			row[Keys.SUBMISSION_TIME] = ConvertToTSqlDateTime(record.SubmissionTime);
			row[Keys.FINISH_TIME] = ConvertToTSqlDateTime(record.FinishTime);
			row[Keys.WORKFLOW_ID] = record.WorkflowID;
			row[Keys.PROJECT] = record.Project;
			row[Keys.SUBPROJECT] = record.Subproject;
			row[Keys.COST] = record.Cost;
			row[Keys.HAS_COLOR] = record.HasColorPages ? 1 : 0; // Is MSSQL type BIT
			row[Keys.ACCOUNTED] = record.Accounted;
			row[Keys.SCAN_PAGES] = record.ScanPages;
			row[Keys.FAX_PAGES] = record.FaxPages;
			// NOTE: this is a local column. It is simply to make it easier ..
			row[Keys.PAGES] = record.PrintPages;
			row[Keys.CREATED] = ConvertToTSqlDateTime(record.Created);

			foreach (IRecordPrint print in record.Prints)
			{
				string key = this.CreatePrintsItemKey(print);
				// The key must match a column built in CreateDataTableStructure, otherwise the
				// indexer throws ArgumentException.
				row[key] = print.Pages;
			}

			row[Keys.MODEL] = record.Model;
			row[Keys.SERIAL] = record.Serial;
			row[Keys.LOCATION] = record.Location;
			row[Keys.DESCRIPTION] = record.Description;
			row[Keys.UPN] = record.UserPrincipalName;
			row[Keys.EMAIL] = record.UserEmail;
			row[Keys.PIN] = record.UserPin;

			return row;
		}

		/// <summary>
		/// Converts time to DBNull if it is before January 1 1753
		/// Otherwise it will throw a cast exception.
		/// </summary>
		/// <param name="date">time to be converted.</param>
		/// <returns>Normal datatime or DBNull</returns>
		private static object ConvertToTSqlDateTime(DateTime date)
		{
			// The comparison is strict, so the bound itself also becomes NULL. DateTime comparison
			// ignores Kind.
			if (date > TSqlDateTimeMinValue)
			{
				return date;
			}

			return DBNull.Value;
		}

		/// <summary>
		/// Creates a key that is saved as a column name in the records table.
		/// </summary>
		private string CreatePrintsItemKey(IRecordPrint printItem)
		{
			return this.CreatePrintsItemKey(printItem.Format, printItem.ColorMode.HasColor(), printItem.Duplex);
		}

		/// <summary>
		/// Creates a key that is saved as a column name in the records table.
		/// </summary>
		/// <param name="format"></param>
		/// <param name="hasColor"></param>
		/// <param name="isDuplex"></param>
		/// <returns></returns>
		private string CreatePrintsItemKey(string format, bool hasColor, bool isDuplex)
		{
			// E.g. format "a4", hasColor true, isDuplex false gives "a4_color_duplex".
			return format + (hasColor ? TSqlConnection.COLOR_COLUMN : TSqlConnection.BW_COLUMN) + (isDuplex ? TSqlConnection.SIMPLEX_COLUMN : TSqlConnection.DUPLEX_COLUMN);
		}

		/// <summary>
		///
		/// </summary>
		/// <returns></returns>
		internal override bool HasEnoughPermissions()
		{
			// Check if user has required permissions or it will throw an error anyway
			try
			{
				bool select = false;
				bool create = false;
				bool insert = false;

				using (SqlCommand selectHasPermision = connection.CreateCommand())
				{
					selectHasPermision.CommandText = permissionQuery;
					SqlDataReader permissionReader = selectHasPermision.ExecuteReader();
					while (permissionReader.Read())
					{
						switch (permissionReader[0].ToString())
						{
							case "CREATE TABLE": { create = true; break; }
							case "SELECT": { select = true; break; }
							case "INSERT": { insert = true; break; }
						}
					}
					permissionReader.Close();
					// All three permissions are required; missing any one returns false.
					return (select && insert && create);
				}
			}
			catch
			{
			}

			// Any failure, including a closed connection, is reported as insufficient permissions.
			return false;
		}

		/// <summary>
		///
		/// </summary>
		public override void Dispose()
		{
			connection.Dispose();
		}
		#endregion // RecordsSyncSqlConnection
	}
}
