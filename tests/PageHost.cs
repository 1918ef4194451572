using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;

namespace DRADAVIK.Web.Controls.Tests
{
	// Runs controls through a page's whole life cycle, as ASP.NET does for a request, and returns the HTML.
	class PageHost : Page
	{
		readonly Control[] controls;
		readonly Action load;

		PageHost(Control[] controls, Action load) { this.controls = controls; this.load = load; }

		protected override void OnInit(EventArgs e)
		{
			// Controls are added before base.OnInit, so they join the page's life cycle from Init
			// on.
			foreach (Control c in controls) Controls.Add(c);
			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// load runs before base.OnLoad raises Load, so binding comes first.
			if (load != null) load();
			base.OnLoad(e);
		}

		// The grid's pager links ask for a server form; a bare request has no browser caps for an HtmlForm.
		public override void VerifyRenderingInServerForm(Control control) { }

		public static string Render(Action load, params Control[] controls)
		{
			StringWriter writer = new StringWriter();
			// SimpleWorkerRequest sends the response body to writer.
			HttpContext ctx = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "Default.aspx", "", writer));
			try { new PageHost(controls, load).ProcessRequest(ctx); }
			catch (HttpUnhandledException e) { throw e.InnerException; } // the page wraps what a control throws
			// Flush pushes the buffered response into writer before it is read.
			ctx.Response.Flush();
			return writer.ToString();
		}
	}
}
