/*
 * Maintains the product category tree: listing root categories, inserting, editing, deleting and
 * moving nodes, and rendering edit and move forms through XSLT from posted data. Roots carry -1 as
 * their parent id; FillListTables filters on that value, and OnUpdating assigns it to new rows
 * that have no parent. Each written row cancels the CPCODE lookup cache, the lookup the fault data
 * sets use for products, and so does a delete that passes the child check. ParentCodeTable
 * supplies the parent's name and the volume codes. GetEditData and GetMoveData turn the loaded
 * tables into XML and transform it with a stylesheet that XslFileIn confines to the view folder.
 */
using System;
using System.Data;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Organization.Inf;
using Elderel.Library2.Utility;
using Elderel.Library2.Xml;

namespace Elderel.ProductCategoryBase.Data
{
    [DataSet("ProductCategory", Description = "产品结构",
        Author = "Developer1", CreateDate = "2004-01-30")]
    public class ProductCategoryBaseDataSet : TreeDataSet
    {
        //产品分类所对应的代码类别
        public const string CLASS_ALIAS_NAME = "ProductCategory";
        private string fParentField = string.Empty;
        private string fCategoryNameField = string.Empty;
        private string[] fFieldNames = new string[] { "PC_ID"};

        /// <summary>
        /// Indexed by the numeric page style; slot 3 is empty.
        /// </summary>
        private string[] IeXslFiles = new string[] {"",
              "ProductCategory/PCInsert.xslt",
              "ProductCategory/PCUpdate.xslt",
              "", 
              "ProductCategory/PCDetail.xslt",
              "ProductCategory/PCList.xslt",
              };
        /// <summary>
        /// The base takes the key, parent, layer and leaf column names that the tree logic works
        /// with.
        /// </summary>
        public ProductCategoryBaseDataSet():base("PC_ID", "PC_PARENT_ID", "PC_LAYER", "PC_IS_LEAF")
        {
            this.TableName = "SYS_PRODUCT_CATEGORY";
            this.KeyFields = "PC_ID";
            this.Fields = "PC_ID,PC_NAME,PC_CODE,PC_LAYER,PC_PARENT_ID,PC_IS_LEAF,PC_PERFORMANCE,PC_STRUCT,PC_TRUTH,PC_INIT_PROD_DATE,PC_FIN_PROD_DATE,PC_PROD_NUM,PC_IMPROVE,PC_FILE_NAME1,PC_FILE_NAME2,PC_FILE_NAME3,PC_FILE_NAME4,PC_FILE_NAME5,PC_FILE_NAME6,PC_FILE_NAME7,PC_VOLUME,PC_NOTE";
			fParentField = "PC_PARENT_ID";
			fCategoryNameField = "PC_NAME";
        
			this.ResourceFile = "";
            this.ResourceName = "Resx.ProductCategory";
            //约束检查
            this.Constraints.Add(new NotEmptyConstraint("SYS_PRODUCT_CATEGORY", "PC_NAME", "产品分类名称"));
            this.Constraints.Add(new NotEmptyConstraint("SYS_PRODUCT_CATEGORY", "PC_CODE", "产品分类代码"));
            this.Constraints.Add(new UniqueProductConstraint("SYS_PRODUCT_CATEGORY", "PC_NAME", "产品分类名称"));
            this.Constraints.Add(new UniqueProductConstraint("SYS_PRODUCT_CATEGORY", "PC_CODE", "产品分类代码"));
            this.TableInfo.ResolveDataSet = this;
            this.SupportFunction = true;
            this.FunctionKey = 28;
        }

		public string ParentField
		{
			get{return fParentField;}
		}

		public string CategoryNameField
		{
			get{return fCategoryNameField;}
		}

		#region TreeDataSet抽象成员的实现
        /// <summary>
        /// Adds the root filter to any existing condition and passes int.MaxValue as page size, so
        /// all root categories come back on one page whatever size was asked for.
        /// </summary>
        protected override void FillListTables(Library2.Data.SQLTableInfo viewInfo, string sqlCon, string order,  int pageNumber, int pageSize, bool isPost)
        {
            if (sqlCon == string.Empty) sqlCon = "WHERE PC_PARENT_ID = -1";
            else sqlCon = sqlCon + " AND PC_PARENT_ID = -1";
            base.FillListTables(viewInfo, sqlCon, order, pageNumber, int.MaxValue, isPost);
        }

