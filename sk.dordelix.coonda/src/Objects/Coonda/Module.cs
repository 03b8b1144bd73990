/*
 * Holds one module record, including its ModuleType and LibraryName, and persists it through the
 * static ModuleData methods. The two-argument constructor either starts an empty module owned by
 * the current application user or loads the stored one by ID. Save inserts while ModuleID is zero
 * and updates otherwise. Save and Delete both raise an exception with the procedure's
 * ReturnMessage whenever ReturnValue is not 1.
 */
using System;
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda {
	public class Module : IModule {
		private int			m_ModuleID;
		private string		m_ModuleSystemName;
		private string		m_ModuleType;
		private string		m_ModuleDescription;
		private string		m_LibraryName;
		private string		m_Status;
		private int			m_OperatorID;

		public Module() {}

		public Module(int ModuleID, bool LoadFromDB) {
			m_ModuleID		= ModuleID;
			// A blank module is built only for ID 0 combined with LoadFromDB false. Any other pair
			// calls Load, which throws through Copy when the ID has no database row.
			if ((m_ModuleID == 0) && (!LoadFromDB)) {
				m_ModuleSystemName	= "";
				m_ModuleType		= "";
				m_ModuleDescription	= "";
				m_LibraryName		= "";
				m_Status			= "";
				m_OperatorID		= sk.dordelix.coonda.Application.CustomApplication<sk.dordelix.coonda.Application.IBaseCustomApplication>.Current.User.UserID;
			} else {
				Load();
			}
		}

		public int ModuleID {
			get { return m_ModuleID; }
			set { m_ModuleID = value; }
		}

		public string Status {
			get { return m_Status; }
			set { m_Status = value; }
		}

		public string ModuleSystemName {
			get { return m_ModuleSystemName; }
			set { m_ModuleSystemName = value; }
		}

		public string ModuleType {
			get { return m_ModuleType; }
			set { m_ModuleType = value; }
		}

		public string LibraryName {
			get { return m_LibraryName; }
			set { m_LibraryName = value; }
		}

		public string ModuleDescription {
			get { return m_ModuleDescription; }
			set { m_ModuleDescription = value; }
		}

		public int OperatorID {
			get { return m_OperatorID; }
			set { m_OperatorID = value; }
		}

		/// <summary>
		/// Copies the first row's columns into obj, which need not be this instance; ModuleID is
		/// left alone. An empty table throws "Copy Error", and a DBNull value fails its cast.
		/// </summary>
		public void Copy( DataTable dt, IModule obj ) {
			if (dt.Rows.Count < 1) throw new Exception("Copy Error");
			obj.ModuleType			= (string) dt.Rows[0]["ModuleType"];
			obj.ModuleSystemName	= (string) dt.Rows[0]["ModuleSystemName"];
			obj.ModuleDescription	= (string) dt.Rows[0]["ModuleDescription"];
			obj.LibraryName			= (string) dt.Rows[0]["LibraryName"];
			obj.Status				= (string) dt.Rows[0]["Status"];
			obj.OperatorID			= (int)    dt.Rows[0]["OperatorID"];
		}

		private void Load() {
			DataTable dt = sk.dordelix.coonda.Data.Coonda.ModuleData.GetEntityFromDB(ModuleID);
			Copy(dt, this);
		}

		public void Save() {
			SPReturn ret = null;
			// Zero marks a module that was never saved. After the insert, the ID returned by the
			// procedure is stored before the success check, so later calls to Save take the update
			// path.
			if (ModuleID == 0) {
				ret = sk.dordelix.coonda.Data.Coonda.ModuleData.Insert(this);
				ModuleID = ret.ReturnIdentity;
			} else {
				ret = sk.dordelix.coonda.Data.Coonda.ModuleData.Update(this);
			}
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}

		/// <summary>
		/// Delete sends the current ModuleID and OperatorID, so the ID must already be set.
		/// </summary>
		public void Delete() {
			SPReturn ret = null;
			ret = sk.dordelix.coonda.Data.Coonda.ModuleData.Delete(this);
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}
	}
}
