/*
 * Extends the WebForms data grid with client-side behavior added while it binds and renders. As
 * each row binds, OnItemDataBound attaches optional hover colors, a pop-up window keyed by the
 * row's data key, and a delete confirmation on the column index that CreateColumnSet stored in
 * delcol. In PreRender, AddPaddingItems fills a short page with blank rows up to PageSize inside
 * the table the base grid built. Render can then capture the base HTML as a string and insert
 * PageNumberTitle into the top and bottom pager cells, using IndexOfstrings to find the spot.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace DRADAVIK.Web.Controls {
	//=====summary of style==========//
	public enum PagerStyle{//頁數模式
		NextPrev,
		NumericPages
	}

	public enum ShowItemPerPage{//顯示總筆數的模式
		True=0,
		False,
	}

	public enum PagingMode{//資料paging模式
		Cached,
			NonCached
	}

	public enum JumpPageStyle{
		GoWhichPage,
			DropDownPage
	}

	//=====UserControl main code=========//
	[ToolboxData("<{0}:DataGrid runat='server'></{0}:DataGrid>")]   
	public class DataGrid : System.Web.UI.WebControls.DataGrid {
		/// <summary>
		/// Defaults leave hover scripts off until EnableMouseEvent is set, keep the page-number
		/// title on so Render rewrites the pager HTML, and turn delete confirmation on.
		/// </summary>
		public DataGrid() {
			//=========bulid in setting========//
			AllowPaging = true;
			this.PagerStyle.Mode = PagerMode.NumericPages;
			this.MouseOverColor	=	Color.White;
			this.PageNumberTitle	=	"頁數:";
			this.EnablePageNumberTitle	=	true;
			this.EnableMouseEvent	=	false;
			this.confirmdel=true;
		}
		
		private String _PageNumberTitle ;//分頁顯示名稱 
		private bool _EnablePageNumberTitle;//開啓分頁顯示名稱
		private Color _MouseOverColor;//滑鼠在其上的顏色
		private bool _EnableMouseEvent;//開啓滑鼠捕捉事件
		private String _SubmitUrl;//提交的Url
		private String _SubmitTarget;//提交的目標視窗
		private bool _confirmdel;
		private String _version;
		//===========Attribute setting=============//
		[Bindable(true),Category("Appearance"),
			DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public String version {
			get { return "v2.2";}
			set {_version = value;}
		}
		
		[Category("Appearance"),Bindable(true),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public String PageNumberTitle {
					get {return _PageNumberTitle;}
					set {_PageNumberTitle = value;}
				}
		
		[Category("Behavior"),Bindable(true),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public bool EnablePageNumberTitle {
					get {return _EnablePageNumberTitle;}
					set {_EnablePageNumberTitle = value;}
				}
		
		[Category("Behavior"),Bindable(true),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public bool EnableMouseEvent {
					get {return _EnableMouseEvent;}
					set {_EnableMouseEvent = value;}
				}
		
		[Bindable(true),Category("Appearance"),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public System.Drawing.Color MouseOverColor {
					get {return _MouseOverColor;}
					set { _MouseOverColor = value; }
				}
		[Bindable(true),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public String SubmitUrl {
					get {return _SubmitUrl;}
					set {_SubmitUrl = value;}
				}
		[Bindable(true),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public String SubmitTarget {
					get {return _SubmitTarget;}
					set {_SubmitTarget = value;}
				}
		[Bindable(true),Category("Behavior"),
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]  
				public bool confirmdel{
					get{return _confirmdel;}
					set{_confirmdel=value;}
				}

		protected override void OnItemDataBound(DataGridItemEventArgs e) {
			//判斷顏色的設置為字串型態的顏色,或是16進位的顏色

			bool ItemRGBType,AlternateRGBType,MouseOverRGBType;
			String itembkc="#FFFFFF";
			String MOColor;
			
			// && binds tighter than ||, so a flag is true for a color that is neither known nor
			// named, or is a system color; then the hex form is used, else the name. E.g.
			// Color.White gives "White", and FromArgb(255,0x12,0x34,0x56), whose Name is
			// "ff123456", gives "#123456".
			ItemRGBType =!(ItemStyle.BackColor.IsKnownColor) &&
				!ItemStyle.BackColor.IsNamedColor || ItemStyle.BackColor.IsSystemColor;
			AlternateRGBType = !(AlternatingItemStyle.BackColor.IsKnownColor) &&
				!AlternatingItemStyle.BackColor.IsNamedColor || AlternatingItemStyle.BackColor.IsSystemColor;
					
			MouseOverRGBType = !(MouseOverColor.IsKnownColor) &&
				!MouseOverColor.IsNamedColor || MouseOverColor.IsSystemColor;
					
			if(!MouseOverRGBType)
				MOColor = MouseOverColor.ToKnownColor().ToString();
			else
				MOColor ="#" + MouseOverColor.Name.Substring(2);

			// A system color's Name is not hex, so MOColor is rebuilt from the hex digits of its
			// current ARGB value after the alpha pair.
			if(MouseOverColor.IsSystemColor)
				MOColor = (Color.FromArgb(MouseOverColor.ToArgb())).Name.Substring(2);
 
			
			// Only Item and AlternatingItem rows get scripts; all other row types go straight to
			// the base handler.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				if (e.Item.ItemType == ListItemType.Item){
					if(!ItemStyle.BackColor.IsEmpty){
						if(!ItemRGBType)
							itembkc = ItemStyle.BackColor.ToKnownColor().ToString();
						else
							itembkc="#" + ItemStyle.BackColor.Name.Substring(2);
					}
				}
				if (e.Item.ItemType == ListItemType.AlternatingItem){
					if(!AlternatingItemStyle.BackColor.IsEmpty){
						if(!AlternateRGBType)
							itembkc = AlternatingItemStyle.BackColor.ToKnownColor().ToString();
						else
							itembkc="#" + AlternatingItemStyle.BackColor.Name.Substring(2);
					}
				}
				
				//-------------------------------------加EVENT

				if(this.EnableMouseEvent)
				{
					e.Item.Attributes.Add("onmouseover","this.style.backgroundColor='"+MOColor + "';this.style.cursor='hand';");
					e.Item.Attributes.Add("onmouseout","this.style.backgroundColor='"+itembkc+ "';this.style.cursor='hand';");
				}

				// Needs at least one data key and a non-null SubmitUrl. E.g. SubmitUrl
				// "detail.aspx" and key 7 at this row's ItemIndex give
				// window.open('detail.aspx?clickID=7','_parent','Height=300,Width=300') when the
				// row is clicked.
				if(this.DataKeys.Count>0 && SubmitUrl!=null)
				{
					string	tg="_parent";// 由於client端的拚法不區分大小寫,在此提供方便性.
					if(!string.IsNullOrEmpty(this.SubmitTarget))
					{
						tg=this.SubmitTarget;
					}
					StringBuilder line=new StringBuilder();
					line.Append("javascript:window.open(");
					
					line.Append("'"+SubmitUrl+"?clickID="+this.DataKeys[e.Item.ItemIndex]+"',");
					line.Append("'"+tg+"',");
					line.Append("'Height=300,Width=300'");
					line.Append(");"); 

					e.Item.Attributes.Add("OnClick",line.ToString());
				} 
				
				// The cell in the delete column returns the user's confirm answer from its
				// onclick.
				if(this.confirmdel && this.delcol!=-1)
				{
					e.Item.Cells[this.delcol].Attributes.Add("onclick","return confirm('是否確定刪除該筆資料?')");
				}
			
			} 
			base.OnItemDataBound(e);
		}
		

		

		/// <summary>
		/// Index of the delete button column, -1 for none; written by CreateColumnSet, read by
		/// OnItemDataBound.
		/// </summary>
		protected int delcol=-1;

		protected override ArrayList CreateColumnSet(PagedDataSource dataSource, bool useDataSource ) 
		{
			//讀出增加時所傳入的欄位相關設置資訊
			ArrayList columnSet = base.CreateColumnSet(dataSource,useDataSource);

			// Counts columns up to the first button column whose CommandName equals
			// DeleteCommandName, e.g. [Bound, Bound, delete button] leaves 2; with no match it
			// reaches Count and becomes -1.
			delcol=0;
			//使用foreach()時,為堆疊內部值,若以for()來讀時,才能取回真正的控制項.

			foreach(DataGridColumn column in columnSet) {
				// The full type name is needed because the nested DataGrid.ButtonColumn hides the
				// short name; that nested class still passes this test, as it derives from the
				// framework one.
				if (column is System.Web.UI.WebControls.ButtonColumn && ((System.Web.UI.WebControls.ButtonColumn)column).CommandName==DeleteCommandName)
				{
					break;
				}
				delcol++;
			}
			if(delcol==columnSet.Count)
					delcol=-1;
			return columnSet;
		}

		protected override void OnPreRender(EventArgs e) { 
			AddPaddingItems();
			base.OnPreRender(e);
		}


		private void AddPaddingItems() {

			//一頁共有幾列
			int i;
			int PageAllRows = PageSize; 

			//標題列算 1; 開啟分頁時, 上方的分頁列再算 1.
			int index = 1;//在首列的控制項
			if (AllowPaging) {
				index+=1;
				PageAllRows+=1;
			}

			if (this.Controls.Count == 0) return;//未捆綁資料時沒有表格
			// E.g. PageSize 10, paging on and 4 items: index 2, PageAllRows 11, so i runs 6 to 11
			// and six blank rows keep the page at ten; a full page adds none.
			Table t = (Table)this.Controls[0];

			//資料的首列是從index所設定之值開始, 則資料結束列即以之索引值為起始開始計算.
			for (i = index + Items.Count; i <= PageAllRows; i++) {
				//count下一個index來進行新增屬性
				t.Controls.AddAt(i, PaddingItem(i));
			}
		}

		//獲取DataGridItem的控制項
		private DataGridItem PaddingItem(int index) { 
			//DataGridItem新增欄位的產生.
			DataGridItem padding = new DataGridItem(0,0, ListItemType.Item);
			// Row 1 supplies the column count, so padding rows match the grid's width.
			Table t = (Table)this.Controls[0];
			//第一列數據的欄數.
			int ColumnCount = t.Rows[1].Cells.Count;
			// index為偶數來判別交錯的顏色

			Color TRBKC;
			// Even indexes take ItemStyle and odd ones AlternatingItemStyle, so rows 6 and 7 from
			// the example above alternate like data rows.
			if(index % 2 == 0)
				TRBKC= ItemStyle.BackColor;
			else
				TRBKC= AlternatingItemStyle.BackColor;
			
			//增加補充的空白控制項
			//ColumnCount,每欄一格
			for (int cc = 1; cc <= ColumnCount;cc++) { //cc = head row columns
				TableCell cel = new TableCell();
				// &nbsp; keeps the empty cells from collapsing.
				cel.Text = "&nbsp;";
				padding.Cells.Add(cel);
				padding.BackColor = TRBKC;
			}
			return padding;
		}


		protected override void Render(HtmlTextWriter output) {
			bool TopPageBar 
				= AllowPaging && (PagerStyle.Position == PagerPosition.Top || 
				PagerStyle.Position == PagerPosition.TopAndBottom); 

			bool BottomPageBar 
				= AllowPaging && (PagerStyle.Position == PagerPosition.Bottom || 
				PagerStyle.Position == PagerPosition.TopAndBottom);
			
			// Outside this case the grid renders unchanged, with no wrapping div.
			if (EnablePageNumberTitle && PagerStyle.Mode == PagerMode.NumericPages && 
				PageNumberTitle != string.Empty && this.Controls.Count > 0) {

				System.IO.StringWriter sw = new System.IO.StringWriter();
				HtmlTextWriter hw = new HtmlTextWriter(sw);

				// 呼叫原有Writing的render來輸出字串
				base.Render(hw); 
				int GetIndex;
				string strHTML=sw.ToString();

				//在上方表格列印 [頁數]
				if (TopPageBar) {
					// The third '>' ends the top pager cell's opening tag, after <table ...> and
					// <tr ...>, so the title lands before the page numbers.
					GetIndex = IndexOfstrings(strHTML,">",3) + 1;
					strHTML = strHTML.Insert(GetIndex, "<span>" +
						PageNumberTitle + "</span>&nbsp;&nbsp;"); 
				} 

				//跳過兩層tr表格列,再往前取>
				GetIndex = strHTML.IndexOf("</tr>") + "</tr>".Length;
				if(TopPageBar) {
					GetIndex = strHTML.IndexOf("</tr>",GetIndex) + "</tr>".Length;
				}

				//在下方表格列印[頁數]
				if (BottomPageBar) {
					// The last "<td" opens the bottom pager cell, and the title goes right after
					// that tag's '>'.
					GetIndex = strHTML.LastIndexOf("<td");
					GetIndex = strHTML.IndexOf(">",GetIndex + 1) + 1;
					strHTML = strHTML.Insert(GetIndex, "<span>" + 
						PageNumberTitle + "</span>&nbsp;&nbsp;"); 
				}
				// E.g. ID "grid1" wraps the output in <div id="__main_grid1" >.
				strHTML = string.Format("<div id=\"{0}\" >{1}</div>","__main_" + this.ID ,strHTML );
				// 再將修改過的 HTML Render 出來
				output.Write(strHTML);	
				
			} else {//繼續做呼叫
				base.Render(output); 
			}
		}
		
		
		private int IndexOfstrings(string search_strings,string search_string,int search_cnt) {
			//search_string在search_strings中,search_cnt為第幾個出現的值. 				
			int index,pos ;
			int inposIndex = 0;
			pos = 0;
			int all_search_strings = search_strings.Length;			

			// Returns the start of the search_cnt-th match, or -1 if there are fewer; each search
			// resumes one character past the last hit, so ("a>b>c>", ">", 3) finds 1, then 3, then
			// returns 5.
			for (index = 1;index<=search_cnt;index++) {
				inposIndex = search_strings.IndexOf(search_string,pos);
				if (inposIndex == -1) break;
				pos = inposIndex + 1;
				// Running out of text before the last needed match also yields -1.
				if (index!=search_cnt && pos>=all_search_strings)
				{
					inposIndex = -1;
					break;
				}
			}
			return inposIndex;
		}


		private int LastIndexOfstrings(string search_strings,string search_string,int search_cnt) {

			//search_string在search_strings中,search_cnt為第幾個出現的值. 				
			int index,pos ;
			int inposIndex = 0;
			int all_search_strings = search_strings.Length;
			pos = all_search_strings - 1;
			for (index = 1;index<=search_cnt;index++) {
				inposIndex = search_strings.LastIndexOf(search_string,pos);
				if (inposIndex == -1) break;
				pos = inposIndex - 1;
				
				if (index!=search_cnt && pos<=-1)
				{
					inposIndex = -1;
					break;
				}				
			}
			return inposIndex;
		}
		/// <summary>
		/// 此ButtonColumn沒作用,爲了紀念,特留此.
		/// </summary>
		public class ButtonColumn : System.Web.UI.WebControls.ButtonColumn {
			
		}

		/// <summary>
		/// 此BoundColumn沒作用,爲了紀念,特留此.
		/// </summary>
		public class BoundColumn : System.Web.UI.WebControls.BoundColumn {

		}

	
		public class EditCommandColumn : System.Web.UI.WebControls.EditCommandColumn {

		}

		/// <summary>
		/// 此HyperLinkColumn沒作用,爲了紀念,特留此.
		/// </summary>
		public class HyperLinkColumn : System.Web.UI.WebControls.HyperLinkColumn {

		}

		/// <summary>
		/// 此TemplateColumn沒作用,爲了紀念,特留此.
		/// </summary>
		public class TemplateColumn : System.Web.UI.WebControls.TemplateColumn {

		}
	}
}
