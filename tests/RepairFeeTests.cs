using Xunit;

namespace Elderel.Tests
{
	public class RepairFeeTests
	{
		[Fact]
		public void CarFeeIsAddedWithItsIdAndStampsAndListed()
		{
			Site site = new Site();
			Assert.Contains("EB_REPAIR_FEE_CAR.RFC_PRICE", site.Get("Library/WebInsertPage.aspx?Source=RepairCarFee").Body);
			Reply reply = site.Post("Library/WebInsertPage.aspx?Source=RepairCarFee", "EB_REPAIR_FEE_CAR.RFC_REPAIR_LEVEL", "3",
				"EB_REPAIR_FEE_CAR.RFC_PRICE", "876.5", "EB_REPAIR_FEE_CAR.RFC_QUOTIETY", "2");
			Assert.Equal(302, reply.Status);
			Assert.Equal("/Library/WebListPage.aspx?Source=RepairCarFee", reply.Location);
			string id = Site.Text("SELECT RFC_ID FROM EB_REPAIR_FEE_CAR WHERE RFC_PRICE = 876.5");
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = 'EB_REPAIR_FEE_CAR'"), id);
			Assert.Equal("1", Site.Text("SELECT RFC_CREATE_ID FROM EB_REPAIR_FEE_CAR WHERE RFC_ID = @p0", id));
			Assert.NotNull(Site.Text("SELECT RFC_UPDATE_DATE FROM EB_REPAIR_FEE_CAR WHERE RFC_ID = @p0", id));
			Assert.Equal("0", Site.Text("SELECT RFC_IS_HAVE_CAR FROM EB_REPAIR_FEE_CAR WHERE RFC_ID = @p0", id));
			string list = site.Get("Library/WebListPage.aspx?Source=RepairCarFee&Order=1").Body;
			Assert.Contains("876.5", list);
			Assert.Contains("三级", list);
		}

		[Fact]
		public void EmptyOrOutOfRangePriceIsRefusedWithItsName()
		{
			Site site = new Site();
			Reply reply = site.Post("Library/WebInsertPage.aspx?Source=RepairCarFee", "EB_REPAIR_FEE_CAR.RFC_PRICE", "", "EB_REPAIR_FEE_CAR.RFC_QUOTIETY", "555.25");
			Assert.Equal(200, reply.Status);
			Assert.Contains("车补价格不能为空", reply.Body);
			Assert.Contains("车补系数必须是0到100之间的数字", reply.Body);
			Assert.Contains("555.25", reply.Body);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM EB_REPAIR_FEE_CAR WHERE RFC_QUOTIETY = 555.25"));
		}

		[Fact]
		public void PagesAreRefusedWithoutRightOrSignIn()
		{
			Reply noRight = new Site(2).Get("Library/WebListPage.aspx?Source=RepairCarFee");
			Assert.Equal(403, noRight.Status);
			Assert.Contains("没有权限", noRight.Body);
			Site anonymous = new Site(null);
			foreach (string page in new[] { "WebListPage", "WebDetailPage", "WebInsertPage", "WebUpdatePage", "WebDeletePage", "WebPage", "WebXmlPage" })
				Assert.Equal(403, anonymous.Get("Library/" + page + ".aspx?Source=RepairCarFee&ID=1").Status);
			Assert.Equal(403, new Site(99).Get("Library/WebListPage.aspx?Source=RepairCarFee").Status);
		}
	}
}
