using Elderel.Library2.Utility;

namespace AlvizoUtil
{
	/// <summary>The shops' cached fault codes and service templates.</summary>
	public static class ShopPropUtil
	{
		public static void CancelFaultCodeCache() { MidSearchItem.CancelCache("ShopFaultCode"); }

		public static void CancelShopPropTmplCache() { MidSearchItem.CancelCache("ShopPropTmpl"); }
	}
}
