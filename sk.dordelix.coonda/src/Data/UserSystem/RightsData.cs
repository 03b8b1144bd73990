/*
 * Reads and writes the pairing of user groups with pipes. Selects run against the us_vGroupPipe
 * view, and one of them joins cd_vPipe to add the pipe name. Changes go through the
 * us_spGroupPipeInsert and us_spGroupPipeDelete procedures. Both write methods take bare IDs and
 * send a fixed operator value of 1 in place of the current user.
 */
using System.Collections;
using System.Data;

namespace sk.dordelix.coonda.Data.UserSystem {
	public class RightsData {
		/// <summary>
		/// Filters on both GroupID and PipeID, so the table is empty when that group is not paired
		/// with that pipe. It is the only query here that also returns OperatorID.
		/// </summary>
		public static DataTable GetEntityFromDB( int GroupID, int PipeID ) {
			string mySQL = "SELECT ";
			mySQL += "	a.GroupID, ";
			mySQL += "	a.GroupTitle, ";
			mySQL += "	a.PipeID, ";
			mySQL += "	a.OperatorID ";
			mySQL += "	FROM us_vGroupPipe a ";
			mySQL += "	WHERE a.GroupID = '"+GroupID+"' AND a.PipeID = '"+PipeID+"'";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		public static DataTable GetEntityList() {
			string mySQL = "SELECT  ";
			mySQL += "	a.GroupID, ";
			mySQL += "	a.GroupTitle, ";
			mySQL += "	a.PipeID ";
			mySQL += "	FROM us_vGroupPipe a";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		/// <summary>
		/// The comma join on a.PipeID = b.PipeID acts as an inner join. Group-pipe rows with no
		/// matching cd_vPipe row are dropped, and each row that remains gains that pipe's
		/// PipeSystemName.
		/// </summary>
		public static DataTable GetRightsForGroup( int GroupID ) {
			string mySQL = "SELECT  ";
			mySQL += "	a.GroupID, ";
			mySQL += "	a.GroupTitle, ";
			mySQL += "	b.PipeSystemName, ";
			mySQL += "	a.PipeID ";
			mySQL += "	FROM us_vGroupPipe a, cd_vPipe b WHERE a.PipeID = b.PipeID AND a.GroupID = '"+GroupID+"'";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		public static SPReturn Insert( int GroupID, int PipeID ) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iGroupID", GroupID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPipeID", PipeID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", 1));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			output.Add(new System.Data.SqlClient.SqlParameter("@oIdentity", SqlDbType.Int, 255));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("us_spGroupPipeInsert", param, output);
		}

		/// <summary>
		/// Takes only GroupID and no PipeID, so the procedure call is keyed by the group alone.
		/// </summary>
		public static SPReturn Delete( int GroupID ) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iGroupID", GroupID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", 1));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("us_spGroupPipeDelete", param, output);
		}
	}
}
