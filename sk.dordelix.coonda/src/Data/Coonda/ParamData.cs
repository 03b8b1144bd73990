/*
 * Reads and writes parameters attached to modules, each one identified by a module id together
 * with a system name. Reads build SELECT text over cd_vModuleParam and run it through
 * CoondaApplication.ExecuteSelect. Writes pass input and output SqlParameter lists to
 * CoondaApplication.ExecuteProcedure and return its SPReturn.
 */
using System;
using System.Data; 
using System.Data.SqlClient;
using System.Collections;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
	/// <summary>
	/// Data over table cd_Param
	/// </summary>
	public class ParamData
	{
		/// <summary>
		/// Vrati jeden zaznam
		/// </summary>
		public static DataTable GetEntityFromDB( int ModuleID, string ParamSystemName )
		{
			// The pair of ModuleID and ParamSystemName picks one parameter. Single quotes in the
			// name are doubled so the value stays inside the literal: it's is written as 'it''s'.
			// A null name throws NullReferenceException from ToString before any query runs.
			string SQL = "SELECT ";
			SQL += "\ta.ParamSystemName, ";
			SQL += "\ta.ModuleID, ";
			SQL += "\ta.ParamValue, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vModuleParam a ";
			SQL += "\tWHERE a.ModuleID = '" + ModuleID.ToString() + "' ";
			SQL += "\tAND a.ParamSystemName = '" + ParamSystemName.ToString().Replace("'", "''") + "' ";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam zaznamov pre modul
		/// </summary>
		public static DataTable GetEntityList( int ModuleID )
		{
			// This overload lists the parameters of one module. The parameterless overload below
			// drops the WHERE clause and lists them for all modules.
			string SQL = "SELECT ";
			SQL += "\ta.ParamSystemName, ";
			SQL += "\ta.ModuleID, ";
			SQL += "\ta.ParamValue, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vModuleParam a ";
			SQL += "\tWHERE a.ModuleID = '" + ModuleID.ToString() + "' ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam vsetkych zaznamov
		/// </summary>
		public static DataTable GetEntityList()
		{
			string SQL = "SELECT ";
			SQL += "\ta.ParamSystemName, ";
			SQL += "\ta.ModuleID, ";
			SQL += "\ta.ParamValue, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vModuleParam a ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Insert
		/// </summary>
		public static SPReturn Insert(Param obj)
		{
			// Calls cd_spModuleParamUpdate with the same four inputs as Update, so Insert and
			// Update send identical requests. No identity output is declared, because the key is
			// the module id plus the name.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID",obj.ModuleID));
			PAR.Add(new SqlParameter("@iParamSystemName",obj.ParamSystemName));
			PAR.Add(new SqlParameter("@iParamValue",obj.ParamValue));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spModuleParamUpdate", PAR, OUT);
		}

		/// <summary>
		/// Update
		/// </summary>
		public static SPReturn Update(Param obj)
		{
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID",obj.ModuleID));
			PAR.Add(new SqlParameter("@iParamSystemName",obj.ParamSystemName));
			PAR.Add(new SqlParameter("@iParamValue",obj.ParamValue));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spModuleParamUpdate", PAR, OUT);
		}

		/// <summary>
		/// Delete
		/// </summary>
		public static SPReturn Delete(Param obj)
		{
			// The row is picked by module id and name, and ParamValue is not sent.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID",obj.ModuleID));
			PAR.Add(new SqlParameter("@iParamSystemName",obj.ParamSystemName));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));

			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spModuleParamDelete", PAR, OUT);
		}
	}
}
