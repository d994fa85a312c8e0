using System;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Security
{
	/// <summary>The signed-in user, kept in the session under SESSION_KEY.</summary>
	[Serializable]
	public class UserInfo
	{
		public const string SESSION_KEY = "Info";

		public UserInfo(string userID) { UserID = userID; }

		public string UserID { get; private set; }
	}

	/// <summary>The rights of the signed-in user, held in SYS_USER_RIGHT (user, function key, sub key).</summary>
	public class FunctionRight
	{
		private readonly UserInfo info;
		private readonly UpdateDataSet dataSet;

		public FunctionRight(UserInfo info, UpdateDataSet dataSet) { this.info = info; this.dataSet = dataSet; }

		/// <summary>Whether the user holds that sub right of the function; with no sub key, any right on it.</summary>
		public bool HasRight(string subFunction, string functionKey)
		{
			if (info == null) return false;
			string sql = "SELECT COUNT(*) FROM SYS_USER_RIGHT WHERE UR_USER_ID = @p0 AND UR_FUNCTION_KEY = @p1";
			object count = StringUtil.IsEmpty(subFunction)
				? DataSetUtil.ExecuteScalar(dataSet.DbConnection, sql, info.UserID, functionKey)
				: DataSetUtil.ExecuteScalar(dataSet.DbConnection, sql + " AND UR_SUB_KEY = @p2", info.UserID, functionKey, subFunction);
			return Convert.ToInt64(count) > 0;
		}

		public void CheckSubFunction(string subFunction, string functionKey)
		{
			if (!HasRight(subFunction, functionKey))
				throw new ErrorPageException("没有权限", "您没有此功能的权限（" + functionKey + (StringUtil.IsEmpty(subFunction) ? "" : "-" + subFunction) + "）。");
		}
	}
}
