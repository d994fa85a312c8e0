// Stand-in for the portal that signs users in: SignIn.axd?UserID=N puts user N of SYS_USER into the
// session as the framework's user info; an unknown id is refused.
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.SessionState;
using Elderel.Library2.Core;
using Elderel.Library2.Security;

namespace Elderel.Stubs
{
	public class SignInHandler : IHttpHandler, IRequiresSessionState
	{
		public bool IsReusable { get { return true; } }

		public void ProcessRequest(HttpContext context)
		{
			context.Session.Remove(UserInfo.SESSION_KEY);
			context.Response.ContentType = "text/html";
			using (DbConnection connection = ConnectionFactory.CreateConnection())
			using (DbCommand command = ConnectionFactory.CreateCommand(connection, "SELECT USER_ID, USER_NAME FROM SYS_USER WHERE USER_ID = @p0", context.Request.QueryString["UserID"] ?? string.Empty))
			using (DbDataReader reader = command.ExecuteReader())
			{
				if (!reader.Read())
				{
					context.Response.StatusCode = 403;
					context.Response.Write("<html><body><h1>登录失败</h1><p>没有这个用户。</p></body></html>");
					return;
				}
				context.Session[UserInfo.SESSION_KEY] = new UserInfo(reader[0].ToString());
				context.Response.Write("<html><body><p>" + HttpUtility.HtmlEncode(reader[1].ToString()) + " 已登录。</p></body></html>");
			}
		}
	}
}
