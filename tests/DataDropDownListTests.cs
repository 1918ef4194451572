/*
 * Tests DataDropDownList through a real SqlClient connection. SqlServerStandIn starts the TDS
 * server built from stubs/SqlServer once for the whole class, since xUnit shares an IClassFixture
 * instance across its tests. Each test calls Bound, which presets table Colors with text field
 * name and value field id, lets the test change any of that, then binds during the page's load
 * through PageHost.Render.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace DRADAVIK.Web.Controls.Tests
{
	// Starts the SQL Server stand-in of stubs/SqlServer on a free port of 127.0.0.1, seeded from seed.sql.
	public class SqlServerStandIn : IDisposable
	{
		readonly Process server;
		public readonly string ConnectString;

		public SqlServerStandIn()
		{
			// Four levels up from tests/bin/<configuration>/net48/ is the repository root, and the
			// parent directory's name is the configuration, so the server build of the same
			// configuration is started.
			string bin = AppDomain.CurrentDomain.BaseDirectory; // tests/bin/<configuration>/net48/
			string root = Path.GetFullPath(Path.Combine(bin, "../../../.."));
			string configuration = new DirectoryInfo(bin).Parent.Name;
			// Port 0 makes the OS pick an unused port; it is read, then released for the server
			// process to bind.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			server = Process.Start(new ProcessStartInfo("dotnet",
				string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(root, "stubs/SqlServer/bin", configuration, "net10.0/SqlServer.dll"),
					port, Path.Combine(root, "tests/seed.sql"))) { UseShellExecute = false, RedirectStandardOutput = true });
			// The server prints this line only after its listener has started, so waiting for it
			// keeps tests from connecting too early.
			server.StandardOutput.ReadLine(); // "listening on ..."
			// Encrypt=false matches the prelogin reply, which refuses encryption; the login is
			// answered without checking user or password.
			ConnectString = "Server=127.0.0.1," + port + ";User Id=sa;Password=x;Encrypt=false";
		}

		public void Dispose() { server.Kill(); server.WaitForExit(); }
	}

	public class DataDropDownListTests : IClassFixture<SqlServerStandIn>
	{
		readonly string connect;

		public DataDropDownListTests(SqlServerStandIn db) { connect = db.ConnectString; }

		DataDropDownList Bound(Action<DataDropDownList> set)
		{
			DataDropDownList list = new DataDropDownList { ID = "l", ConnectString = connect, DataTable = "Colors", DataTextField = "name", DataValueField = "id" };
			set(list);
			PageHost.Render(list.DataBind, list);
			return list;
		}

		[Fact]
		public void FillsFromTheTableWithTheDashLineFirst()
		{
			DataDropDownList list = Bound(l => { l.DataWhereCase = "kind='warm'"; l.DashLineFmt = "----"; });
			Assert.Equal(new[] { "----:-1", "Red:1", "Orange:3", "Yellow:4" }, list.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Text + ":" + i.Value));
			// Without the where case or the dash line, four rows come back.
			Assert.Equal(4, Bound(l => l.HasDashLine = false).Items.Count);
		}

		[Fact]
		public void RequiredPropertiesAreNamedBeforeAnySql()
		{
			foreach (string name in new[] { "DataTable", "DataTextField", "DataValueField" })
			{
				Exception e = Assert.Throws<ApplicationException>(() => Bound(l =>
				{
					// Port 1 has no server, so the expected exception has to come before any
					// connection attempt.
					l.ConnectString = "Server=127.0.0.1,1;Encrypt=false";
					typeof(DataDropDownList).GetProperty(name).SetValue(l, "");
				}));
				// The property name follows the colon with no space.
				Assert.Equal("These properties are required:" + name, e.Message);
			}
		}

		[Fact]
		public void MissingTableThrowsSqlExceptionWithSqliteMessage()
		{
			// The SQLite error comes back as a TDS error token, which SqlClient raises as a
			// SqlException.
			SqlException e = Assert.Throws<SqlException>(() => Bound(l => l.DataTable = "Nope"));
			Assert.Contains("no such table: Nope", e.Errors[0].Message);
		}
	}
}