        protected override void FillUpdateTables(object key, PageStyle style)
        {
            // Only the delete style is handled. The row is loaded, and deletion is refused while
            // any category still names it as parent. Example: key 7 with two children gives a
            // count of 2 and the error page.
            if (style == Library2.Data.PageStyle.Delete)
            {
                this.TableInfo.SetKeyValueAndFill(this.DbConnection, key.ToString(), this);
                //判断是否进行操作 子产品结构 还有存在
                string strSqlCountChildren = string.Format("SELECT COUNT(*) AS COUNTS FROM SYS_PRODUCT_CATEGORY WHERE (PC_PARENT_ID = '{0}')", key.ToString().Replace("'", "''"));
                int intCounts = int.Parse(DataSetUtil.ExecuteScalar(strSqlCountChildren, this.DbConnection).ToString());
                if (intCounts > 0)
                {
                    throw new DeleteProductCategoryErrorException();
                }
                else
                {
                    MidSearchItem.CancelCache("CPCODE");
                }
            }
        }
        protected override void FillUpdateTables(System.Data.DataSet postDataSet)
        {
            // The parent's code table is built from the posted row before the base handles the
            // post.
            this.ParentCodeTable();
            base.FillUpdateTables(postDataSet);
        }

        protected override void FillInsertTables(bool isPost)
        {           
            // Only a posted insert builds the parent table here, because ParentCodeTable reads the
            // first row of PostDataSet.
            if (isPost) ParentCodeTable();
            base.FillInsertTables(isPost);
        }

        protected override void OnUpdating(UpdatingEventArgs e)
        {
            MidSearchItem.CancelCache("CPCODE");

            switch (e.Status)
            {
                case UpdateKind.Insert:
                    e.Row["PC_ID"] = UniIdProc.Execute(this.DbConnection, "SYS_PRODUCT_CATEGORY");
                    // An empty parent or "0" means no parent, so the row becomes a root with -1.
                    if (e.Row["PC_PARENT_ID"].ToString().Length <1 || e.Row["PC_PARENT_ID"].ToString() == "0")
                        e.Row["PC_PARENT_ID"]	= -1;
                    this.SetAddedRow(e.Row);
                    break;
                default:
                    break;
                   
            }
        }
        #endregion

        /// <summary>
        /// Reads the parent id from the first posted row, so a posted table must exist. Example:
        /// parent 7 gives SELECT PC_ID AS CODE_VALUE, PC_NAME AS CODE_NAME FROM
        /// SYS_PRODUCT_CATEGORY WHERE PC_ID = '7', loaded as a table named PC_PARENT_ID. The volume
        /// code list is loaded beside it as CD_PRODUCT_VOLUME.
        /// </summary>
        protected void ParentCodeTable()
        {
            string strParentId = PostDataSet.Tables[this.TableName].Rows[0][ParentField].ToString();
            string strSql = string.Format("SELECT {0} AS CODE_VALUE, {1} AS CODE_NAME FROM {2} WHERE {0} = '{3}'", KeyFields, CategoryNameField, this.TableName, strParentId.Replace("'", "''"));
            this.BrowseInfo.ChangeSql(strSql, ParentField, this.DbConnection, this);
            this.BrowseInfo.ChangeSql("SELECT CODE_NAME,CODE_VALUE FROM CD_PRODUCT_VOLUME", "CD_PRODUCT_VOLUME", this.DbConnection, this);
        }

        /// <summary>
        /// Loads one category into PRODUCT_CATEGORY_MOVE with an empty DEST_ID column. A null id is
        /// queried as an empty one.
        /// </summary>
        public void FillMoveData(string id)
        {
            this.BrowseInfo.ChangeSql(string.Format("SELECT PC_ID,PC_NAME,'' AS DEST_ID FROM SYS_PRODUCT_CATEGORY WHERE  PC_ID = '{0}'", (id ?? string.Empty).Replace("'", "''")), "PRODUCT_CATEGORY_MOVE", this.DbConnection, this);
        }

        //移动产品分类
        public bool Move()
        {
            // The target comes from hdDEST_ID of the first posted row. "0" raises the move error;
            // any other value hands both ids to MoveTree and returns true.
            DataTable dtblMove = PostDataSet.Tables["PRODUCT_CATEGORY_MOVE"];
            string strCategoryId = dtblMove.Rows[0]["PC_ID"].ToString();
            string strDestId = dtblMove.Rows[0]["hdDEST_ID"].ToString();
            if (strDestId != "0")
            {
                MoveTree(strCategoryId, strDestId);
                return true;
            }
            else throw new MoveNoParentIdErrorException(); 
        }

