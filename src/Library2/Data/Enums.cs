using System;
using System.Data;

namespace Elderel.Library2.Data
{
	/// <summary>Page kinds; the data sets' IeXslFiles arrays are indexed by the value.</summary>
	public enum PageStyle { None = 0, Insert = 1, Update = 2, Modify = Update, Delete = 3, Detail = 4, List = 5 }

	public enum UpdateKind { Insert, Update, Delete }

	/// <summary>How posted rows are saved against the rows the data set holds.</summary>
	public enum UpdateMode { Default, Merge, SelectAndDelete, Delete }

	[Flags]
	public enum AdapterCommand { Insert = 1, Update = 2, Delete = 4, All = 7, UPDATE = Update }

	[Flags]
	public enum DisableFunction { None = 0, Insert = 1, Modify = 2, Delete = 4, Copy = 8, DELETE = Delete }

	public enum ProviderFlag { None, SysObtain }

	/// <summary>The alias that a page's Source names a class by, with who wrote it and when.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public abstract class AliasAttribute : Attribute
	{
		protected AliasAttribute(string aliasName) { AliasName = aliasName; }
		public string AliasName { get; private set; }
		public string Description { get; set; }
		public string Author { get; set; }
		public string CreateDate { get; set; }
	}

	/// <summary>Names a data set class; pages find it by Source=alias.</summary>
	public class DataSetAttribute : AliasAttribute
	{
		public DataSetAttribute(string aliasName) : base(aliasName) { }
	}

	public class UpdatingEventArgs : EventArgs
	{
		public UpdatingEventArgs(UpdateKind status, DataRow row, string tableName)
		{
			Status = status; Row = row; TableName = tableName;
		}
		public UpdateKind Status { get; private set; }
		public DataRow Row { get; private set; }
		public string TableName { get; private set; }
	}

	/// <summary>One column of a table info, as the SetFieldInfo event sees it.</summary>
	public class SQLFieldInfo
	{
		public SQLFieldInfo(string fieldName) { FieldName = fieldName; }
		public string FieldName { get; private set; }
		public ProviderFlag Flags { get; set; }
	}

	public class FieldInfoEventArgs : EventArgs
	{
		public FieldInfoEventArgs(SQLFieldInfo info) { Info = info; }
		public SQLFieldInfo Info { get; private set; }
	}

	public delegate void FieldInfoEventHandler(object sender, FieldInfoEventArgs e);
}
