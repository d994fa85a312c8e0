using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Data
{
	/// <summary>A field whose values are codes of a lookup.</summary>
	public class MidSearchField
	{
		public string TableName, FieldName, DisplayName, Key;
	}

	/// <summary>The lookup fields of a data set; FillDataSet loads each lookup as table MID_key.</summary>
	public class MidSearchFields : List<MidSearchField>
	{
		public void Add(string tableName, string fieldName, string displayName, string key)
		{
			if (!this.Any(f => f.TableName == tableName && f.FieldName == fieldName))
				Add(new MidSearchField { TableName = tableName, FieldName = fieldName, DisplayName = displayName, Key = key });
		}

		public void FillDataSet(UpdateDataSet ds)
		{
			foreach (string key in this.Select(f => f.Key).Distinct())
				if (!ds.Tables.Contains("MID_" + key))
				{
					DataTable table = MidSearchItem.GetTable(key, ds.DbConnection).Copy();
					table.TableName = "MID_" + key;
					ds.Tables.Add(table);
				}
		}
	}

	/// <summary>A search item of a list: it adds its condition from the request's values.</summary>
	public abstract class MidSearch
	{
		public string FieldName { get; protected set; }

		/// <summary>The condition, with its values added to values as @pN, or null when the request gives none.</summary>
		internal abstract string Condition(NameValueCollection request, List<object> values);
	}

	/// <summary>Searches a date field between the request values F_From and F_To (whole days).</summary>
	public class DateSpanSearch : MidSearch
	{
		public static void Add(List<MidSearch> searches, string fieldName)
		{
			searches.Add(new DateSpanSearch { FieldName = fieldName });
		}

		internal override string Condition(NameValueCollection request, List<object> values)
		{
			List<string> parts = new List<string>();
			DateTime date;
			if (DateTime.TryParse(request[FieldName + "_From"], CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				values.Add(date.Date);
				parts.Add(FieldName + " >= @p" + (values.Count - 1));
			}
			if (DateTime.TryParse(request[FieldName + "_To"], CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				values.Add(date.Date.AddDays(1));
				parts.Add(FieldName + " < @p" + (values.Count - 1));
			}
			return parts.Count == 0 ? null : string.Join(" AND ", parts);
		}
	}

	/// <summary>The next id of a table, kept in SYS_UNIID.</summary>
	public static class UniIdProc
	{
		public static string Execute(DbConnection connection, string tableName)
		{
			if (DataSetUtil.ExecuteNonQuery(connection, "UPDATE SYS_UNIID SET UI_NEXT = UI_NEXT + 1 WHERE UI_TABLE = @p0", tableName) == 0)
				DataSetUtil.ExecuteNonQuery(connection, "INSERT INTO SYS_UNIID (UI_TABLE, UI_NEXT) VALUES (@p0, 2)", tableName);
			return (Convert.ToInt64(DataSetUtil.ExecuteScalar(connection, "SELECT UI_NEXT FROM SYS_UNIID WHERE UI_TABLE = @p0", tableName)) - 1).ToString(CultureInfo.InvariantCulture);
		}
	}
}
