/*
 * Maintains a product fault record together with its rows in SYS_FAULT_PROD_DETAIL, which tie the
 * fault to products. Those detail rows are described by detailInfo and are loaded, deleted,
 * inserted or merged alongside the main record in the matching Fill method. faultID is shared
 * state: the insert and post-update fills set it, and OnUpdating later copies it into a new
 * record's key. A Fill must therefore run before rows are written. Every table info is written in
 * merge mode.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Elderel.Library2.Data;

namespace Elderel.AlviZo.Data
{
    [DataSet("ProdFault", Description = "产品故障现象",
        Author = "Developer2", CreateDate = "2004-11-09")]
    public class ProdFaultDataSet : XmlDataSet
    {
        public const string CLASS_ALIAS_NAME = "ProdFault";
        private const string CHAR_ORDER_FIELD_NAME = "PFR_ID";
        /// <summary>
        /// Describes the detail table; its SQL is switched to the current record in
        /// FillUpdateTables.
        /// </summary>
        private SQLTableInfo detailInfo;
        private string faultID = "";
        /// <summary>
        /// Indexed by the numeric page style. Slot 3 is empty, so that style gets no stylesheet.
        /// </summary>
        private string[] IeXslFiles = new string[] {"",
              "ProdFault/ProdFaultInsert.xslt",
              "ProdFault/ProdFaultUpdate.xslt",
              "",
              "ProdFault/ProdFaultDetail.xslt",
              "ProdFault/ProdFaultList.xslt",
              };
        private string[] fFieldNames = new string[] { "PFR_ID", "PFR_PHENO" };

        public ProdFaultDataSet()
        {
            this.TableName = "SYS_PROD_FAULT_REASON";
            this.KeyFields = CHAR_ORDER_FIELD_NAME;
            this.Fields = "PFR_ID,PFR_PHENO,PFR_TEST,PFR_FIX,PFR_CREATE_ID,PFR_CREATE_DATE,PFR_UPDATE_ID,PFR_UPDATE_DATE,PFR_FILE_NAME1";
            this.TableInfo.ResolveDataSet = this;

            //故障对应的产品明细
            detailInfo = new SQLTableInfo("*", "FPD_ID", "SYS_FAULT_PROD_DETAIL");
            detailInfo.ResolveDataSet = this;

            this.SupportFunction = true;
            this.FunctionKey = 222;

            //约束检查
            this.Constraints.Add(new NotEmptyConstraint("SYS_PROD_FAULT_REASON", "PFR_PHENO", "故障现象"));
            this.Constraints.Add(new NotEmptyConstraint("SYS_PROD_FAULT_REASON", "PFR_FIX", "维修方法"));
            this.Constraints.Add(new NotEmptyConstraint("SYS_FAULT_PROD_DETAIL", "FPD_PC_ID", "产品编码"));

            // The creator and the updater are both shown through the user lookup.
            this.MidSearchFields.Add("SYS_FAULT_PROD_DETAIL", "FPD_PC_ID", "产品", "CPCODE");
            this.MidSearchFields.Add("SYS_PROD_FAULT_REASON", "PFR_CREATE_ID", "", "UR");
            this.MidSearchFields.Add("SYS_PROD_FAULT_REASON", "PFR_UPDATE_ID", "", "UR");
            this.SupportCache = false;
        }

        /// <summary>
        /// Loads the detail rows of the keyed record before the base fill. For a delete, every
        /// loaded detail row is marked deleted, walking from the end so a removal cannot shift rows
        /// still to be visited. detailInfo then joins OtherInfos with delete commands, so the rows
        /// are written with the record.
        /// </summary>
        protected override void FillUpdateTables(object key, PageStyle style)
        {
            string detailSql = "SELECT * FROM SYS_FAULT_PROD_DETAIL WHERE FPD_PFR_ID = '" + key.ToString().Replace("'", "''") + "'";
            detailInfo.ChangeSql(detailSql, "SYS_FAULT_PROD_DETAIL", this.DbConnection, this);
            base.FillUpdateTables(key, style);

            if (style == PageStyle.Delete)
            {
                //删除故障时一并删除产品明细
                detailInfo.SetCommands(AdapterCommand.Delete, this.DbConnection);
                DataRowCollection detailRows = this.Tables[detailInfo.TableName].Rows;
                for (int i = detailRows.Count - 1; i >= 0; i--)
                    detailRows[i].Delete();
                this.OtherInfos.Add(detailInfo);
            }
        }

        /// <summary>
        /// InsertData runs whether or not the form was posted. On post, a new key is drawn for the
        /// fault, rows without a product are dropped, and the rest are stamped with that key.
        /// </summary>
        protected override void FillInsertTables(bool isPost)
        {
            base.FillInsertTables(isPost);
            detailInfo.InsertData(this, this.DbConnection);

            if (isPost)
            {
                faultID = UniIdProc.Execute(this.DbConnection, "SYS_PROD_FAULT_REASON");
                DataTable detailTable = this.PostDataSet.Tables["SYS_FAULT_PROD_DETAIL"];
                if (detailTable != null)
                {
                    //去掉未选择产品的明细行
                    for (int i = 0; i < detailTable.Rows.Count; i++)
                    {
                        // After a delete the index is stepped back, so the loop's increment lands
                        // on the same position again. That position holds the next row once the
                        // deleted one has left the collection.
                        if (detailTable.Rows[i]["FPD_PC_ID"].ToString() == "")
                            detailTable.Rows[i--].Delete();
                        else
                            detailTable.Rows[i]["FPD_PFR_ID"] = faultID;
                    }
                    // Accepting the edits leaves the posted table holding only the kept rows, each
                    // already carrying the new fault key.
                    detailTable.AcceptChanges();
                    this.TableInfoCollection.Add(detailInfo);
                }
            }
        }

        protected override void FillUpdateTables(DataSet updateSet)
        {
            base.FillUpdateTables(updateSet);
            // The fault key comes from the first posted main row, and every posted detail row is
            // pointed at it.
            faultID = this.PostDataSet.Tables["SYS_PROD_FAULT_REASON"].Rows[0][CHAR_ORDER_FIELD_NAME].ToString();

            DataTable detailTable = this.PostDataSet.Tables["SYS_FAULT_PROD_DETAIL"];
            if (detailTable != null)
            {
                //新增的明细行先用临时的负数编号
                int newDetailId = -1;
                foreach (DataRow detailRow in detailTable.Rows)
                {
                    detailRow["FPD_PFR_ID"] = faultID;
                    if (detailRow["FPD_ID"].ToString() == "")
                        detailRow["FPD_ID"] = newDetailId--;
                }
            }
            // Loads the stored detail rows for the same fault key before detailInfo is queued for
            // writing.
            detailInfo.FillData(this, this.DbConnection, string.Format("WHERE FPD_PFR_ID = '{0}'", faultID.Replace("'", "''")));
            this.TableInfoCollection.Add(detailInfo);
        }

        protected override void SetUpdateMode(SQLTableInfo info, ref UpdateMode mode)
        {
            // Applies to every table info, main and detail alike.
            mode = UpdateMode.Merge;
        }

        protected override void AddDetailListTable(StringCollection detailTables, StringCollection detailCodeTables, object key)
        {
            base.AddDetailListTable(detailTables, detailCodeTables, key);
        }

        /// <summary>
        /// Runs per row as it is written. A new fault takes faultID as its key and the current user
        /// and time as creator; an updated fault gets updater and time. A new detail row gets a
        /// freshly drawn FPD_ID. Other tables and statuses pass through unchanged.
        /// </summary>
        protected override void OnUpdating(UpdatingEventArgs e)
        {
            switch (e.TableName)
            {
                case "SYS_PROD_FAULT_REASON":
                    switch (e.Status)
                    {
                        case UpdateKind.Insert:
                            e.Row[CHAR_ORDER_FIELD_NAME] = faultID;
                            e.Row["PFR_CREATE_ID"] = this.Info.UserID;
                            e.Row["PFR_CREATE_DATE"] = DateTime.Now;
                            break;
                        case UpdateKind.Update:
                            e.Row["PFR_UPDATE_ID"] = this.Info.UserID;
                            e.Row["PFR_UPDATE_DATE"] = DateTime.Now;
                            break;
                    }
                    break;
                case "SYS_FAULT_PROD_DETAIL":
                    if (e.Status == UpdateKind.Insert)
                        e.Row["FPD_ID"] = UniIdProc.Execute(this.DbConnection, "SYS_FAULT_PROD_DETAIL");
                    break;
            }
        }

        public override string GetXslFile(PageStyle style, bool isIe)
        {
            return IeXslFiles[(int)style];
        }

        public override string CharOrderFieldName
        {
            get
            {
                return CHAR_ORDER_FIELD_NAME;
            }
        }

        public override string GetOrderFieldName(int index)
        {
            // Index 1 gives PFR_PHENO; any other index gives PFR_ID.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            else return fFieldNames[index];
        }
    }
}
