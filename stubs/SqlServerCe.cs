// Stand-in for System.Data.SqlServerCe (SQL Server CE on the device): the members the program calls,
// handing on to Mono.Data.Sqlite. The SQL CE syntax the program writes is turned into SQLite's, and
// every database error reaches the program as SqlCeException.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		private int nativeError;

		public SqlCeException(string message, int nativeError) : base(message)
		{
			this.nativeError = nativeError;
		}

		public int NativeError
		{
			get { return nativeError; }
		}

		internal static SqlCeException From(SqliteException ex)
		{
			return new SqlCeException(ex.Message, (int)ex.ErrorCode);
		}
	}

	public class SqlCeConnection
	{
		internal SqliteConnection conn;
		private string file;

		/// <summary>
		/// Only the Data Source key is read and any other key, such as a password, is ignored,
		/// unlike SQL Server CE, which applies the other connection-string settings.
		/// </summary>
		public SqlCeConnection(string connectionString)
		{
			foreach (string part in connectionString.Split(';'))
			{
				string[] pair = part.Split(new char[] { '=' }, 2);
				if (pair.Length == 2 && pair[0].Trim().ToLower() == "data source")
					file = pair[1].Trim().Replace('\\', '/');
			}
			conn = new SqliteConnection("Data Source=" + file);
		}

		public ConnectionState State
		{
			get { return conn.State; }
		}

		public void Open()
		{
			if (!File.Exists(file))
				throw new SqlCeException("The database file cannot be found: " + file, 25046);
			try
			{
				conn.Open();
			}
			catch (SqliteException ex)
			{
				throw SqlCeException.From(ex);
			}
		}

		public void Close()
		{
			conn.Close();
		}
	}

	public class SqlCeCommand
	{
		private SqlCeConnection connection;
		private string commandText = string.Empty;
		private SqliteDataReader lastReader;

		public SqlCeCommand()
		{
		}

		public SqlCeCommand(string commandText, SqlCeConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		public SqlCeConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		public string CommandText
		{
			get { return commandText; }
			set { commandText = value; }
		}

		// SQL CE syntax into SQLite's: N'...' literals, INSERT without INTO
		internal SqliteCommand Prepare()
		{
			if (lastReader != null)
				lastReader.Close();
			lastReader = null;
			string sql = Regex.Replace(commandText, @"(?<![\w'])N'", "'");
			sql = Regex.Replace(sql, @"^\s*INSERT\s+(?!INTO\b)", "INSERT INTO ", RegexOptions.IgnoreCase);
			return new SqliteCommand(sql, connection.conn);
		}

		public SqlCeDataReader ExecuteReader()
		{
			try
			{
				lastReader = Prepare().ExecuteReader();
				return new SqlCeDataReader(lastReader);
			}
			catch (SqliteException ex)
			{
				throw SqlCeException.From(ex);
			}
		}

		public int ExecuteNonQuery()
		{
			try
			{
				return Prepare().ExecuteNonQuery();
			}
			catch (SqliteException ex)
			{
				throw SqlCeException.From(ex);
			}
		}

		public object ExecuteScalar()
		{
			try
			{
				return Prepare().ExecuteScalar();
			}
			catch (SqliteException ex)
			{
				throw SqlCeException.From(ex);
			}
		}
	}

	public class SqlCeDataReader
	{
		private SqliteDataReader reader;

		internal SqlCeDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool Read()
		{
			try
			{
				return reader.Read();
			}
			catch (SqliteException ex)
			{
				throw SqlCeException.From(ex);
			}
		}

		public object GetValue(int i)
		{
			return reader.GetValue(i);
		}

		/// <summary>
		/// Convert.ToInt32 turns a value of any convertible type into an int, unlike SQL Server CE,
		/// whose GetInt32 throws InvalidCastException when the column is not an int; GetDouble does
		/// the same.
		/// </summary>
		public int GetInt32(int i)
		{
			return Convert.ToInt32(reader.GetValue(i));
		}

		public double GetDouble(int i)
		{
			return Convert.ToDouble(reader.GetValue(i));
		}

		public string GetString(int i)
		{
			return (string)reader.GetValue(i);
		}
	}

	public class SqlCeDataAdapter
	{
		private SqlCeCommand selectCommand;
		/// <summary>
		/// Fill never applies these mappings, unlike ADO.NET adapters, whose Fill names the filled
		/// table through TableMappings.
		/// </summary>
		private DataTableMappingCollection tableMappings = new DataTableMappingCollection();
		public SqlCeCommand InsertCommand;
		public SqlCeCommand UpdateCommand;
		public SqlCeCommand DeleteCommand;

		public SqlCeDataAdapter()
		{
		}

		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
		{
			selectCommand = new SqlCeCommand(selectCommandText, connection);
		}

		public SqlCeCommand SelectCommand
		{
			get { return selectCommand; }
			set { selectCommand = value; }
		}

		public DataTableMappingCollection TableMappings
		{
			get { return tableMappings; }
		}

		public int Fill(DataSet dataSet)
		{
			return Fill(dataSet, "Table");
		}

		public int Fill(DataSet dataSet, string srcTable)
		{
			if (!dataSet.Tables.Contains(srcTable))
				dataSet.Tables.Add(srcTable);
			return Fill(dataSet.Tables[srcTable]);
		}

		public int Fill(DataTable dataTable)
		{
			bool wasClosed = selectCommand.Connection.State == ConnectionState.Closed;
			try
			{
				if (wasClosed)
					selectCommand.Connection.Open();
				return new SqliteDataAdapter(selectCommand.Prepare()).Fill(dataTable);
			}
			catch (SqliteException ex)
			{
				throw SqlCeException.From(ex);
			}
			finally
			{
				if (wasClosed)
					selectCommand.Connection.Close();
			}
		}
	}
}
