/*
 * Holds one config record in memory and moves it to and from the database through the static
 * ConfigData methods. Save chooses insert or update by whether ConfigID is still zero. Both Save
 * and Delete turn any ReturnValue other than 1 into an exception carrying ReturnMessage.
 */
using System;
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda {
	public class Config : IConfig {
		private int			m_ConfigID;
		private string		m_ConfigSystemName;
		private string		m_ConfigDescription;
		private string		m_Status;
		private int			m_OperatorID;

		public Config() {}

		public Config(int ConfigID, bool LoadFromDB) {
			m_ConfigID		= ConfigID;
			// Only ID 0 with LoadFromDB false builds a blank record owned by the current user.
			// Every other pair loads, so ID 0 with LoadFromDB true queries for ConfigID 0, and
			// Copy throws if no row is found.
			if ((m_ConfigID == 0) && (!LoadFromDB)) {
				m_ConfigSystemName	= "";
				m_ConfigDescription	= "";
				m_Status			= "";
				m_OperatorID		= sk.dordelix.coonda.Application.CustomApplication<sk.dordelix.coonda.Application.IBaseCustomApplication>.Current.User.UserID;
			} else {
				Load();
			}
		}

		public int ConfigID {
			get { return m_ConfigID; }
			set { m_ConfigID = value; }
		}

		public string Status {
			get { return m_Status; }
			set { m_Status = value; }
		}

		public string ConfigSystemName {
			get { return m_ConfigSystemName; }
			set { m_ConfigSystemName = value; }
		}

		public string ConfigDescription {
			get { return m_ConfigDescription; }
			set { m_ConfigDescription = value; }
		}

		public int OperatorID {
			get { return m_OperatorID; }
			set { m_OperatorID = value; }
		}

		/// <summary>
		/// Reads only the first row and never sets ConfigID, so Load depends on the ID already
		/// being assigned. A DBNull column makes its cast throw.
		/// </summary>
		public void Copy( DataTable dt, IConfig obj ) {
			if (dt.Rows.Count < 1) throw new Exception("Copy Error");
			obj.ConfigDescription	= (string) dt.Rows[0]["ConfigDescription"];
			obj.ConfigSystemName	= (string) dt.Rows[0]["ConfigSystemName"];
			obj.Status				= (string) dt.Rows[0]["Status"];
			obj.OperatorID			= (int)    dt.Rows[0]["OperatorID"];
		}

		private void Load() {
			DataTable dt = sk.dordelix.coonda.Data.Coonda.ConfigData.GetEntityFromDB(ConfigID);
			Copy(dt, this);
		}

		public void Save() {
			SPReturn ret = null;
			if (ConfigID == 0) {
				ret = sk.dordelix.coonda.Data.Coonda.ConfigData.Insert(this);
				// The new ID is taken from ReturnIdentity before ReturnValue is checked below.
				ConfigID = ret.ReturnIdentity;
			} else {
				ret = sk.dordelix.coonda.Data.Coonda.ConfigData.Update(this);
			}
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}

		public void Delete() {
			SPReturn ret = null;
			ret = sk.dordelix.coonda.Data.Coonda.ConfigData.Delete(this);
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}
	}
}
