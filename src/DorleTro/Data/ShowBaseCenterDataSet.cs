/*
 * Reuses BaseCenterDataSet unchanged except that its list page renders with the maintenance-center
 * list stylesheet, under its own alias.
 */
namespace Elderel.DorleTro.Data
{	
	using Elderel.Library2.Data;
	using Elderel.Model2.Stock2;
	/// <summary>
	/// 维修站列表信息DataSet
	/// </summary>
	[DataSetAttribute("ShowBaseCenter",Description="维修中心列表",Author="DevD", CreateDate = "2002-12-10")]
	public class ShowBaseCenterDataSet:BaseCenterDataSet
	{
		public const string CLASS_ALIAS_NAME = "ShowBaseCenter";
		public ShowBaseCenterDataSet()
		{
			this.ListXslFile = "MaintainCenter/MaintainCenterList.xslt";
		}
	}
}
