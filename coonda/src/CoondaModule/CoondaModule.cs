using System;
using System.Web;
using System.Web.SessionState;
using coonda;

namespace CoondaModule
{
	public class CoondaModule : IHttpModule
	{
		public CoondaModule()
		{

		}

		/// <summary>
		/// Dispose IHttp
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Initialize IHttp - event-wiring
		/// </summary>
		/// <param name="context"></param>
		public void Init(HttpApplication context)
		{
			// This event fires after session state is acquired and just before the handler runs,
			// so the controller is cached before CoondaHandler reads it.
			context.PreRequestHandlerExecute +=	new EventHandler(OnPreRequestHandlerExecute);
		}

		/// <summary>
		/// Method handle event and check cache if coonda controller is still inicialized
		/// and creates it when it is missing
		/// </summary>
		public void OnPreRequestHandlerExecute(Object source, EventArgs e)
		{
			HttpApplication app	=	(HttpApplication)source;
			


			// The sliding expiration drops the controller after the configured idle minutes; the
			// next request then builds a new one and rereads configuration.
			if(app.Context.Cache["controller"] == null)
			{
				Controller controller = new Controller();

				// The value is in minutes; text that is not numeric or lies outside the Int16
				// range throws here.
				int cacheTime = Convert.ToInt16(controller.configProvider.getMainConfParam("configRefreshInterval"));

				app.Context.Cache.Insert("controller", controller, null,System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromMinutes(cacheTime));
			}
			
			
		}
	}
}
