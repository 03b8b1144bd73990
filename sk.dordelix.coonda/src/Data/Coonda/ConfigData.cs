/*
 * Builds the database calls behind config records. Reads send inline SQL text against the
 * cd_vConfig and cd_vPipeModuleConfig views through CoondaApplication.ExecuteSelect. Writes call
 * named stored procedures through CoondaApplication.ExecuteProcedure, with one list of input
 * SqlParameter objects and one list of outputs. Every procedure call requests @oReturnValue and
 * @oReturnMessage, so callers can read the outcome from the returned SPReturn. Config objects pass
 * themselves to Insert, Update, Delete and GetEntityFromDB, while the pipe coupling methods take
 * bare IDs; no state is kept between calls.
 */
using System.Collections;
using System.Data;

namespace sk.dordelix.coonda.Data.Coonda {
	public class ConfigData {
		/// <summary>
		/// Returns the single cd_vConfig row for ConfigID, or an empty table when none matches, and
		/// Config.Copy throws on that empty case. The integer is written into the SQL as a quoted
		/// literal, so ConfigID 5 gives WHERE a.ConfigID = '5'.
		/// </summary>
		public static DataTable GetEntityFromDB( int ConfigID ) {
			string mySQL = "SELECT ";
			mySQL += "	a.ConfigID, ";
			mySQL += "	a.ConfigSystemName, ";
			mySQL += "	a.ConfigDescription, ";
			mySQL += "	a.Status, ";
			mySQL += "	a.LastUpdated, ";
			mySQL += "	a.Created, ";
			mySQL += "	a.CreatorID, ";
			mySQL += "	a.OperatorID ";
			mySQL += "	FROM cd_vConfig a ";
			mySQL += "	WHERE a.ConfigID = '"+ConfigID+"' ";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		/// <summary>
		/// Uses the same column list as GetEntityFromDB but has no WHERE clause, so every row of
		/// cd_vConfig comes back.
		/// </summary>
		public static DataTable GetEntityList() {
			string mySQL = "SELECT ";
			mySQL += "	a.ConfigID, ";
			mySQL += "	a.ConfigSystemName, ";
			mySQL += "	a.ConfigDescription, ";
			mySQL += "	a.Status, ";
			mySQL += "	a.LastUpdated, ";
			mySQL += "	a.Created, ";
			mySQL += "	a.CreatorID, ";
			mySQL += "	a.OperatorID ";
			mySQL += "	FROM cd_vConfig a ";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		public static DataTable GetEntityConfigList( int ModuleID, int ConfigID, int PipeID ) {
			string mySQL = "SELECT * ";
			mySQL += "	FROM cd_vPipeModuleConfig a  ";
			// The always-true WHERE 1 = 1 lets each optional filter below be appended with a
			// leading AND, with no check for whether it is the first condition.
			mySQL += "	WHERE 1 = 1 ";
			// A zero argument means no filter on that column. With all three at zero the whole
			// view is returned; with ModuleID 3 and the other two at 0, only rows whose ModuleID
			// is 3 are returned.
			if (ModuleID != 0) 
                mySQL += "AND	a.ModuleID = '"+ModuleID+"'";
			if (ConfigID != 0) 
                mySQL += "AND	a.ConfigID = '"+ConfigID+"'";
			if (PipeID != 0)
				mySQL += "AND	a.PipeID = '"+PipeID+"'";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		/// <summary>
		/// Links the config to a module on a pipe through cd_spPipeModuleConfigUpdate. Unlike
		/// Insert, Update and Delete, the operator ID comes from the current application user
		/// rather than from an object, so a current user must exist when this runs.
		/// </summary>
		public static SPReturn CoupleWithPipe( int ConfigID, int ModuleID, int PipeID ) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iModuleID", ModuleID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigID", ConfigID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPipeID", PipeID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", sk.dordelix.coonda.Application.CustomApplication<sk.dordelix.coonda.Application.IBaseCustomApplication>.Current.User.UserID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spPipeModuleConfigUpdate", param, output);
		}

		/// <summary>
		/// Mirrors CoupleWithPipe with the same four inputs; only the procedure name changes, to
		/// cd_spPipeModuleConfigDelete.
		/// </summary>
		public static SPReturn UncoupleWithPipe( int ConfigID, int ModuleID, int PipeID ) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iModuleID", ModuleID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigID", ConfigID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPipeID", PipeID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", sk.dordelix.coonda.Application.CustomApplication<sk.dordelix.coonda.Application.IBaseCustomApplication>.Current.User.UserID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spPipeModuleConfigDelete", param, output);
		}

		public static SPReturn Insert(sk.dordelix.coonda.Objects.Coonda.Config obj) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigSystemName", obj.ConfigSystemName));
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigDescription", obj.ConfigDescription));
			param.Add(new System.Data.SqlClient.SqlParameter("@iStatus", obj.Status));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", obj.OperatorID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			// Only the insert requests @oIdentity. Config.Save reads ReturnIdentity from this
			// result to give a new config its ID.
			output.Add(new System.Data.SqlClient.SqlParameter("@oIdentity", SqlDbType.Int, 255));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spConfigInsert", param, output);
		}

		public static SPReturn Update(sk.dordelix.coonda.Objects.Coonda.Config obj) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigID", obj.ConfigID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigSystemName", obj.ConfigSystemName));
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigDescription", obj.ConfigDescription));
			param.Add(new System.Data.SqlClient.SqlParameter("@iStatus", obj.Status));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", obj.OperatorID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spConfigUpdate", param, output);
		}

		/// <summary>
		/// Sends only the ID and the operator; all other fields of obj are ignored.
		/// </summary>
		public static SPReturn Delete(sk.dordelix.coonda.Objects.Coonda.Config obj) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iConfigID", obj.ConfigID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", obj.OperatorID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spConfigDelete", param, output);
		}
	}
}
