// Stand-in for SQL Server, which cannot be had here: a DbConnection/DbCommand pair over Mono.Data.Sqlite
// that passes every statement through, except the two T-SQL forms the application's SQL uses:
// a select item "ALIAS = expr" becomes "expr AS ALIAS", and LEN(x) is a function.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Elderel.Stubs
{
	public class SqlServerConnection : DbConnection
	{
		private readonly SqliteConnection inner = new SqliteConnection();
		private string connectionString = string.Empty;

		static SqlServerConnection()
		{
			SqliteFunction.RegisterFunction(typeof(LenFunction));
		}

		/// <summary>A relative Data Source is taken from the application's folder.</summary>
		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
				if (!string.IsNullOrEmpty(builder.DataSource) && !Path.IsPathRooted(builder.DataSource))
					builder.DataSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, builder.DataSource);
				inner.ConnectionString = builder.ConnectionString + ";DefaultTimeout=30";
			}
		}

		public override string Database { get { return inner.Database; } }
		public override string DataSource { get { return inner.DataSource; } }
		public override string ServerVersion { get { return inner.ServerVersion; } }
		public override ConnectionState State { get { return inner.State; } }
		public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
		public override void Close() { inner.Close(); }

		public override void Open()
		{
			inner.Open();
			using (SqliteCommand pragma = new SqliteCommand("PRAGMA busy_timeout = 30000", inner)) pragma.ExecuteNonQuery();
		}

		/// <summary>
		/// Here the isolation level is ignored and SQLite's default transaction is begun, whereas
		/// SQL Server's BeginTransaction opens the transaction at the level requested.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return inner.BeginTransaction(); }
		protected override DbCommand CreateDbCommand() { return new SqlServerCommand(this, inner.CreateCommand()); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>T-SQL's LEN: the length without trailing blanks.</summary>
		[SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
		public class LenFunction : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] is DBNull) return null;
				// TrimEnd drops every trailing white-space character, including tabs and line
				// breaks, while T-SQL's LEN leaves out trailing spaces only.
				return (long)Convert.ToString(args[0]).TrimEnd().Length;
			}
		}
	}

	public class SqlServerCommand : DbCommand
	{
		private static readonly Regex selectList = new Regex(@"\bSELECT\b(?<items>.*?)\bFROM\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex aliasItem = new Regex(@"^\s*(?<alias>[A-Za-z_][A-Za-z0-9_]*)\s*=(?<expr>.+)$", RegexOptions.Singleline);
		private readonly SqliteCommand inner;
		private DbConnection connection;

		internal SqlServerCommand(DbConnection connection, SqliteCommand inner)
		{
			this.connection = connection;
			this.inner = inner;
		}

		public override string CommandText
		{
			get { return inner.CommandText; }
			set { inner.CommandText = Translate(value); }
		}

		/// <summary>Rewrites each "ALIAS = expr" item between a SELECT and its FROM as "expr AS ALIAS".</summary>
		public static string Translate(string sql)
		{
			if (sql == null) return null;
			return selectList.Replace(sql, match =>
			{
				List<string> items = new List<string>();
				int depth = 0, start = 0;
				string list = match.Groups["items"].Value;
				for (int i = 0; i <= list.Length; i++)
				{
					if (i < list.Length && list[i] == '(') depth++;
					else if (i < list.Length && list[i] == ')') depth--;
					else if (i == list.Length || (list[i] == ',' && depth == 0))
					{
						string item = list.Substring(start, i - start);
						Match alias = aliasItem.Match(item);
						items.Add(alias.Success ? " " + alias.Groups["expr"].Value.Trim() + " AS " + alias.Groups["alias"].Value + " " : item);
						start = i + 1;
					}
				}
				return "SELECT" + string.Join(",", items.ToArray()) + "FROM";
			});
		}

		public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
		public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
		protected override DbConnection DbConnection { get { return connection; } set { connection = value; } }
		protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
		protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SqliteTransaction)value; } }
		public override void Cancel() { inner.Cancel(); }
		public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
		public override object ExecuteScalar() { return inner.ExecuteScalar(); }
		public override void Prepare() { inner.Prepare(); }
		protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return inner.ExecuteReader(behavior); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
