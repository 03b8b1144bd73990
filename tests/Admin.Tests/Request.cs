using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Objects.UserSystem;
using Xunit;

// CoondaApplication.Current and HttpContext.Current are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Admin.Tests
{
	/// <summary>
	/// A request as Global prepares it: the open connection in Items["DB"], a new CoondaApplication as
	/// Current and the seed user (UserID 1) as the session's "LoggedUser", i.e. the operator.
	/// Rows the tests create carry the prefix "admintest" and are removed on Dispose.
	/// </summary>
	public class Request : IDisposable
	{
		public const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=coonda;User ID=coonda;Password=coonda";
		static Exception down;

		public readonly SqlConnection DB;
		public readonly string Tag = "admintest" + Guid.NewGuid().ToString("N").Substring(0, 8);

		public Request()
		{
			if (down != null) throw down;
			DB = new SqlConnection(ConnectionString);
			try
			{
				DB.Open();
			}
			catch (Exception ex)
			{
				down = new InvalidOperationException("The Coonda database is not reachable through the SQL Server stand-in on 127.0.0.1:1433 "
					+ "(start it with: bash stubs/SqlServer/start.sh): " + ex.Message, ex);
				throw down;
			}
			HttpContext context = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "x.aspx", "", new StringWriter()));
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("admintest",
				new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
				HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			context.Items["DB"] = DB;
			HttpContext.Current = context;
			new CoondaApplication();
			CoondaApplication.Current.User = new User(1, true);
		}

		public void Dispose()
		{
			try
			{
				string[] sql = {
					"DELETE FROM cd_tPage WHERE PageSystemName LIKE @p",
					"DELETE FROM cd_tLayout WHERE LayoutSystemName LIKE @p",
					"DELETE FROM cd_tPipe WHERE PipeSystemName LIKE @p",
					"DELETE FROM cd_tModule WHERE ModuleSystemName LIKE @p",
					"DELETE FROM cd_tConfig WHERE ConfigSystemName LIKE @p",
					"DELETE FROM cd_tMenu WHERE MenuTitle LIKE @p",
					"DELETE FROM us_tUser WHERE Login LIKE @p",
					"DELETE FROM us_tGroup WHERE GroupTitle LIKE @p" };
				foreach (string s in sql)
				{
					SqlCommand cmd = new SqlCommand(s, DB);
					cmd.Parameters.AddWithValue("@p", Tag + "%");
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				DB.Close();
				HttpContext.Current = null;
				CoondaApplication._DB = null;
			}
		}
	}
}
