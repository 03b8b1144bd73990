/*
 * Builds page content by running a Factic core request and writing its output into the generator's
 * string streamer. The constructor adds a stylesheet link to the shared header tags and sets the
 * streamer to string mode. Each call to insertDataToStream reuses or starts the shared core,
 * reuses or creates a per-user session kept in session state, and renders into a memory stream.
 * Any exception is logged and replaced by a null document.
 */
using System;
using System.Collections;
using System.Web;
using System.Data;
using System.IO;
using System.Collections.Specialized;
using Privavel.Factic;
using Privavel.Factic.SessionState;

namespace FacticGenerator
{
	public class FacticGenerator : soltelio.abstracts.AbstractGenerator {
		private static readonly object coreLock = new object();
		
		public FacticGenerator(HttpContext Vars, Hashtable Config, Hashtable sharedMemory) : base(Vars, Config, sharedMemory) 
		{ 		
			((Hashtable)sharedMemory["customHeaderTags"]).Add(
				"facit_css",
				"<link rel=\"stylesheet\" href=\"res/Factic/" + 
					Config["css"]+
					"\" type=\"text/css\"  media=\"screen\" charset=\"utf-8\" />");
			streamer.streamType = soltelio.abstracts.XmlStreamerType.STRING_WRITER;
		}
		
		protected override void insertDataToStream()
		{
			Core factic;
			// Set only on the request that started the core.
			bool coreInitLocalHandle = false;
			
			// One started core is stored in AppDomain data and reused by every later request until
			// the application domain unloads; the first requests start it one at a time.
			lock (coreLock)
			{
				if (AppDomain.CurrentDomain.GetData("factic_core") == null)
				{
					factic = new Core(null);
					factic.Startup();
					AppDomain.CurrentDomain.SetData("factic_core", factic);
					coreInitLocalHandle = true;
				}
				else
				{
					factic = (Core)AppDomain.CurrentDomain.GetData("factic_core");
				}
			}
			
			Session facticSession;

			if (Vars.Session["factic_session"] == null)
			{
				facticSession = factic.InitSession();
				Vars.Session.Add("factic_session", facticSession);
			}
			else 
			{
				facticSession = (Session)Vars.Session["factic_session"];
			}
			
			MemoryStream stream = new MemoryStream();
			
			try
			{
				if (coreInitLocalHandle) {
					// That first request is processed with empty parameters.
					factic.ProcessRequest(stream, facticSession, new NameValueCollection());
				} else {
					factic.ProcessRequest(stream, facticSession, Vars.Request.Params);
				}
				// Needs the STRING_WRITER mode chosen in the constructor.
				streamer.stringStreamer.Write(streamToString(stream));
			}
			catch(Exception e)
			{
				soltelio.CoondaLoger.addEntry ("FacticGenerator\r\nCore.dll unexpected error:\r\n"
					+ e.Message +"\r\n\r\n" + e.StackTrace, System.Diagnostics.EventLogEntryType.Error);
				streamer.writeNullDocument();
			}
		}
	}
}
