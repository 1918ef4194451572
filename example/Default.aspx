<%@ Page Language="C#" %>
<%@ Register TagPrefix="cc" Namespace="DRADAVIK.Web.Controls" Assembly="DRADAVIK.Web.Controls" %>
<script runat="server">
	void Page_Load(object sender, EventArgs e)
	{
		if (!IsPostBack)
		{
			BindGrid();
			cities.DataBind();
		}
	}

	void BindGrid()
	{
		System.Data.DataTable t = new System.Data.DataTable();
		t.Columns.Add("id");
		t.Columns.Add("name");
		for (int i = 1; i <= 7; i++) t.Rows.Add(i, "Item " + i);
		grid.DataSource = t;
		grid.DataBind();
	}

	void Grid_PageIndexChanged(object sender, DataGridPageChangedEventArgs e)
	{
		grid.CurrentPageIndex = e.NewPageIndex;
		BindGrid();
	}
</script>
<script language="VBScript">
	Sub imgPickDate(box)
		box.value = Date
	End Sub
</script>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form runat="server">
	<p>Clicked: <%= Server.HtmlEncode(Request.QueryString["clickID"]) %></p>
	<cc:DataGrid ID="grid" runat="server" DataKeyField="id" SubmitUrl="Default.aspx" PageSize="5"
		AutoGenerateColumns="false" EnableMouseEvent="true" MouseOverColor="#CCFFCC" OnPageIndexChanged="Grid_PageIndexChanged"
		ItemStyle-BackColor="#FFFFCC" AlternatingItemStyle-BackColor="LightGray">
		<Columns>
			<asp:BoundColumn DataField="id" HeaderText="ID" />
			<asp:BoundColumn DataField="name" HeaderText="Name" />
			<asp:ButtonColumn CommandName="Delete" Text="Delete" />
		</Columns>
	</cc:DataGrid>
	<p>City: <cc:DataDropDownList ID="cities" runat="server" DataTable="Cities" DataTextField="name"
		DataValueField="code" DataWhereCase="country='TW'" DashLineFmt="-- choose --" /></p>
	<p>Date: <cc:PickDate ID="day" runat="server" /></p>
	<p><cc:btnWithConfirm ID="send" runat="server" Text="Send" Message="Send the form?" /></p>
</form>
</body>
</html>