        /// <summary>
        /// For an insert, the posted parent id is saved and written back after InsertData creates
        /// the blank row, so the new row keeps its parent. Otherwise the record is reloaded by the
        /// posted key. Both paths then add the parent code table and render all tables through the
        /// posted stylesheet.
        /// </summary>
        public virtual string GetEditData(string path)
        {
            string strKeyID = this.PostDataSet.Tables[this.TableName].Rows[0][KeyFields].ToString();
            string type = this.PostDataSet.Tables["OtherInfo"].Rows[0]["SaveType"].ToString();
            string parentId;
            if (type == "Insert")
            {
                parentId = this.PostDataSet.Tables[this.TableName].Rows[0][ParentField].ToString();
                this.TableInfo.InsertData(this, this.DbConnection);
                this.Tables[this.TableName].Rows[0][ParentField] = parentId;
            }
            else this.TableInfo.FillData(this, this.DbConnection, string.Format(" WHERE {0}='{1}'", KeyFields, strKeyID.Replace("'", "''")));
            this.ParentCodeTable();
            string xml = DataSetUtil.DataTablesToXml(this.Tables);
            // Wraps the table XML in an Elderel root so the transform receives a single document.
            xml = string.Format("<?xml version='1.0' encoding='UTF-8'?><Elderel>{0}</Elderel>", xml);
            return XmlTransform.Transform(xml, XslFileIn(path, this.PostDataSet.Tables["OtherInfo"].Rows[0]["XslFile"].ToString()));
        }

        public virtual string GetMoveData(string path)
        {
            // Adds a rule that DEST_ID in the move table must not be empty.
            this.Constraints.Add(new Library2.Data.NotEmptyConstraint("PRODUCT_CATEGORY_MOVE", "DEST_ID", "目标产品"));
            string strKeyID = this.PostDataSet.Tables[this.TableName].Rows[0][KeyFields].ToString();
            this.FillMoveData(strKeyID);
            string xml = DataSetUtil.DataTablesToXml(this.Tables);
            xml = string.Format("<?xml version='1.0' encoding='UTF-8'?><Elderel>{0}</Elderel>", xml);
            string xslFile = "";
            // With no posted stylesheet name, the move form falls back to PCMove.xslt.
            if (this.PostDataSet.Tables["OtherInfo"].Rows[0]["XslFile"] != null)
                xslFile = this.PostDataSet.Tables["OtherInfo"].Rows[0]["XslFile"].ToString();
            if (xslFile == "") xslFile = "ProductCategory/PCMove.xslt";
            return XmlTransform.Transform(xml, XslFileIn(path, xslFile));
        }

        // The posted stylesheet is taken only from inside the views' folder.
        private static string XslFileIn(string path, string xslFile)
        {
            // GetFullPath resolves any .. segments before the prefix test, so a folder /views/
            // with ../x.xslt becomes /x.xslt and is refused. path is joined by plain
            // concatenation, so it must end with a separator.
            string file = System.IO.Path.GetFullPath(path + xslFile);
            if (!file.StartsWith(System.IO.Path.GetFullPath(path), StringComparison.Ordinal))
                throw new ErrorPageException("不能打开该页面", "样式文件不在样式目录中");
            return file;
        }
        #region 数据集抽象成员的实现

        public override string GetOrderFieldName(int index)
        {
            // Only PC_ID exists, so every index yields it.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
			else return fFieldNames[index];        
        }
        public override string GetXslFile(PageStyle style, bool isIe)
        {
            return IeXslFiles[(int)style];
        }
        #endregion

        class DeleteProductCategoryErrorException : ErrorPageException
        {
            /// <summary>
            /// Raised when a category that still has children is deleted; the title doubles as the
            /// page title.
            /// </summary>
            public DeleteProductCategoryErrorException()
            {
                ErrorBody = "该产品下还有子产品，要先删除子产品";
                ErrorTitle = PageTitle = "不能删除该产品";
            }
        }

        class MoveNoParentIdErrorException : ErrorPageException
        {
            /// <summary>
            /// Raised by Move when the chosen target is "0".
            /// </summary>
            public MoveNoParentIdErrorException()
            {
                ErrorBody = "上级产品类别不存在";
                ErrorTitle = PageTitle = "不能移动该产品";
            }
        }
    }
}
