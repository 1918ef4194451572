/*
 * Checks the HTML that DataGrid renders: Render binds seven rows, five to a page, during the
 * page's load and returns the markup, and Count counts literal occurrences in it. The tests cover
 * padding of the last page, the pager title, hover colours, row click links and the delete
 * confirmation.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using Xunit;

namespace DRADAVIK.Web.Controls.Tests
{
	public class DataGridTests
	{
		const string Title = "<span>頁數:</span>&nbsp;&nbsp;";
		const string DeleteConfirm = "<td onclick=\"return confirm(&#39;是否確定刪除該筆資料?&#39;)\">";

		// Binds 7 rows (id k1..k7, name) on the page's load, 5 to a page, and returns the page's HTML.
		static string Render(DataGrid grid, Action<DataGrid> set = null)
		{
			DataTable t = new DataTable();
			t.Columns.Add("id");
			t.Columns.Add("name");
			// Ids k1 to k7 put k1 to k5 on page 0 and k6, k7 on page 1.
			for (int i = 1; i <= 7; i++) t.Rows.Add("k" + i, "row " + i);
			grid.ID = "g";
			grid.PageSize = 5;
			if (set != null) set(grid);
			// Binding inside the load action runs it at the point in the page life cycle where a
			// page would.
			return PageHost.Render(() => { grid.DataSource = t; grid.DataBind(); }, grid);
		}

		/// <summary>
		/// Regex.Escape makes s match literally; overlapping occurrences are not counted.
		/// </summary>
		static int Count(string html, string s) { return Regex.Matches(html, Regex.Escape(s)).Count; }

		[Fact]
		public void LastPageIsPaddedAndPagerTitled()
		{
			string html = Render(new DataGrid { CurrentPageIndex = 1 });
			Assert.StartsWith("<div id=\"__main_g\" ><table", html);
			// Page 1 has two rows, so three rows of &nbsp; cells pad it to PageSize 5, then the
			// pager row, spanning both columns, starts with the title and a link.
			Assert.Matches("<td>k7</td><td>row 7</td>\\s*</tr>(<tr[^>]*>\\s*<td>&nbsp;</td><td>&nbsp;</td>\\s*</tr>){3}<tr>\\s*<td colspan=\"2\">" + Title + "<a ", html);
			Assert.Equal(1, Count(html, Title));
			Assert.Equal("", PageHost.Render(null, new DataGrid())); // not yet bound: no table to pad or title
		}

		[Fact]
		public void TitleGoesOnBothPagersOnlyForNumericPagesWhenEnabled()
		{
			// TopAndBottom makes the pager the table's first row and repeats it at the end, so the
			// title appears twice.
			string both = Render(new DataGrid(), g => g.PagerStyle.Position = PagerPosition.TopAndBottom);
			Assert.Matches("^<div id=\"__main_g\" ><table[^>]*>\\s*<tr>\\s*<td colspan=\"2\">" + Title, both);
			Assert.Equal(2, Count(both, Title));
			Assert.DoesNotContain("頁數:", Render(new DataGrid(), g => g.PagerStyle.Mode = PagerMode.NextPrev));
			Assert.DoesNotContain("頁數:", Render(new DataGrid { EnablePageNumberTitle = false }));
		}

		[Fact]
		public void RowsHoverInTheirColoursWhenMouseEventEnabled()
		{
			Assert.DoesNotContain("onmouse", Render(new DataGrid()));
			string html = Render(new DataGrid { EnableMouseEvent = true });
			// With no item back colour set, hover goes to White and leaving restores #FFFFFF.
			Assert.Contains("onmouseover=\"this.style.backgroundColor=&#39;White&#39;;", html);
			Assert.Contains("onmouseout=\"this.style.backgroundColor=&#39;#FFFFFF&#39;;", html);

			html = Render(new DataGrid { EnableMouseEvent = true, MouseOverColor = ColorTranslator.FromHtml("#CCFFCC") }, g =>
			{
				g.ItemStyle.BackColor = ColorTranslator.FromHtml("#FFFFCC");
				g.AlternatingItemStyle.BackColor = Color.LightGray;
			});
			// All five rows of page 0 share the mouseover colour; rows 1, 3 and 5 restore the item
			// colour, rows 2 and 4 the alternating one.
			Assert.Equal(5, Count(html, "onmouseover=\"this.style.backgroundColor=&#39;#ccffcc&#39;;"));
			Assert.Equal(3, Count(html, "onmouseout=\"this.style.backgroundColor=&#39;#ffffcc&#39;;"));
			Assert.Equal(2, Count(html, "onmouseout=\"this.style.backgroundColor=&#39;LightGray&#39;;"));
		}

		[Fact]
		public void RowClickOpensSubmitUrlWithItsKey()
		{
			string html = Render(new DataGrid { CurrentPageIndex = 1, DataKeyField = "id", SubmitUrl = "Edit.aspx" });
			// Only page 1's rows k6 and k7 are rendered; the default target is _parent.
			Assert.Contains("OnClick=\"javascript:window.open(&#39;Edit.aspx?clickID=k6&#39;,&#39;_parent&#39;,", html);
			Assert.Contains("OnClick=\"javascript:window.open(&#39;Edit.aspx?clickID=k7&#39;,&#39;_parent&#39;,", html);
			html = Render(new DataGrid { DataKeyField = "id", SubmitUrl = "Edit.aspx", SubmitTarget = "_blank" });
			Assert.Contains("clickID=k1&#39;,&#39;_blank&#39;,", html);
			Assert.DoesNotContain("OnClick", Render(new DataGrid { DataKeyField = "id" }));
		}

		/// <summary>
		/// Returns a setup that replaces generated columns with a name column and a button column
		/// carrying the given command.
		/// </summary>
		static Action<DataGrid> Columns(string command)
		{
			return g =>
			{
				g.AutoGenerateColumns = false;
				g.Columns.Add(new BoundColumn { DataField = "name" });
				g.Columns.Add(new ButtonColumn { CommandName = command, Text = "del" });
			};
		}

		[Fact]
		public void DeleteCellAsksConfirmUnlessTurnedOff()
		{
			string html = Render(new DataGrid(), Columns("Delete"));
			Assert.Equal(5, Count(html, DeleteConfirm));
			// The confirm cell comes straight after the name cell and wraps the button link.
			Assert.Matches("<td>row 1</td>" + Regex.Escape(DeleteConfirm) + "<a [^>]*>del</a>", html);
			Assert.DoesNotContain("confirm(", Render(new DataGrid { confirmdel = false }, Columns("Delete")));
			// A button column whose command is not Delete gets no confirmation.
			Assert.DoesNotContain("confirm(", Render(new DataGrid(), Columns("Select")));
		}
	}
}
