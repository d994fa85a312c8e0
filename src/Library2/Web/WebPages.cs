/*
 * Library web pages: each .aspx host class picks a page object in CreatePage, and
 * WebHostPage.OnLoad checks for a session user before running it, turning an ErrorPageException
 * into an error page. WebDataSetPage drives the Source data set for one PageStyle. It fills the
 * set for list, detail, insert, update or delete. On a delete or a valid post it commits and
 * redirects; otherwise it renders the set and its metadata as XML through the source's XSL file.
 * WebChildXmlPage returns the child or item rows of an ID as bare XML.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Library2.Security;
using Elderel.Library2.Utility;
using Elderel.Library2.Xml;
using Elderel.Organization.Inf;

namespace Elderel.Library2.Web
{
	/// <summary>The generic list, detail, insert, update and delete work over the Source data set.</summary>
	internal class WebDataSetPage : WebBaseXmlPage
	{
		/// <summary>
		/// The number of rows per list page, passed to RunFillList.
		/// </summary>
		private const int PAGE_SIZE = 20;

		public WebDataSetPage(Page webPage, PageStyle style) : base(webPage)
		{
			Style = style;
			Source = Registry.CreateDataSet(Request.QueryString["Source"]);
		}

		/// <summary>
		/// This is null when the query string has no ID.
		/// </summary>
		private string ID { get { return Request.QueryString["ID"]; } }

		private bool Disabled(PageStyle style)
		{
			// Only insert, update and delete map to their own DisablePage flag; List and Detail
			// map to DisableFunction.None.
			DisableFunction flag = style == PageStyle.Insert ? DisableFunction.Insert : style == PageStyle.Update ? DisableFunction.Modify
				: style == PageStyle.Delete ? DisableFunction.Delete : DisableFunction.None;
			return (Source.DisablePage & flag) != 0;
		}

		private bool Allowed(PageStyle style)
		{
			// Render uses this for the Insert, Modify, Delete and List flags. A style counts only
			// when it is not disabled and has an XSL file, except delete, which needs none. Where
			// the source supports function rights, the user must also hold that style's sub right
			// on the function key.
			return !Disabled(style) && (style == PageStyle.Delete || !StringUtil.IsEmpty(Source.GetXslFile(style, true)))
				&& (!Source.SupportFunction || Source.FunctionRight.HasRight((string)Source.SubFunctionKeyOf(style), Source.FunctionKey.ToString()));
		}

		protected override void InitializeData()
		{
			// Delete is exempt from the XSL check because it redirects instead of rendering.
			if (Disabled(Style) || (Style != PageStyle.Delete && StringUtil.IsEmpty(Source.GetXslFile(Style, true))))
				throw new ErrorPageException("页面不存在", "此数据源不提供该页面。");
		}

		protected override void ProcessPage()
		{
			switch (Style)
			{
				case PageStyle.List:
					NameValueCollection query = Request.QueryString;
					// SearchValues is cleared so each MidSearch's Condition fills it again for
					// this request; null conditions are dropped and the rest are joined with AND.
					Source.SearchValues.Clear();
					string sqlCon = string.Join(" AND ", Source.MidSearches.Select(s => s.Condition(query, Source.SearchValues)).Where(c => c != null).ToArray());
					int order, page;
					// A numeric Order picks a field by index; otherwise the char order field and
					// the default order are used, trimmed so a blank default leaves just the field
					// name.
					string orderField = int.TryParse(query["Order"], out order) ? Source.GetOrderFieldName(order) : (Source.CharOrderFieldName + " " + Source.DefaultOrder).Trim();
					// For example, Page=0, Page=-3, Page=abc or no Page at all each give page 1.
					if (!int.TryParse(query["Page"], out page) || page < 1) page = 1;
					// The last argument tells RunFillList whether this request is a POST.
					Source.RunFillList(sqlCon.Length == 0 ? string.Empty : "WHERE " + sqlCon, orderField, page, PAGE_SIZE, Request.HttpMethod == "POST");
					break;
				case PageStyle.Insert:
					Source.RunFillInsert(false);
					break;
				case PageStyle.Delete:
					// Delete loads the ID's rows, marks every main-table row that is not already
					// deleted, commits, and then redirects; ToList copies the rows so the
					// collection is not changed while it is being enumerated.
					Source.RunFillUpdate(ID, PageStyle.Delete);
					DataTable table = Source.Tables[Source.TableName];
					if (table != null)
						foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList()) row.Delete();
					Commit();
					// Passing true ends the response after the redirect, so this request writes no
					// page.
					Response.Redirect(Source.GetDefaultPage(PageStyle.Delete, false), true);
					return;
				default:
					Source.RunFillUpdate(ID, Style);
					break;
			}
			Render();
		}

		protected override void ProcessPostPage()
		{
			// Only insert and update take posted fields; a POST to list, detail or delete is
			// served like a GET.
			if (Style != PageStyle.Insert && Style != PageStyle.Update)
			{
				ProcessPage();
				return;
			}
			UpdateKind kind = Style == PageStyle.Insert ? UpdateKind.Insert : UpdateKind.Update;
			if (kind == UpdateKind.Insert) Source.RunFillInsert(true);
			else Source.RunFillPosted();
			// When constraints fail nothing is committed: SetErrorData prepares the form, and
			// Render writes it again with Source.Errors as ERROR elements.
			if (!Source.RunConstraints(kind))
			{
				Source.SetErrorData(kind);
				Render();
				return;
			}
			Commit();
			Response.Redirect(Source.GetDefaultPage(Style, true), true);
		}

		private void Commit()
		{
			// Every table info, main and others, gets all its adapter commands on the data set's
			// connection before CommitData writes the changes.
			foreach (SQLTableInfo info in Source.TableInfoCollection.Concat(Source.OtherInfos).ToList())
				info.SetCommands(AdapterCommand.All, Source.DbConnection);
			Source.CommitData();
		}

		private void Render()
		{
			Source.LoadCodeTables(new StringCollection());
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Elderel>");
			// Each text value is escaped through Esc, Page shows 1 when absent, and the last four
			// attributes are the Allowed results as 1 or 0.
			xml.AppendFormat("<PAGE Source=\"{0}\" Style=\"{1}\" Table=\"{2}\" Key=\"{3}\" ID=\"{4}\" PageNo=\"{5}\" PageCount=\"{6}\" Order=\"{7}\" Insert=\"{8}\" Modify=\"{9}\" Delete=\"{10}\" List=\"{11}\"/>",
				Esc(Request.QueryString["Source"]), Style, Esc(Source.TableName), Esc(Source.KeyFields), Esc(ID), Esc(Request.QueryString["Page"] ?? "1"),
				Source.PageCount, Esc(Request.QueryString["Order"]), Allowed(PageStyle.Insert) ? 1 : 0, Allowed(PageStyle.Update) ? 1 : 0,
				Allowed(PageStyle.Delete) ? 1 : 0, Allowed(PageStyle.List) ? 1 : 0);
			foreach (BaseErrorObject error in Source.Errors)
				xml.AppendFormat("<ERROR Table=\"{0}\" Field=\"{1}\" Row=\"{2}\">{3}</ERROR>", Esc(error.TableName), Esc(error.FieldName), error.Position, Esc(error.Message));
			foreach (MidSearchField field in Source.MidSearchFields)
				xml.AppendFormat("<MIDFIELD Table=\"{0}\" Field=\"{1}\" Display=\"{2}\" Key=\"{3}\"/>", Esc(field.TableName), Esc(field.FieldName), Esc(field.DisplayName), Esc(field.Key));
			foreach (MidSearch search in Source.MidSearches)
				xml.AppendFormat("<SEARCH Field=\"{0}\" From=\"{1}\" To=\"{2}\"/>", Esc(search.FieldName),
					Esc(Request.QueryString[search.FieldName + "_From"]), Esc(Request.QueryString[search.FieldName + "_To"]));
			// SCHEMA lists each table's columns as empty elements, so the stylesheet sees the
			// columns even when a table has no rows.
			foreach (DataTable table in Source.Tables)
				xml.AppendFormat("<SCHEMA Table=\"{0}\">{1}</SCHEMA>", Esc(table.TableName), string.Concat(table.Columns.Cast<DataColumn>().Select(c => "<" + c.ColumnName + "/>")));
			xml.Append(DataSetUtil.DataTablesToXml(Source.Tables)).Append("</Elderel>");
			Response.ContentType = "text/html";
			// The stylesheet path is SessionGbl.XslPath followed by the source's XSL file for this
			// style.
			Response.Write(XmlTransform.Transform(xml.ToString(), SessionGbl.XslPath + Source.GetXslFile(Style, true)));
		}

		private static string Esc(string value)
		{
			// A null value becomes empty, so a missing query value writes an empty attribute.
			return SecurityElement.Escape(value ?? string.Empty);
		}
	}

	/// <summary>The children or items of the request's ID, as XML.</summary>
	internal class WebChildXmlPage : WebXmlHttpPage
	{
		public WebChildXmlPage(Page webPage) : base(webPage)
		{
			Source = Registry.CreateDataSet(Request.QueryString["Source"]);
		}

		protected override void ProcessPage()
		{
			string id = Request.QueryString["ID"];
			// A source of any other type gets no fill here, and only what its tables already hold
			// is written.
			if (Source is SelectChildCateBaseDataSet) ((SelectChildCateBaseDataSet)Source).FillChildren(id);
			else if (Source is SelectItemsBaseDataSet) ((SelectItemsBaseDataSet)Source).SetData(id);
			Response.ContentType = "text/xml";
			Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><Elderel>" + DataSetUtil.DataTablesToXml(Source.Tables) + "</Elderel>");
		}

		/// <summary>
		/// A POST is answered the same as a GET.
		/// </summary>
		protected override void ProcessPostPage() { ProcessPage(); }
	}

	/// <summary>The base of the Library .aspx pages: a page refuses a request with no signed-in user.</summary>
	public abstract class WebHostPage : Page
	{
		internal abstract WebBaseXmlPage CreatePage();

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			try
			{
				// The check runs before CreatePage, so no page object or data set is created for a
				// request without a session user.
				if (Session[UserInfo.SESSION_KEY] == null)
					throw new ErrorPageException("未登录", "请先登录。");
				CreatePage().Run();
			}
			catch (ErrorPageException error)
			{
				// Only ErrorPageException becomes an error page; any other exception passes on to
				// ASP.NET.
				WebBaseXmlPage.ShowError(error);
			}
		}
	}

	public class WebListPage : WebHostPage
	{
		internal override WebBaseXmlPage CreatePage() { return new WebDataSetPage(this, PageStyle.List); }
	}

	public class WebDetailPage : WebHostPage
	{
		internal override WebBaseXmlPage CreatePage() { return new WebDataSetPage(this, PageStyle.Detail); }
	}

	public class WebInsertPage : WebHostPage
	{
		internal override WebBaseXmlPage CreatePage() { return new WebDataSetPage(this, PageStyle.Insert); }
	}

	public class WebUpdatePage : WebHostPage
	{
		internal override WebBaseXmlPage CreatePage() { return new WebDataSetPage(this, PageStyle.Update); }
	}

	public class WebDeletePage : WebHostPage
	{
		internal override WebBaseXmlPage CreatePage() { return new WebDataSetPage(this, PageStyle.Delete); }
	}

	/// <summary>WebPage.aspx?Source=P runs the [WebPage] class P.</summary>
	public class WebClassPage : WebHostPage
	{
		/// <summary>
		/// The page class is found by the Source name through Registry.CreatePage.
		/// </summary>
		internal override WebBaseXmlPage CreatePage() { return Registry.CreatePage(Request.QueryString["Source"], this); }
	}

	public class WebXmlPage : WebHostPage
	{
		internal override WebBaseXmlPage CreatePage() { return new WebChildXmlPage(this); }
	}
}
