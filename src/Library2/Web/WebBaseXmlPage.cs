/*
 * Runs one page request over a data set. Registry maps a Source alias to a page or data set class
 * through its attribute. Constructing the page reads any posted form or XML into PostDataSet, and
 * assigning Source hands that data set the context and posted data. Run calls InitializeData,
 * checks the user's right when the data set supports functions, then branches on the HTTP method;
 * an ErrorPageException becomes a 403 HTML page, and the connection is closed afterwards.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Web
{
	/// <summary>Names a page class; WebPage.aspx?Source=alias runs it.</summary>
	public class WebPageAttribute : AliasAttribute
	{
		public WebPageAttribute(string aliasName) : base(aliasName) { }
	}

	public static class SessionGbl
	{
		/// <summary>The folder of the views, ending in "/".</summary>
		public static string XslPath
		{
			get { return Path.Combine(HttpRuntime.AppDomainAppPath, "Xsl").Replace('\\', '/') + "/"; }
		}
	}

	/// <summary>
	/// The work of one Library page over its Source data set: InitializeData, the rights check,
	/// then SetData and ProcessPage on GET, or ProcessPostPage on POST.
	/// </summary>
	public class WebBaseXmlPage
	{
		private XmlDataSet source;

		public WebBaseXmlPage(Page webPage)
		{
			// This base constructor body runs before any derived constructor body, so PostDataSet
			// already exists when a subclass assigns Source and the setter passes it on.
			PostDataSet = ReadPostDataSet(Request);
		}

		public HttpRequest Request { get { return HttpContext.Current.Request; } }
		public HttpResponse Response { get { return HttpContext.Current.Response; } }
		public System.Data.DataSet PostDataSet { get; private set; }
		public string SubFunctionKey { get; set; }
		internal PageStyle Style { get; set; }

		/// <summary>The data set of the page; assigning it hands it the request.</summary>
		public XmlDataSet Source
		{
			get { return source; }
			set
			{
				source = value;
				// Assigning null clears the source without calling SetContext.
				if (value != null) value.SetContext(HttpContext.Current, PostDataSet);
			}
		}

		public XmlDataSet Generator { get { return source; } }

		protected virtual void InitializeData() { }
		protected virtual void SetData() { }
		protected virtual void ProcessPage() { }
		protected virtual void ProcessPostPage() { }

		public void RedirectRetURL()
		{
			string url = Request["RetURL"];
			Response.Redirect(StringUtil.IsEmpty(url) ? source.GetDefaultPage(Style, true) : url, true);
		}

		public void Run()
		{
			try
			{
				InitializeData();
				// Style is read here, so the value InitializeData gives it decides which sub key
				// is checked; a SubFunctionKey set on the page takes precedence.
				if (source != null && source.SupportFunction)
					source.FunctionRight.CheckSubFunction(SubFunctionKey ?? (string)source.SubFunctionKeyOf(Style), source.FunctionKey.ToString());
				if (Request.HttpMethod == "POST") ProcessPostPage();
				else
				{
					SetData();
					ProcessPage();
				}
			}
			catch (ErrorPageException error)
			{
				ShowError(error);
			}
			finally
			{
				// The finally block also runs when an exception other than ErrorPageException
				// escapes, so the connection is closed either way.
				if (source != null) source.CloseConnection();
			}
		}

		internal static void ShowError(ErrorPageException error)
		{
			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			// Every ErrorPageException gets status 403, including the unknown-source error thrown
			// by Registry.
			response.StatusCode = 403;
			response.ContentType = "text/html";
			// The title and body are HTML-encoded because they can carry request text, such as an
			// unknown alias.
			response.Write(string.Format("<html><head><meta charset=\"utf-8\"/><title>{0}</title></head><body class=\"error\"><h1>{1}</h1><p>{2}</p></body></html>",
				HttpUtility.HtmlEncode(error.PageTitle), HttpUtility.HtmlEncode(error.ErrorTitle), HttpUtility.HtmlEncode(error.ErrorBody)));
		}

		/// <summary>An XML body is read as a data set; form fields TABLE.COLUMN become rows (the n-th value to row n).</summary>
		private static System.Data.DataSet ReadPostDataSet(HttpRequest request)
		{
			System.Data.DataSet posted = new System.Data.DataSet("Elderel");
			if (request.HttpMethod != "POST") return posted;
			if ((request.ContentType ?? string.Empty).Contains("xml"))
			{
				posted.ReadXml(request.InputStream);
				return posted;
			}
			// Keys with no dot, or with a dot at position 0, are skipped.
			foreach (string name in request.Form.AllKeys.Where(k => k != null && k.IndexOf('.') > 0))
			{
				string tableName = name.Substring(0, name.IndexOf('.')), column = name.Substring(name.IndexOf('.') + 1);
				DataTable table = posted.Tables[tableName] ?? posted.Tables.Add(tableName);
				if (!table.Columns.Contains(column)) table.Columns.Add(column, typeof(string));
				string[] values = request.Form.GetValues(name);
				for (int i = 0; i < values.Length; i++)
				{
					// The rows grow to the longest value list. For example, a.X=1&a.X=2&a.Y=3 in
					// that key order gives two rows with X values 1 and 2; Y is 3 in row 0 and
					// DBNull in row 1.
					if (table.Rows.Count <= i) table.Rows.Add(table.NewRow());
					table.Rows[i][column] = values[i];
				}
			}
			return posted;
		}
	}

	/// <summary>A page that answers XmlHttp callers.</summary>
	public class WebXmlHttpPage : WebBaseXmlPage
	{
		public WebXmlHttpPage(Page webPage) : base(webPage) { }
	}

	/// <summary>Finds the data set and page classes by their aliases.</summary>
	internal static class Registry
	{
		/// <summary>
		/// The types are scanned once per app domain, and only this assembly's types are searched.
		/// </summary>
		private static readonly Type[] types = typeof(Registry).Assembly.GetTypes();

		private static Type Find<T>(string alias) where T : AliasAttribute
		{
			// With inherit set to false, a subclass does not take its base class's alias.
			Type type = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(T), false).Cast<T>().Any(a => a.AliasName == alias));
			if (type == null || StringUtil.IsEmpty(alias))
				throw new ErrorPageException("页面不存在", "没有名为“" + alias + "”的数据源。");
			return type;
		}

		public static XmlDataSet CreateDataSet(string alias)
		{
			return (XmlDataSet)Activator.CreateInstance(Find<DataSetAttribute>(alias));
		}

		public static WebBaseXmlPage CreatePage(string alias, Page page)
		{
			// A page class needs a public constructor that takes a Page.
			return (WebBaseXmlPage)Activator.CreateInstance(Find<WebPageAttribute>(alias), page);
		}
	}
}
