/*
 * Carries one page request's context, fills the tables for list, edit, insert and error pages,
 * checks posted rows and loads code tables. The page calls SetContext first, which sets Request,
 * Session, the user info and PostDataSet. The Run methods then call the virtual fill, constraint
 * and key hooks that subclasses override. TableName, KeyFields and Fields pass straight through to
 * TableInfo, so a subclass constructor that sets them configures the info that is read and saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Resources;
using System.Web;
using System.Web.SessionState;
using Elderel.Library2.Security;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Data
{
	/// <summary>
	/// The data set behind the Library pages: the pages hand it the request, call its fills,
	/// constraints and commit, and show its tables through the view GetXslFile names.
	/// </summary>
	public class XmlDataSet : UpdateDataSet
	{
		/// <summary>
		/// Shared by every instance on every thread and keyed by the code table entry. Each access
		/// takes a lock on it, and nothing here removes entries.
		/// </summary>
		private static readonly Dictionary<string, DataTable> codeCache = new Dictionary<string, DataTable>();
		private readonly SQLTableInfo browseInfo = new SQLTableInfo();
		private readonly List<BaseConstraint> constraints = new List<BaseConstraint>();
		private readonly MidSearchFields midSearchFields = new MidSearchFields();
		private readonly List<MidSearch> midSearches = new List<MidSearch>();
		private ResourceManager rcManager;

		public XmlDataSet()
		{
			SupportCache = true;
			DefaultOrder = string.Empty;
			DisablePage = DisableFunction.None;
			Errors = new List<BaseErrorObject>();
			SearchValues = new List<object>();
		}

		public string TableName
		{
			get { return TableInfo.TableName; }
			set { TableInfo.TableName = value; }
		}

		public string KeyFields
		{
			get { return TableInfo.KeyFields; }
			set { TableInfo.KeyFields = value; }
		}

		public string Fields
		{
			get { return TableInfo.Fields; }
			set { TableInfo.Fields = value; }
		}

		public SQLTableInfo BrowseInfo { get { return browseInfo; } }
		public List<BaseConstraint> Constraints { get { return constraints; } }
		public MidSearchFields MidSearchFields { get { return midSearchFields; } }
		public List<MidSearch> MidSearches { get { return midSearches; } }
		public DisableFunction DisablePage { get; set; }
		public bool SupportFunction { get; set; }
		public int FunctionKey { get; set; }
		public bool SupportCache { get; set; }
		/// <summary>"DESC", or empty for ascending.</summary>
		public string DefaultOrder { get; set; }
		public string ResourceFile { get; set; }
		public string ResourceName { get; set; }

		/// <summary>The strings of ResourceName, embedded in this data set's assembly.</summary>
		public ResourceManager RcManager
		{
			get
			{
				// Created on first use, so ResourceName must be set before then; later changes to
				// it are not seen.
				if (rcManager == null) rcManager = new ResourceManager(ResourceName, GetType().Assembly);
				return rcManager;
			}
		}

		public HttpRequest Request { get; private set; }
		public NameValueCollection QueryString { get; private set; }
		public HttpSessionState Session { get; private set; }
		public UserInfo Info { get; private set; }
		public FunctionRight FunctionRight { get; private set; }

		internal List<BaseErrorObject> Errors { get; private set; }
		internal List<object> SearchValues { get; private set; }
		internal int PageCount { get; set; }

		public string AliasName
		{
			get
			{
				// Read from the DataSetAttribute on the runtime type, so a subclass without that
				// attribute has no alias.
				DataSetAttribute attribute = (DataSetAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DataSetAttribute));
				return attribute == null ? string.Empty : attribute.AliasName;
			}
		}

		internal void SetContext(HttpContext context, System.Data.DataSet postDataSet)
		{
			Request = context.Request;
			QueryString = context.Request.QueryString;
			Session = context.Session;
			// Info is null when there is no session, or when the session holds no UserInfo under
			// that key.
			Info = Session == null ? null : Session[UserInfo.SESSION_KEY] as UserInfo;
			FunctionRight = new FunctionRight(Info, this);
			PostDataSet = postDataSet;
		}

		#region virtuals the pages call

		protected virtual void FillListTables(SQLTableInfo viewInfo, string sqlCon, string order, int pageNumber, int pageSize, bool isPost)
		{
			DataTable all = DataSetUtil.Load(DbConnection, viewInfo.TableName,
				"SELECT " + viewInfo.Fields + " FROM " + viewInfo.TableName + " " + sqlCon + " ORDER BY " + order, SearchValues.ToArray());
			// PageCount rounds up and is at least 1: 25 rows with pageSize 10 give 3 pages, and 0
			// rows give 1.
			PageCount = Math.Max(1, (int)((all.Rows.Count + (long)pageSize - 1) / pageSize));
			long first = (Math.Max(1, pageNumber) - 1L) * pageSize;
			// Removing from the end keeps the indexes of rows not yet visited valid. With 25 rows,
			// page 3 of size 10 starts at row 20 and keeps rows 20 to 24; a pageNumber below 1
			// counts as 1.
			for (int i = all.Rows.Count - 1; i >= 0; i--)
				if (i < first || i >= first + pageSize) all.Rows.RemoveAt(i);
			SQLTableInfo.Put(this, all);
			MidSearchFields.FillDataSet(this);
		}

		protected virtual void FillUpdateTables(object key, PageStyle style)
		{
			// With several key fields, the key is a comma-separated string split in the order of
			// KeyFields. If no row matches, the table is left without that row.
			TableInfo.SetKeyValueAndFill(DbConnection, key, this);
			MidSearchFields.FillDataSet(this);
			// Only the detail page loads code tables, both AddCodeTable's and those that
			// AddDetailListTable adds to detailCodeTables.
			if (style == PageStyle.Detail)
			{
				StringCollection detailTables = new StringCollection(), detailCodeTables = new StringCollection();
				AddDetailListTable(detailTables, detailCodeTables, key);
				LoadCodeTables(detailCodeTables);
			}
		}

		protected virtual void FillUpdateTables(System.Data.DataSet postDataSet)
		{
			DataTable posted = postDataSet.Tables[TableName];
			string[] keys = TableInfo.Keys;
			List<object> values = new List<object>();
			List<string> conditions = new List<string>();
			if (posted != null)
				foreach (DataRow row in posted.Rows)
					if (keys.All(k => posted.Columns.Contains(k) && !StringUtil.IsEmpty(row[k].ToString())))
						conditions.Add("(" + string.Join(" AND ", keys.Select(k => { values.Add(row[k].ToString().Trim()); return k + " = @p" + (values.Count - 1); })) + ")");
			// Each posted row with every key filled adds an OR term. With keys A,B and two such
			// rows the clause is (A = @p0 AND B = @p1) OR (A = @p2 AND B = @p3). With no such rows
			// it is 1 = 0, which loads only the columns.
			TableInfo.FillData(this, DbConnection, "WHERE " + (conditions.Count == 0 ? "1 = 0" : string.Join(" OR ", conditions)), values.ToArray());
		}

		protected virtual void FillInsertTables(bool isPost)
		{
			if (isPost) return;
			// The blank row is accepted, so it stays Unchanged and Save never writes it as an
			// insert; on a post, no row is added.
			TableInfo.InsertData(this, DbConnection);
			MidSearchFields.FillDataSet(this);
		}

		protected virtual void AddCodeTable(StringCollection codeTables) { }

		protected virtual void AddDetailListTable(StringCollection detailTables, StringCollection detailCodeTables, object key) { }

		protected virtual void SettingConstraints(UpdateKind status) { }

		/// <summary>Shows the posted values again, so the form comes back with them and the errors.</summary>
		public virtual void SetErrorData(UpdateKind kind)
		{
			foreach (DataTable posted in PostDataSet.Tables)
			{
				// The posted table is shown as a copy. Any held column it lacks is added as text,
				// so the view finds every column.
				DataTable shown = posted.Copy();
				DataTable held = Tables[posted.TableName];
				// Only the main table gets its schema loaded when it is not held. Other posted
				// tables with no held table are shown with their posted columns only.
				if (held == null && posted.TableName == TableName)
				{
					TableInfo.FillData(this, DbConnection, "WHERE 1 = 0");
					held = Tables[TableName];
				}
				if (held != null)
					foreach (DataColumn column in held.Columns)
						if (!shown.Columns.Contains(column.ColumnName)) shown.Columns.Add(column.ColumnName, typeof(string));
				SQLTableInfo.Put(this, shown);
			}
			MidSearchFields.FillDataSet(this);
		}

		protected virtual void SetSubFunctionKey(PageStyle style, ref object subKey)
		{
			// Modify shares Update's value, so it also gets "02"; Detail, List and None give null.
			switch (style)
			{
				case PageStyle.Insert: subKey = "01"; break;
				case PageStyle.Update: subKey = "02"; break;
				case PageStyle.Delete: subKey = "03"; break;
				default: subKey = null; break;
			}
		}

		public virtual string GetXslFile(PageStyle style, bool isIe)
		{
			switch (style)
			{
				case PageStyle.Insert:
				case PageStyle.Update: return "Generic/Form.xslt";
				case PageStyle.Detail: return "Generic/Detail.xslt";
				case PageStyle.List: return "Generic/List.xslt";
				default: return string.Empty;
			}
		}

		public virtual string GetDefaultPage(PageStyle style, bool isPost)
		{
			return "../Library/WebListPage.aspx?Source=" + AliasName;
		}

		public virtual string CharOrderFieldName
		{
			// The first key field, or null when KeyFields names none.
			get { return TableInfo.Keys.FirstOrDefault(); }
		}

		public virtual string GetOrderFieldName(int index)
		{
			return CharOrderFieldName;
		}

		#endregion

		#region what the pages run

		internal void RunFillList(string sqlCon, string order, int pageNumber, int pageSize, bool isPost)
		{
			FillListTables(TableInfo, sqlCon, order, pageNumber, pageSize, isPost);
		}

		internal void RunFillUpdate(object key, PageStyle style) { FillUpdateTables(key, style); }

		internal void RunFillPosted() { FillUpdateTables(PostDataSet); }

		internal void RunFillInsert(bool isPost) { FillInsertTables(isPost); }

		internal object SubFunctionKeyOf(PageStyle style)
		{
			object subKey = null;
			SetSubFunctionKey(style, ref subKey);
			return subKey;
		}

		/// <summary>Runs SettingConstraints and then every constraint on the posted rows; true when none fails.</summary>
		internal bool RunConstraints(UpdateKind kind)
		{
			SettingConstraints(kind);
			foreach (BaseConstraint constraint in Constraints)
			{
				// Set before CheckError, because CheckOneCodeConstraint queries through this data
				// set's connection.
				constraint.DataSet = this;
				DataTable posted = PostDataSet.Tables[constraint.TableName];
				if (posted == null) continue;
				for (int i = 0; i < posted.Rows.Count; i++)
				{
					// Deleted rows are skipped but still count in i, so positions stay the row
					// indexes of the posted table.
					if (posted.Rows[i].RowState == DataRowState.Deleted) continue;
					// A missing column is checked as an empty value: the range, length and integer
					// constraints pass it, but NotEmptyConstraint fails it.
					string value = posted.Columns.Contains(constraint.FieldName) ? posted.Rows[i][constraint.FieldName].ToString() : string.Empty;
					if (!constraint.CheckError(value, i)) Errors.Add(constraint.NewErrorObject(i));
				}
			}
			return Errors.Count == 0;
		}

		/// <summary>
		/// Loads AddCodeTable's code tables, and the extra ones given, unless a table of that name is there;
		/// a SELECT entry is loaded as CODE&lt;n&gt; and read each time, a code table is cached with SupportCache.
		/// </summary>
		internal void LoadCodeTables(StringCollection extra)
		{
			StringCollection codeTables = new StringCollection();
			AddCodeTable(codeTables);
			foreach (string entry in extra) codeTables.Add(entry);
			for (int i = 0; i < codeTables.Count; i++)
			{
				string entry = codeTables[i];
				// An entry that starts with SELECT, in any letter case, runs as a query. Any other
				// entry is a table name, read for CODE_VALUE and CODE_NAME.
				bool isSelect = entry.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
				// Names follow the index over the combined list, with AddCodeTable's entries
				// first. If AddCodeTable adds one table and the first extra entry is a SELECT,
				// that query's table is named CODE1.
				string name = isSelect ? "CODE" + i : entry;
				// A table already present keeps its rows, so each name is loaded at most once per
				// data set.
				if (Tables.Contains(name)) continue;
				DataTable table = null;
				// Query entries are never cached. Table entries are cached under the entry text,
				// and only while SupportCache is true.
				bool cached = SupportCache && !isSelect;
				lock (codeCache)
					if (cached) codeCache.TryGetValue(entry, out table);
				if (table == null)
				{
					table = DataSetUtil.Load(DbConnection, name, isSelect ? entry : "SELECT CODE_VALUE, CODE_NAME FROM " + entry);
					lock (codeCache)
						if (cached) codeCache[entry] = table;
				}
				// A copy is added because a DataTable can belong to only one DataSet, and the
				// cache keeps the original for later requests.
				DataTable copy = table.Copy();
				copy.TableName = name;
				Tables.Add(copy);
			}
		}

		#endregion
	}
}
