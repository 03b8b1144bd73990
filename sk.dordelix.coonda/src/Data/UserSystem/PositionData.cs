/*
 * Reads and changes the positions assigned to user groups on pipes. Reads join
 * us_vGroupPipePosition with cd_vPipe on PipeID, so only assignments whose pipe appears in
 * cd_vPipe are returned, and they run through CoondaApplication.ExecuteSelect. Writes call the
 * group-pipe-position procedures through CoondaApplication.ExecuteProcedure.
 */
using System;
using System.Data; 
using System.Data.SqlClient;
using System.Collections;
using sk.dordelix.coonda.Objects.UserSystem;
using sk.dordelix.coonda.Application;

namespace sk.dordelix.coonda.Data.UserSystem
{
	/// <summary>
	/// Data over table us_Position
	/// </summary>
	public class PositionData
	{

		/// <summary>
		/// Vrati jeden zaznam
		/// </summary>
		public static DataTable GetEntityFromDB(int GroupID, int PipeID, string Position)
		{
			// The group, pipe and position must all match. A null Position becomes an empty string
			// and single quotes are doubled, so it's is written as 'it''s'. The join with cd_vPipe
			// adds no columns here; it only drops rows whose pipe is not in cd_vPipe.
			string SQL = "SELECT ";
			SQL += "\ta.GroupID, ";
			SQL += "\ta.GroupTitle, ";
			SQL += "\ta.PipeID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM us_vGroupPipePosition a , cd_vPipe b";
			SQL += "\tWHERE a.GroupID = '" + GroupID.ToString() + "' AND a.PipeID = b.PipeID";
			SQL += " AND a.PipeID = '" + PipeID.ToString() + "'";
			SQL += " AND a.Position = '" + (Position ?? "").Replace("'", "''") + "'";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam zaznamov
		/// </summary>
		public static DataTable GetEntityList()
		{
			// Lists every assignment, with the pipe's system name taken from cd_vPipe.
			string SQL = "SELECT  ";
			SQL += "\ta.GroupID, ";
			SQL += "\ta.GroupTitle, ";
			SQL += "\ta.PipeID, b.PipeSystemName,";
			SQL += "\ta.Position ";
			SQL += "\tFROM us_vGroupPipePosition a, cd_vPipe b WHERE a.PipeID = b.PipeID";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// List all pipes for group
		/// </summary>
		public static DataTable GetEntityListForGroup(int GroupID)
		{
			// Same as GetEntityList restricted to one group; GroupID 6 appends AND a.GroupID =
			// '6'.
			string SQL = "SELECT  ";
			SQL += "\ta.GroupID, ";
			SQL += "\ta.GroupTitle, ";
			SQL += "\ta.PipeID, b.PipeSystemName,";
			SQL += "\ta.Position ";
			SQL += "\tFROM us_vGroupPipePosition a, cd_vPipe b WHERE a.PipeID = b.PipeID AND a.GroupID = '" + GroupID.ToString() + "'";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Insert
		/// </summary>
		public static SPReturn Insert(Position obj)
		{
			// The object's PositionID is sent as @iPosition. An @oIdentity output is declared next
			// to the return value and message.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iGroupID", obj.GroupID));
			PAR.Add(new SqlParameter("@iPipeID", obj.PipeID));
			PAR.Add(new SqlParameter("@iPosition", obj.PositionID));
			PAR.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			OUT.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));
			
			return CoondaApplication.ExecuteProcedure( "us_spGroupPipePositionInsert", PAR, OUT);
		}

		/// <summary>
		/// Delete
		/// </summary>
		public static SPReturn Delete(Position obj)
		{
			// Takes the same four inputs as Insert, so the assignment is identified by group, pipe
			// and position.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iGroupID", obj.GroupID));
			PAR.Add(new SqlParameter("@iPipeID", obj.PipeID));
			PAR.Add(new SqlParameter("@iPosition", obj.PositionID));
			PAR.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			
			return CoondaApplication.ExecuteProcedure( "us_spGroupPipePositionDelete", PAR, OUT);
		}
	}
}
