/*
 * Fills a drop-down list from a database. DataBind first validates the required properties in
 * check, then builds a SELECT of DataTextField and DataValueField from DataTable with an optional
 * where clause. It loads the rows into a DataSet through GetDataSet and binds them. When
 * HasDashLine is true, a placeholder item made from DashLineFmt and DashLineValue is put at the
 * top.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Configuration;
using System.Data.OleDb;
using System.Data.SqlClient;



namespace DRADAVIK.Web.Controls
{
	/// <summary>
	/// 使用資料庫資料捆綁至下拉清單，包含DashLine資料
	/// </summary>
	[
	ToolboxData("<{0}:DataDropDownList runat='server'></{0}:DataDropDownList>")
	]
	public class DataDropDownList:System.Web.UI.WebControls.DropDownList
	{
		private string _mstrConnectString="";
		private string _mstrDataTable="";
		private string _mstrDataWhereCase="";
		private bool _blnHasDashLine=true;
		private string _strDashLine="";
		private string _strDashLineValue="-1";

		//===========properties==========//
		/// <summary>
		/// 捆綁的表格名，以","為間隔符號
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DefaultValue("")]
		public string DataTable
			{
				get{return _mstrDataTable;}
				set{ _mstrDataTable = value;}
			}

		/// <summary>
		/// 被鏈表格的認證字串
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DefaultValue("")]
		public string ConnectString
		{
			get{return _mstrConnectString;}
			set{ _mstrConnectString = value;}
		}

		/// <summary>
		/// 過濾要被捆綁的資料的條件式
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DefaultValue("")]
		public string DataWhereCase
		{
			get{return _mstrDataWhereCase;}
			set{ _mstrDataWhereCase = value;}
		}


		/// <summary>
		/// 否有破折號資料
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DefaultValue(true)]
		public bool HasDashLine
		{
			get{return _blnHasDashLine;}
			set{ _blnHasDashLine = value;}
		}

		/// <summary>
		/// 破折號的字面
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DefaultValue("")]
		public string DashLineFmt
		{
			get{return _strDashLine;}
			set{ _strDashLine = value;}
		}

		/// <summary>
		/// 破折號的值
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DefaultValue(-1)]
		public string DashLineValue
		{
			get{return _strDashLineValue;}
			set{ _strDashLineValue = value;}
		}
		//=======outputing methods============//
		/// <summary>
		/// 輸出控制項
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{

			base.Render(output);
		}

		/// <summary>
		/// 捆綁資料至此控制項
		/// </summary>
		public override void DataBind()//覆寫,DataBind
		{
			try
			{
				//#-------資料檢查
				this.check();

				string strSQL;
				string strWhere;
				if (_mstrDataWhereCase.Trim()=="")
				{
					strWhere="";
				}
				else
				{

					strWhere=	" where "+ _mstrDataWhereCase.Trim() ;
				}
				
				string	fmt="SELECT {0},{1} from {2} {3}";
				ListItem newli;
				// E.g. text field Name, value field Id, DataTable "Dept" and DataWhereCase
				// "Active=1" build "SELECT Name,Id from Dept  where Active=1"; a comma-separated
				// DataTable such as "Dept,Emp" lands in FROM as written.
				strSQL=String.Format(fmt,DataTextField,DataValueField,this.DataTable,strWhere);
				this.DataSource=GetDataSet(strSQL,_mstrConnectString);
				base.DataBind();
			
				// The placeholder is inserted after base.DataBind, which replaces the items unless
				// AppendDataBoundItems is set, so it stays first; with the defaults it has empty
				// text and the value "-1".
				if(_blnHasDashLine)
				{
					newli=new ListItem(_strDashLine,_strDashLineValue);
					this.Items.Insert(0,newli);
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 使用SQL命令字串回傳DataSet物件
		/// </summary>
		private DataSet GetDataSet(string SQL,string ConnectString)
		{
			try
			{
				DataSet ds = new DataSet(); 
				// The adapter opens and closes the connection itself during Fill.
				SqlDataAdapter adp = new SqlDataAdapter(SQL,ConnectString);
				adp.Fill(ds);

				return ds;
			}
			catch(Exception ee)
			{
				throw ee;
			}
		}

		/// <summary>
		/// 資料檢查
		/// </summary>
		private void check()
		{
			string errs="";
			if(this.DataTextField.Trim()=="")
			{
				// Missing names are joined with no separator, e.g. empty text and value fields
				// give "These properties are required:DataTextFieldDataValueField".
				errs +="DataTextField";
			}
			if(this.DataValueField.Trim()=="")
			{
				errs +="DataValueField";
			}
			if(this._mstrDataTable.Trim()=="")
			{
				errs +="DataTable";
			}
			if(_mstrConnectString.Trim()=="")
			{
				// An empty connection string is replaced by the connectionString app setting and
				// kept in the field, so later reads of ConnectString return it; a missing key
				// throws a null reference here.
				_mstrConnectString	=	ConfigurationManager.AppSettings ["connectionString"].ToString();
			}
			if(errs!="")
			{
				errs="These properties are required:"+errs;
				throw new System.ApplicationException(errs); 
			}

		}

}
}
