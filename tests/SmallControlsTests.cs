/*
 * Checks the markup rendered by btnWithConfirm and PickDate: the button's confirmation prompt,
 * default or custom, and the date input's call to a page script.
 */
using Xunit;

namespace DRADAVIK.Web.Controls.Tests
{
	public class SmallControlsTests
	{
		[Fact]
		public void BtnWithConfirmAsksItsMessage()
		{
			Assert.Contains("onclick=\"{if (!confirm(&#39;是否確定刪除該筆資料?&#39;)) return false;}",
				PageHost.Render(null, new btnWithConfirm { ID = "b" }));
			Assert.Contains("confirm(&#39;Send Ann\\u0027s form?&#39;)", PageHost.Render(null, new btnWithConfirm { ID = "b", Message = "Send Ann's form?" }));
		}

		[Fact]
		public void PickDateCallsThePageScriptInsideItsTag()
		{
			string html = PageHost.Render(null, new PickDate { ID = "d" });
			// The input is read-only and its onClick runs a VBScript call.
			Assert.Matches("<input [^>]*onClick=\"imgPickDate me\" [^>]*readonly Language=\"VBS\" />", html);
		}
	}
}
