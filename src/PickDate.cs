/*
 * Renders a text box as a read-only date field whose click runs the VBScript imgPickDate handler
 * and which shows a hand cursor on hover.
 */
namespace DRADAVIK.Web.Controls
{
	using System;
	using System.Web.UI;

	public class PickDate : System.Web.UI.WebControls.TextBox
	{
		protected override void Render(HtmlTextWriter output) 
		{
			System.IO.StringWriter sw = new System.IO.StringWriter();
			HtmlTextWriter hw = new HtmlTextWriter(sw);
			base.Render(hw); // 呼叫原有的 Render 
			int iFind;
			string strHTML=sw.ToString();

			//在最後一個 /> 的前面插入強制查詢的語法
			iFind=strHTML.LastIndexOf("/>");
			
			// With no "/>", iFind is -1 and Insert throws.
			strHTML=strHTML.Insert(iFind,"onClick=\"imgPickDate me\" onMouseOver=\"me.style.cursor='hand'\" readonly Language=\"VBS\" ");

			output.Write(strHTML);	// 再將修改過的 HTML Render 出來
		}
	}
}
