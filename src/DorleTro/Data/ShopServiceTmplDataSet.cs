/*
 * Edits repair-shop service-policy templates stored in EB_SHOP_SERVICE_TEMPL. Rows are keyed by a
 * generated ST_ID but sorted and required by ST_NAME. Only the listed fee and mileage columns are
 * read or written. Every save clears the shop-property template cache before the row is handled.
 */
namespace Elderel.DorleTro.Data
{
	using Elderel.Library2.Data;
    using AlvizoUtil;

	/// <summary>
	/// 维修站服务政策模板DataSet
	/// </summary>
	[DataSetAttribute("ShopServiceTmpl",Description="维修站服务政策模板",Author=" DevB ",CreateDate="2004-05-26")]
	public class ShopServiceTmplDataSet : XmlDataSet
	{	
		public const string CLASS_ALIAS_NAME = "ShopServiceTmpl";

		/// <summary>
		/// Sorting uses ST_NAME even though the key field is ST_ID.
		/// </summary>
		private const string CHAR_ORDER_FIELD_NAME = "ST_NAME";

		private string[] IeXslFiles = new string[] {"",
													   "ShopServiceTmpl/ShopServiceTmplInsert.xslt",
													   "ShopServiceTmpl/ShopServiceTmplUpdate.xslt",
													   "",													   
													   "ShopServiceTmpl/ShopServiceTmplDetail.xslt",
													   "ShopServiceTmpl/ShopServiceTmplList.xslt"};

		private string[] fFieldNames = new string[] { "ST_NAME", "ST_NAME", "ST_MAX_DIS"};
		
		public ShopServiceTmplDataSet() : base()
		{
			this.TableName = "EB_SHOP_SERVICE_TEMPL";
			this.KeyFields = "ST_ID"; 
            // Only these columns are read and written, unlike data sets that use "*".
            this.Fields = "ST_ID, ST_NAME, ST_MAX_DIS, ST_BXWX_GO_HOME_FEE_MILES, ST_BXWX_GO_HOME_FEE, ST_BXWX_GO_HOME_FEE2, ST_BXWX_TRAVAL_FEE_MILES, ST_BXWX_CAR_FEE_MILES, ST_BXWX_MOTO_FEE, ST_BXWX_3MOTO_FEE, ST_BXWX_JT_FEE, ST_KTWX_GO_HOME_FEE, ST_KTWX_TRAVAL_FEE_MILES, ST_KTWX_CAR_FEE_MILES, ST_KTWX_MOTO_FEE, ST_KTWX_3MOTO_FEE, ST_KTWX_JT_FEE, ST_KTAZ_INFO_FEE";
			this.TableInfo.ResolveDataSet = null;

			this.ResourceFile ="";
			this.ResourceName = "";

			// The name constraint uses a fixed label instead of a resource string, since
			// ResourceName is empty.
			this.Constraints.Add(new NotEmptyConstraint("EB_SHOP_SERVICE_TEMPL", CHAR_ORDER_FIELD_NAME,"模板名称"));
		}

	

		protected override void OnUpdating(UpdatingEventArgs e)
		{
            // Runs before the switch, so the cache is cleared for insert, update and any other
            // kind.
            ShopPropUtil.CancelShopPropTmplCache();
			switch (e.Status)
			{
			
				case UpdateKind.Insert:
                    // Only insert assigns ST_ID, taken from UniIdProc for this table; updates keep
                    // their key.
                    e.Row["ST_ID"] = UniIdProc.Execute(this.DbConnection, this.TableName);
					break;

				case UpdateKind.Update:
					break;

				default:
					break;
			}
		}


		public override string GetXslFile(PageStyle style,bool isIe)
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
			// Example: index 2 gives ST_MAX_DIS, while 0, 1 or 3 give ST_NAME.
			if (index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];

			return fFieldNames[index];
		}		
	}
}
