/*
 * Wires the ASP.NET application to CoondaApplication. Init creates the application object, copies
 * ProjectURL and ConndaConfigDirectory from appSettings, and subscribes the request handlers. Each
 * request opens a new SqlConnection from the "ConnectionString" setting, stores it in
 * Context.Items["DB"] where CoondaApplication.DB finds it, and closes and disposes it at
 * EndRequest.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Configuration;
using sk.dordelix.coonda.Application;

using System.Web.Security;
using System.Security.Principal;
	
namespace sk.dordelix.coonda.Application
{
	public class Global : System.Web.HttpApplication
	{
		private CoondaApplication m_Application = null;

        public override void Init()
        {
            base.Init();
            
            // ASP.NET calls Init on every pooled HttpApplication instance, so each call creates a
            // new CoondaApplication that replaces CustomApplication.Current.
            m_Application = new CoondaApplication();
            LoadConfigurationSettings();
            this.BeginRequest += new EventHandler(Global_BeginRequest);
            this.EndRequest += new EventHandler(Global_EndRequest);
                    
        }

        /// <summary>
        /// Anything still using DB, such as an open reader, must finish before this runs.
        /// </summary>
        private void Global_EndRequest(object sender, EventArgs e)
        {
            ((SqlConnection)Context.Items["DB"]).Close();
            ((SqlConnection)Context.Items["DB"]).Dispose();
        }

        private void Global_BeginRequest(object sender, EventArgs e)
        {
            // A missing "ConnectionString" key makes Get return null, and Open then throws.
            Context.Items["DB"] = new SqlConnection(ConfigurationManager.AppSettings.Get("ConnectionString"));
            ((SqlConnection)Context.Items["DB"]).Open();
        }
		
		public void LoadConfigurationSettings()
		{
            // Missing keys make Get return null, so these properties become null rather than the
            // empty string.
            CustomApplication<IBaseCustomApplication>.Current.ProjectUrl = ConfigurationManager.AppSettings.Get("ProjectURL");
            CustomApplication<IBaseCustomApplication>.Current.ConndaConfigDirectory = ConfigurationManager.AppSettings.Get("ConndaConfigDirectory");
			
		}


	}
}
