/*
 * Adds a confirmation dialog to a button: each render sets an onclick script that shows Message
 * and returns false when the user cancels, stopping the click.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace DRADAVIK.Web.Controls
{
	[DefaultProperty("Text"), ToolboxData("<{0}:btnWithConfirm runat=server></{0}:btnWithConfirm>")]
	public class btnWithConfirm : System.Web.UI.WebControls.Button
	{
		private String _version;
		private String _Message = "是否確定刪除該筆資料?";

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), 
		 Bindable(true), Category("Appearance")]
		public String version
		{
			get{return "v1.3";}
			set { _version = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), 
		 Bindable(true), Category("Appearance")]
		public String Message
		{
			get{return _Message;}
			set { _Message = value; }
		}

		protected override void Render(HtmlTextWriter output)
		{
			// JavaScriptStringEncode escapes quotes and backslashes, so the message cannot end the
			// single-quoted script literal early.
			String strScript = "{if (!confirm('"+HttpUtility.JavaScriptStringEncode(Message)+"')) return false;}";
			this.Attributes.Add("onclick",strScript);
			base.Render(output);
		}
	}
}
