/*
 * Holds one user record and persists it through the static UserData methods. It also covers
 * authentication and group membership. Save, Delete, SetUserGroup and DeleteUserGroup each throw
 * with ReturnMessage when ReturnValue is not 1, while Authenticate returns its SPReturn unchecked
 * for the caller to inspect. The constructor either creates an empty user stamped with the current
 * application user's ID as operator, or loads the stored row by UserID.
 */
using System;
using System.Data;

namespace sk.dordelix.coonda.Objects.UserSystem {
	public class User : IUser {
		private int			m_UserID;
		private string		m_FirstName;
		private string		m_LastName;
		private string		m_Email;
		private string		m_Username;
		private string		m_Password;
		private string		m_Status;
		private string		m_Login;
		private int			m_OperatorID;

		public User() {}

		public User(int UserID, bool LoadFromDB) {
			m_UserID		= UserID;
			// Only UserID 0 with LoadFromDB false builds an empty user. Every other combination
			// loads from the database, and that load throws if no row matches.
			if ((m_UserID == 0) && (!LoadFromDB)) {
				m_FirstName		= "";
				m_LastName		= "";
				m_Email			= "";
				m_Login			= "";
				m_Username		= "";
				m_Password		= "";
				m_Status		= "";
				m_OperatorID	= sk.dordelix.coonda.Application.CustomApplication<sk.dordelix.coonda.Application.IBaseCustomApplication>.Current.User.UserID;
			} else {
				Load();
			}
		}

		public int UserID {
			get { return m_UserID; }
			set { m_UserID = value; }
		}

		public string Status {
			get { return m_Status; }
			set { m_Status = value; }
		}

		public string FirstName {
			get { return m_FirstName; }
			set { m_FirstName = value; }
		}

		public string LastName {
			get { return m_LastName; }
			set { m_LastName = value; }
		}

		public string Email {
			get { return m_Email; }
			set { m_Email = value; }
		}

		public string Username {
			get { return m_Username; }
			set { m_Username = value; }
		}

		public int OperatorID {
			get { return m_OperatorID; }
			set { m_OperatorID = value; }
		}

		public string Login {
			get { return m_Login; }
			set { m_Login = value; }
		}

		public string Password {
			get { return m_Password; }
			set { m_Password = value; }
		}

		/// <summary>
		/// Reads six columns from the first row into obj and does not set UserID. An empty table
		/// throws "Copy Error", and a DBNull value fails the cast.
		/// </summary>
		public void Copy( DataTable dt, IUser obj ) {
			if (dt.Rows.Count < 1) throw new Exception("Copy Error");
			obj.Email			= (string) dt.Rows[0]["Email"];
			obj.FirstName		= (string) dt.Rows[0]["FirstName"];
			obj.LastName		= (string) dt.Rows[0]["LastName"];
			obj.Login			= (string) dt.Rows[0]["Login"];
			obj.Status			= (string) dt.Rows[0]["Status"];
			obj.OperatorID		= (int)    dt.Rows[0]["OperatorID"];
		}

		private void Load() {
			DataTable dt = sk.dordelix.coonda.Data.UserSystem.UserData.GetEntityFromDB(UserID);
			Copy(dt, this);
		}

		/// <summary>
		/// Sends the current Login and Password values and hands back the procedure result as is,
		/// so the caller must check ReturnValue itself.
		/// </summary>
		public SPReturn Authenticate() {
			return sk.dordelix.coonda.Data.UserSystem.UserData.us_spAuthenticate(Login, Password);
		}

		public void Save() {
			SPReturn ret = null;
			// Zero means the user has not been stored. The new ID is assigned from ReturnIdentity
			// before the success check.
			if (UserID == 0) {
				ret = sk.dordelix.coonda.Data.UserSystem.UserData.Insert(this);
				UserID = ret.ReturnIdentity;
			} else {
				ret = sk.dordelix.coonda.Data.UserSystem.UserData.Update(this);
			}
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}

		public void Delete() {
			SPReturn ret = null;
			ret = sk.dordelix.coonda.Data.UserSystem.UserData.Delete(this);
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}

		/// <summary>
		/// Passes this user and the GroupID to UserGroupInsert, so UserID should already be set by
		/// a load or a save.
		/// </summary>
		public void SetUserGroup( int GroupID ) {
			SPReturn ret = null;
			ret = sk.dordelix.coonda.Data.UserSystem.UserData.UserGroupInsert(this, GroupID);
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}

		/// <summary>
		/// The counterpart of SetUserGroup; it calls UserGroupDelete with the same arguments and
		/// applies the same ReturnValue check.
		/// </summary>
		public void DeleteUserGroup( int GroupID ) {
			SPReturn ret = null;
			ret = sk.dordelix.coonda.Data.UserSystem.UserData.UserGroupDelete(this, GroupID);
			if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
		}
	}
}
