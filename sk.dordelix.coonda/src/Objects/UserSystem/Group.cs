/*
 * Holds one user group record and persists it through the static GroupData methods. Construction
 * either gives an empty group stamped with the current user as operator, or loads an existing
 * group by ID through Copy. Save chooses insert when GroupID is zero and update otherwise. Any
 * ReturnValue other than 1 from a save or delete becomes an exception carrying the returned
 * message.
 */
using System;
using System.Data;

namespace sk.dordelix.coonda.Objects.UserSystem {
	public class Group : IGroup {
		private int			m_GroupID;
		private string		m_GroupTitle;
		private string		m_GroupDescription;
		private string		m_GroupType;
		private string		m_Status;
		private int			m_OperatorID;

		public Group() {}

		public Group(int GroupID, bool LoadFromDB) {
			m_GroupID		= GroupID;
			// Only GroupID 0 with LoadFromDB false skips the database. Any other ID, or a true
			// flag, calls Load, and Load throws when the row is missing.
			if ((m_GroupID == 0) && (!LoadFromDB)) {
				m_GroupTitle		= "";
				m_GroupDescription	= "";
				m_GroupType			= "";
				m_Status			= "";
				m_OperatorID		= sk.dordelix.coonda.Application.CustomApplication<sk.dordelix.coonda.Application.IBaseCustomApplication>.Current.User.UserID;
			} else {
				Load();
			}
		}

		public int GroupID {
			get { return m_GroupID; }
			set { m_GroupID = value; }
		}

		public string Status {
			get { return m_Status; }
			set { m_Status = value; }
		}

		public string GroupTitle {
			get { return m_GroupTitle; }
			set { m_GroupTitle = value; }
		}

		public string GroupDescription {
			get { return m_GroupDescription; }
			set { m_GroupDescription = value; }
		}

		public string GroupType {
			get { return m_GroupType; }
			set { m_GroupType = value; }
		}

		public int OperatorID {
			get { return m_OperatorID; }
			set { m_OperatorID = value; }
		}

		/// <summary>
		/// Uses the first row only and never writes GroupID. An empty table throws "Copy Error",
		/// and a NULL column value fails the cast.
		/// </summary>
		public void Copy( DataTable dt, IGroup obj ) {
			if (dt.Rows.Count < 1) throw new Exception("Copy Error");
			obj.GroupTitle			= (string) dt.Rows[0]["GroupTitle"];
			obj.GroupDescription	= (string) dt.Rows[0]["GroupDescription"];
			obj.GroupType			= (string) dt.Rows[0]["GroupType"];
			obj.OperatorID			= (int)    dt.Rows[0]["OperatorID"];
			obj.Status				= (string) dt.Rows[0]["Status"];
		}

		private void Load() {
			DataTable dt = sk.dordelix.coonda.Data.UserSystem.GroupData.GetEntityFromDB(GroupID);
			Copy(dt, this);
		}

		public void Save() {
			SPReturn ret = null;
			// Once the insert succeeds, the assigned GroupID makes the next Save call take the
			// update branch. The ID is stored before the ReturnValue check.
			if (GroupID == 0) {
				ret = sk.dordelix.coonda.Data.UserSystem.GroupData.Insert(this);
				GroupID = ret.ReturnIdentity;
			} else {
				ret = sk.dordelix.coonda.Data.UserSystem.GroupData.Update(this);
			}
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}

		public void Delete() {
			SPReturn ret = null;
			ret = sk.dordelix.coonda.Data.UserSystem.GroupData.Delete(this);
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}
	}
}
