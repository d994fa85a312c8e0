/*
 * Checks posted column values before a save and builds messages for the ones that fail. Each
 * constraint names the table and column it checks. The caller passes each posted row's value and
 * row index to CheckError, and when that returns false it asks NewErrorObject for an error that
 * carries the same index. The range, length and integer checks let an empty value pass, so a
 * required field also needs NotEmptyConstraint.
 */
using System;
using System.Globalization;

namespace Elderel.Library2.Data
{
	/// <summary>A check on one posted column; CheckError is given each posted row's value.</summary>
	public abstract class BaseConstraint
	{
		protected BaseConstraint(string tableName, string fieldName, string displayName)
		{
			TableName = tableName; FieldName = fieldName; DisplayName = displayName;
		}

		public string TableName { get; private set; }
		public string FieldName { get; private set; }
		public string DisplayName { get; private set; }
		/// <summary>The data set that runs the check.</summary>
		public XmlDataSet DataSet { get; set; }

		public virtual string GetJavaScript() { return string.Empty; }

		/// <summary>True when the value passes.</summary>
		public abstract bool CheckError(string value, int position);

		/// <summary>
		/// Position is the index of the failing row in its posted table, and it is kept on the
		/// error unchanged.
		/// </summary>
		public abstract BaseErrorObject NewErrorObject(int position);
	}

	public class BaseErrorObject
	{
		public BaseErrorObject(string tableName, string fieldName, string message, int position)
		{
			TableName = tableName; FieldName = fieldName; Message = message; Position = position;
		}

		public string TableName { get; private set; }
		public string FieldName { get; private set; }
		public string Message { get; private set; }
		public int Position { get; private set; }
	}

	public class NotEmptyConstraint : BaseConstraint
	{
		public NotEmptyConstraint(string tableName, string fieldName, string displayName) : base(tableName, fieldName, displayName) { }

		public override bool CheckError(string value, int position)
		{
			// Whitespace alone fails, because "  " trims to length 0.
			return value != null && value.Trim().Length > 0;
		}

		public override BaseErrorObject NewErrorObject(int position)
		{
			return new BaseErrorObject(TableName, FieldName, DisplayName + "不能为空！", position);
		}
	}

	/// <summary>A number between min and max; an empty value passes.</summary>
	public class DoubleRangeConstraint : BaseConstraint
	{
		private readonly double min, max;

		public DoubleRangeConstraint(string tableName, string fieldName, string displayName, double min, double max)
			: base(tableName, fieldName, displayName)
		{
			this.min = min; this.max = max;
		}

		public override bool CheckError(string value, int position)
		{
			double number;
			if (value == null || value.Trim().Length == 0) return true;
			// Parsing uses the invariant culture with NumberStyles.Float, so "1.5" parses and
			// "1,5" fails. With min 0 and max 100, "150" parses but fails the range check.
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number >= min && number <= max;
		}

		public override BaseErrorObject NewErrorObject(int position)
		{
			// A max of double.MaxValue means there is no upper bound, and that format uses only
			// {0} and {1}. For example, min 0 gives a message with the display name and 0.
			string message = max == double.MaxValue ? "{0}必须是不小于{1}的数字！" : "{0}必须是{1}到{2}之间的数字！";
			return new BaseErrorObject(TableName, FieldName, string.Format(CultureInfo.InvariantCulture, message, DisplayName, min, max), position);
		}
	}

	/// <summary>At most maxLength characters.</summary>
	public class StringLengthConstraint : BaseConstraint
	{
		private readonly int maxLength;

		public StringLengthConstraint(string tableName, string fieldName, string displayName, int maxLength)
			: base(tableName, fieldName, displayName)
		{
			this.maxLength = maxLength;
		}

		public override bool CheckError(string value, int position)
		{
			// Length is counted untrimmed, so spaces count: with maxLength 3, "ab " passes and "
			// abc" fails.
			return value == null || value.Length <= maxLength;
		}

		public override BaseErrorObject NewErrorObject(int position)
		{
			return new BaseErrorObject(TableName, FieldName, DisplayName + "长度不能超过" + maxLength + "！", position);
		}
	}
}

namespace Elderel.Library2.Processor.Verification
{
	using Elderel.Library2.Data;
	using Elderel.Library2.Utility;

	/// <summary>A whole number; an empty value passes.</summary>
	public class IntConstraint : BaseConstraint
	{
		public IntConstraint(string tableName, string fieldName, string displayName) : base(tableName, fieldName, displayName) { }

		public override bool CheckError(string value, int position)
		{
			long number;
			// The trimmed text is parsed as a long, so "12" and " 12 " pass while "12.0" fails.
			return value == null || value.Trim().Length == 0 || long.TryParse(value.Trim(), out number);
		}

		public override BaseErrorObject NewErrorObject(int position)
		{
			return new BaseErrorObject(TableName, FieldName, DisplayName + "必须为整数！", position);
		}
	}

	/// <summary>No stored row of the table has the value yet.</summary>
	public class CheckOneCodeConstraint : BaseConstraint
	{
		public CheckOneCodeConstraint(string tableName, string fieldName, string displayName) : base(tableName, fieldName, displayName) { }

		public override bool CheckError(string value, int position)
		{
			// DataSet must be set first, because the query runs on its connection; RunConstraints
			// sets it before calling CheckError. The trimmed value goes in as @p0.
			object count = DataSetUtil.ExecuteScalar(DataSet.DbConnection, "SELECT COUNT(*) FROM " + TableName + " WHERE " + FieldName + " = @p0", (value ?? string.Empty).Trim());
			// Passes only when the count is zero: any stored row holding that value makes the
			// check fail.
			return Convert.ToInt64(count) == 0;
		}

		public override BaseErrorObject NewErrorObject(int position)
		{
			return new BaseErrorObject(TableName, FieldName, DisplayName + "不唯一！", position);
		}
	}
}
