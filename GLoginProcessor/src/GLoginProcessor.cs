/*
 * Writes a UserAuth XML element holding the user id and login from the session's Authorization
 * object, or 0 and an empty login when the session holds none.
 */
using System.Collections;
using System.Web;
using soltelio;
using soltelio.abstracts;
using System.Diagnostics;

namespace GLoginProcessor {
	public class GLoginProcessor : AbstractGenerator {
		private int UserID = 0;
		private string UserLogin = "";
		public GLoginProcessor(HttpContext Vars, Hashtable Config, Hashtable sharedMemory) : base(Vars, Config, sharedMemory) {
			if (Vars.Session == null) CoondaLoger.addEntry("Session reference null, gonna be bad !", EventLogEntryType.Warning);
		}
		protected override void insertDataToStream() {
			// Runs before writing so that both attributes come from the session's current
			// authorization.
			GetUserData();
			streamer.Streamer.WriteStartElement("UserAuth");
			streamer.Streamer.WriteAttributeString("user_id", UserID.ToString());
			streamer.Streamer.WriteAttributeString("user_login", UserLogin);
			streamer.Streamer.WriteEndElement();
		}
		private void GetUserData() {
			// The type check also covers a missing entry, which leaves the default values in
			// place.
			if (Vars.Session["CoondaAuthorization"] is Authorization) {
				Authorization Auth = (Authorization)Vars.Session["CoondaAuthorization"];
				UserID = Auth.UserID;
				UserLogin = Auth.UserLogin;
			}
		}

  }
}
