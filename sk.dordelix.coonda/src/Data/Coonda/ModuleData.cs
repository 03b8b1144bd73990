/*
 * Reads and changes module records and reads a module's coupling to a pipe, using the same two
 * paths as MenuData. Reads run SELECT text over cd_vModule or cd_vPipeModule through
 * CoondaApplication.ExecuteSelect against CoondaApplication.DB. Writes pass one ArrayList of input
 * parameters and one of output parameters, with a procedure name, to
 * CoondaApplication.ExecuteProcedure, and return its SPReturn.
 */
using System.Data; 
using System.Data.SqlClient;
using System.Collections;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
	/// <summary>
	/// Data over table cd_Module
	/// </summary>
	public class ModuleData
	{
		/// <summary>
		/// Vrati jeden zaznam
		/// </summary>
		public static DataTable GetEntityFromDB( int ModuleID )
		{
			// Looks up one record by id: ModuleID 12 produces WHERE a.ModuleID = '12', and an
			// unknown id matches no rows.
			string SQL = "SELECT ";
			SQL += "\ta.ModuleID, ";
			SQL += "\ta.ModuleSystemName, ";
			SQL += "\ta.ModuleDescription, ";
			SQL += "\ta.ModuleType, ";
			SQL += "\ta.LibraryName, ";
			SQL += "\ta.Status, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vModule a ";
			SQL += "\tWHERE a.ModuleID = '" + ModuleID.ToString() + "' ";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam zaznamov
		/// </summary>
		public static DataTable GetEntityList()
		{
			// Uses the same column list as GetEntityFromDB without a WHERE clause, so all modules
			// are returned, unordered.
			string SQL = "SELECT ";
			SQL += "\ta.ModuleID, ";
			SQL += "\ta.ModuleSystemName, ";
			SQL += "\ta.ModuleDescription, ";
			SQL += "\ta.ModuleType, ";
			SQL += "\ta.LibraryName, ";
			SQL += "\ta.Status, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vModule a ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam zaznamov pre module na pipe
		/// </summary>
		public static DataTable GetModulePipe(int ModuleID, int PipeID)
		{
			// Both ids must match. The view's ModuleStatus is renamed to Status, so callers find
			// it under the same column name as in GetEntityFromDB. Unlike PipeData.GetPipeModule,
			// a zero id is not a wildcard here and is matched literally.
			string SQL = "SELECT ";
			SQL += "\ta.ModuleID, ";
			SQL += "\ta.PipeID, ";
			SQL += "\ta.ModuleSystemName, ";
			SQL += "\ta.ModuleDescription, ";
			SQL += "\ta.ModuleType, ";
			SQL += "\ta.LibraryName, ";
			SQL += "\ta.ModuleStatus as Status, ";
			SQL += "\ta.PipeSystemName, ";
			SQL += "\ta.PipeDescription, ";
			SQL += "\ta.PipeStatus, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vPipeModule a ";
			SQL += "\tWHERE a.ModuleID = '" + ModuleID.ToString() + "' ";			
			SQL += "\tAND a.PipeID = '" + PipeID.ToString() + "' ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Insert
		/// </summary>
		public static SPReturn Insert(Objects.Coonda.Module obj)
		{
			// Sends every editable field but no ModuleID. The output list adds @oIdentity to the
			// return value and message slots.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleSystemName",obj.ModuleSystemName));
			PAR.Add(new SqlParameter("@iModuleDescription",obj.ModuleDescription));
			PAR.Add(new SqlParameter("@iModuleType",obj.ModuleType));
			PAR.Add(new SqlParameter("@iLibraryName",obj.LibraryName));
			PAR.Add(new SqlParameter("@iStatus",obj.Status));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			OUT.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));
			
			return CoondaApplication.ExecuteProcedure( "cd_spModuleInsert", PAR, OUT);
		}

		/// <summary>
		/// Update
		/// </summary>
		public static SPReturn Update(Objects.Coonda.Module obj)
		{
			// Sends the same inputs as Insert, preceded by @iModuleID, which picks the record.
			// Only the return value and message come back.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID",obj.ModuleID));
			PAR.Add(new SqlParameter("@iModuleSystemName",obj.ModuleSystemName));
			PAR.Add(new SqlParameter("@iModuleDescription",obj.ModuleDescription));
			PAR.Add(new SqlParameter("@iModuleType",obj.ModuleType));
			PAR.Add(new SqlParameter("@iLibraryName",obj.LibraryName));
			PAR.Add(new SqlParameter("@iStatus",obj.Status));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			
			return CoondaApplication.ExecuteProcedure( "cd_spModuleUpdate", PAR, OUT);
		}

		/// <summary>
		/// Delete
		/// </summary>
		public static SPReturn Delete(Objects.Coonda.Module obj)
		{
			// Only ModuleID and OperatorID are read from obj, and its other fields are ignored.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID",obj.ModuleID));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));

			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			
			return CoondaApplication.ExecuteProcedure( "cd_spModuleDelete", PAR, OUT);
		}
	}
}
