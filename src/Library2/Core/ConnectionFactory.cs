/*
 * Builds database connections from the provider type and connection string in the application
 * settings, and builds parameterised commands on them. A commit stores its open transaction and
 * connection in the two per-thread fields. CreateCommand then attaches that transaction to
 * commands made on the same connection, and the commit clears the fields afterwards.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Elderel.Library2.Core
{
	/// <summary>
	/// Makes the application's connections from the Web.config settings DbConnectionType and
	/// DbConnectionString, and its commands, which join the transaction a commit has open.
	/// </summary>
	public static class ConnectionFactory
	{
		[ThreadStatic] private static DbTransaction currentTransaction;
		[ThreadStatic] private static DbConnection transactionConnection;

		public static DbConnection CreateConnection()
		{
			// The type name must load: the second argument makes GetType throw on an unknown name
			// instead of returning null.
			Type type = Type.GetType(ConfigurationManager.AppSettings["DbConnectionType"], true);
			DbConnection connection = (DbConnection)Activator.CreateInstance(type);
			connection.ConnectionString = ConfigurationManager.AppSettings["DbConnectionString"];
			return connection;
		}

		public static DbTransaction CurrentTransaction
		{
			get { return currentTransaction; }
			set { currentTransaction = value; }
		}

		public static DbConnection TransactionConnection
		{
			get { return transactionConnection; }
			set { transactionConnection = value; }
		}

		public static DbCommand CreateCommand(DbConnection connection, string sql, params object[] values)
		{
			if (connection.State != ConnectionState.Open) connection.Open();
			DbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			if (currentTransaction != null && transactionConnection == connection)
				command.Transaction = currentTransaction;
			for (int i = 0; i < values.Length; i++)
			{
				DbParameter parameter = command.CreateParameter();
				// Values bind by position, so values[0] is @p0 and values[1] is @p1; a null value
				// is sent as DBNull.
				parameter.ParameterName = "@p" + i;
				parameter.Value = values[i] ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			return command;
		}
	}
}
