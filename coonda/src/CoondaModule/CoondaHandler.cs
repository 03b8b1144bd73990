/*
 * Passes each request to the Controller kept in the application cache under "controller", which
 * the module's pre-handler event creates when it is absent.
 */
using System.Web;

using coonda;
using System.Web.SessionState;

namespace CoondaModule
{
	class CoondaHandler : IHttpHandler, IRequiresSessionState
	{
		public CoondaHandler()
		{
		}

		public bool IsReusable { get { return true; } }

		public void ProcessRequest(HttpContext context)
		{
			Controller controller = (Controller)context.Cache["controller"];

			controller.processRequest(context);
		}
	}
}
