/*
 * Owns the shared configuration and authorizator and runs one request. It resolves the page model
 * from the www query parameter, gets the user's authorization, and passes both to an Executor,
 * whose constructor does the rendering. Initialize runs on the config provider before the
 * authorizator is built from it.
 */
using System.Collections;
using System.Data.SqlClient;
using System.Web;

using coonda.conf;
using coonda.executor;
using soltelio;


namespace coonda
{
	class Controller
	{
		public ConfigProvider configProvider;

		private Authorizator authorizator;

		private ArrayList requestQueue;





		#region constructors
		public Controller()
		{

			this.requestQueue = new ArrayList();
			
			this.configProvider = new ConfigProvider();

			this.configProvider.Initialize(); 

			this.authorizator = new Authorizator(this.configProvider);
		}

		#endregion constructors
		
		#region COONDA


		public void processRequest(HttpContext context)
		{
			PageModel pageModel = this.getPageModelFromRequest(context.Request);

			Authorization authorization = this.authorizator.getAuthorization(context);

			new Executor(context, pageModel, authorization);
		}

		
		/// <summary>
		/// An unknown or missing route falls back to "mainpage"; if that page is also absent, null
		/// is returned.
		/// </summary>
		private PageModel getPageModelFromRequest(HttpRequest request)
		{


			string uri_route = request.QueryString["www"];



			// if was not asked for special page route load defaut page from configu
			if (uri_route == null)
			{
				uri_route = "mainpage";
			}
			else
			{
				uri_route = uri_route.ToString();
			}


			PageModel aktPageModel = null;

			// nacteni konfigurace pro aktualni stranku
			aktPageModel = this.configProvider.getPageModel(uri_route);
			
			// nebyla-li nactena
			if (aktPageModel == null)
			{
				// naci konfiguracni stranku
				aktPageModel = this.configProvider.getPageModel("mainpage");
			}

			return aktPageModel;	
		}
		#endregion


	}
}
