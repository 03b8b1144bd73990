/*
 * Builds the database calls behind page records, in the same shape as the config data class. Reads
 * send inline SQL against cd_vPage and cd_vPagePipe through CoondaApplication.ExecuteSelect.
 * Writes call stored procedures through CoondaApplication.ExecuteProcedure, requesting
 * @oReturnValue and @oReturnMessage as outputs. Each page carries a LayoutID, which both selects
 * read and both insert and update send. The methods are static and keep no state.
 */
using System.Collections;
using System.Data;

namespace sk.dordelix.coonda.Data.Coonda {
	public class PageData {
		/// <summary>
		/// Returns the cd_vPage row for PageID, or an empty table when none matches. PageID 12 goes
		/// into the query as the quoted literal '12'.
		/// </summary>
		public static DataTable GetEntityFromDB( int PageID ) {
			string mySQL = "SELECT ";
			mySQL += "	a.PageID, ";
			mySQL += "	a.LayoutID, ";
			mySQL += "	a.PageSystemName, ";
			mySQL += "	a.PageDescription, ";
			mySQL += "	a.Status, ";
			mySQL += "	a.LastUpdated, ";
			mySQL += "	a.Created, ";
			mySQL += "	a.CreatorID, ";
			mySQL += "	a.OperatorID ";
			mySQL += "	FROM cd_vPage a ";
			mySQL += "	WHERE a.PageID = '"+PageID+"' ";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		/// <summary>
		/// Uses the same columns as GetEntityFromDB with no filter, so it returns every page row.
		/// </summary>
		public static DataTable GetEntityList() {
			string mySQL = "SELECT ";
			mySQL += "	a.PageID, ";
			mySQL += "	a.LayoutID, ";
			mySQL += "	a.PageSystemName, ";
			mySQL += "	a.PageDescription, ";
			mySQL += "	a.Status, ";
			mySQL += "	a.LastUpdated, ";
			mySQL += "	a.Created, ";
			mySQL += "	a.CreatorID, ";
			mySQL += "	a.OperatorID ";
			mySQL += "	FROM cd_vPage a ";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		/// <summary>
		/// Selects every column of cd_vPagePipe for one page, so the result's columns follow the
		/// view rather than a fixed list. A page with no pipe rows gives an empty table.
		/// </summary>
		public static DataTable GetPagePipePositionList( int PageID ) {
            string mySQL = "SELECT * ";
			mySQL += "	FROM cd_vPagePipe a ";
			mySQL += "	WHERE a.PageID = '"+PageID+"' ";
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteSelect(sk.dordelix.coonda.Application.CoondaApplication.DB, mySQL);
		}

		public static SPReturn Insert(sk.dordelix.coonda.Objects.Coonda.Page obj) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iLayoutID", obj.LayoutID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPageSystemName", obj.PageSystemName));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPageDescription", obj.PageDescription));
			param.Add(new System.Data.SqlClient.SqlParameter("@iStatus", obj.Status));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", obj.OperatorID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			// The identity output is requested only on insert, which lets the caller learn the new
			// page's ID from the result.
			output.Add(new System.Data.SqlClient.SqlParameter("@oIdentity", SqlDbType.Int, 255));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spPageInsert", param, output);
		}

		/// <summary>
		/// PageID is the key; LayoutID and the other fields are sent with it as the new values.
		/// </summary>
		public static SPReturn Update(sk.dordelix.coonda.Objects.Coonda.Page obj) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iPageID", obj.PageID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iLayoutID", obj.LayoutID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPageSystemName", obj.PageSystemName));
			param.Add(new System.Data.SqlClient.SqlParameter("@iPageDescription", obj.PageDescription));
			param.Add(new System.Data.SqlClient.SqlParameter("@iStatus", obj.Status));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", obj.OperatorID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spPageUpdate", param, output);
		}

		/// <summary>
		/// Sends only PageID and OperatorID to cd_spPageDelete.
		/// </summary>
		public static SPReturn Delete(sk.dordelix.coonda.Objects.Coonda.Page obj) {
			ArrayList param = new ArrayList();
			param.Add(new System.Data.SqlClient.SqlParameter("@iPageID", obj.PageID));
			param.Add(new System.Data.SqlClient.SqlParameter("@iOperatorID", obj.OperatorID));
			ArrayList output = new ArrayList();
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			output.Add(new System.Data.SqlClient.SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			return sk.dordelix.coonda.Application.CoondaApplication.ExecuteProcedure("cd_spPageDelete", param, output);
		}
	}
}
