/*
 * Describes the product image data set over table SYS_PRODUCT_IMAGE: CUS_ID as key field, all
 * fields, descending default order, and the resource name used for its resources.
 */
using System.Data;
using Elderel.Library2.Data;

namespace Elderel.ProductCategoryBase.Data
{
	/// <summary>
	/// ProductImageDataSet 描述了表 [SYS_PRODUCT_IMAGE] 的内容模式
	/// </summary>
	[DataSet(
		"ProductImage",
		Description="产品图片",
		Author="DevAuthor",
		CreateDate="2004-3-11"
	)]
	public class ProductImageDataSet : XmlDataSet
	{
		public const string CLASS_ALIAS_NAME = "ProductImage";

		public ProductImageDataSet()
		{
			//初始化XML表
			TableName = "SYS_PRODUCT_IMAGE";
			KeyFields="CUS_ID";
			Fields="*";
			DefaultOrder="DESC";
			// Points the table info back at this instance.
			TableInfo.ResolveDataSet=this;

			//初始化与对象关联资源文件
			ResourceFile="";
			ResourceName = "Resx.ProductImage";
		}
	}
}
