/*
 * Reads and changes pipe records and the couplings between pipes and modules. Reads build SELECT
 * text over cd_vPipe, cd_vPipeModule or cd_vPipeModuleConfig and run it through
 * CoondaApplication.ExecuteSelect. In the coupling and configuration queries, an id of 0 means no
 * filter on that column. Writes pass input and output SqlParameter lists, with a procedure name,
 * to CoondaApplication.ExecuteProcedure. The coupling methods take the operator id from the shared
 * CustomApplication singleton, so it must be set before they are called.
 */
using System.Data; 
using System.Data.SqlClient;
using System.Collections;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
	/// <summary>
	/// Data over table cd_Pipe
	/// </summary>
	public class PipeData
	{
		/// <summary>
		/// Vrati jeden zaznam
		/// </summary>
		public static DataTable GetEntityFromDB( int PipeID )
		{
			// Looks up one record by id: PipeID 4 gives WHERE a.PipeID = '4', and an unknown id
			// matches no rows.
			string SQL = "SELECT ";
			SQL += "\ta.PipeID, ";
			SQL += "\ta.PipeSystemName, ";
			SQL += "\ta.PipeDescription, ";
			SQL += "\ta.Status, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vPipe a ";
			SQL += "\tWHERE a.PipeID = '" + PipeID.ToString() + "' ";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam zaznamov
		/// </summary>
		public static DataTable GetEntityList()
		{
			string SQL = "SELECT ";
			SQL += "\ta.PipeID, ";
			SQL += "\ta.PipeSystemName, ";
			SQL += "\ta.PipeDescription, ";
			SQL += "\ta.Status, ";
			SQL += "\ta.LastUpdated, ";
			SQL += "\ta.Created, ";
			SQL += "\ta.CreatorID, ";
			SQL += "\ta.OperatorID ";
			SQL += "\tFROM cd_vPipe a ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam modulov na pipe
		/// </summary>
		public static DataTable GetPipeModule(int PipeID)
		{
			// Passing 0 as ModuleID removes the module filter, so this lists every module coupled
			// to the pipe.
			return GetPipeModule(0, PipeID);
		}

		/// <summary>
		/// Vrati zoznam modulov na pipe
		/// </summary>
		public static DataTable GetPipeModule(int ModuleID, int PipeID)
		{
			// WHERE 1 = 1 lets each optional condition start with AND, whichever others were
			// added. ModuleID 2 with PipeID 0 keeps only the module filter, and both 0 returns all
			// of cd_vPipeModule. SELECT * means the columns follow the view.
			string SQL = "SELECT * ";
			SQL += "\tFROM cd_vPipeModule a ";
			SQL += "\tWHERE 1 = 1";
			if (ModuleID != 0) SQL += "\tAND a.ModuleID = '" + ModuleID.ToString() + "' ";
			if (PipeID != 0) SQL += "\tAND a.PipeID = '" + PipeID.ToString() + "' ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam konfiguracii modulu na pipe
		/// </summary>
		public static DataTable GetEntityConfigList(int ConfigID, int PipeID, int ModuleID)
		{
			// Filters work as in GetPipeModule: any argument equal to 0 is left out of the WHERE
			// clause. The arguments are ordered ConfigID, PipeID, ModuleID, so (0, 5, 0) returns
			// every configuration on pipe 5.
			string SQL = "SELECT * ";
			SQL += "\tFROM cd_vPipeModuleConfig a ";
			SQL += "\tWHERE 1 = 1 ";			
			if (ModuleID != 0) {SQL += "AND     a.ModuleID = '" + ModuleID.ToString() + "'";}
			if (ConfigID != 0) {SQL += "AND     a.ConfigID = '" + ConfigID.ToString() + "'";}
			if (PipeID != 0) {SQL += "AND     a.PipeID = '" + PipeID.ToString() + "'";}
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Pripoji pype s modulom
		/// </summary>
		public static SPReturn CoupleWithModule(int ModuleID, int PipeID)
		{
			// The operator id comes from CustomApplication<IBaseCustomApplication>.Current, which
			// casts the static _Current. If nothing is stored there, the cast yields null and
			// reading User throws NullReferenceException. An object of another type throws
			// InvalidCastException.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID", ModuleID));
			PAR.Add(new SqlParameter("@iPipeID", PipeID));
			PAR.Add(new SqlParameter("@iOperatorID", CustomApplication<IBaseCustomApplication>.Current.User.UserID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spPipeModuleUpdate", PAR, OUT);
		}

		/// <summary>
		/// Odpoji pipe s modulom
		/// </summary>
		public static SPReturn UncoupleWithModule(int ModuleID, int PipeID)
		{
			// Sends the same inputs as CoupleWithModule, with the same singleton requirement, but
			// calls the delete procedure.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iModuleID", ModuleID));
			PAR.Add(new SqlParameter("@iPipeID", PipeID));
			PAR.Add(new SqlParameter("@iOperatorID", CustomApplication<IBaseCustomApplication>.Current.User.UserID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spPipeModuleDelete", PAR, OUT);
		}

		/// <summary>
		/// Insert
		/// </summary>
		public static SPReturn Insert(Objects.Coonda.Pipe obj)
		{
			// No PipeID is sent. The outputs include @oIdentity besides the return value and
			// message.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iPipeSystemName",obj.PipeSystemName));
			PAR.Add(new SqlParameter("@iPipeDescription",obj.PipeDescription));
			PAR.Add(new SqlParameter("@iStatus",obj.Status));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			OUT.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));
			
			return CoondaApplication.ExecuteProcedure( "cd_spPipeInsert", PAR, OUT);
		}

		/// <summary>
		/// Update
		/// </summary>
		public static SPReturn Update(Objects.Coonda.Pipe obj)
		{
			// Sends the inputs of Insert, preceded by @iPipeID, which picks the record.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iPipeID",obj.PipeID));
			PAR.Add(new SqlParameter("@iPipeSystemName",obj.PipeSystemName));
			PAR.Add(new SqlParameter("@iPipeDescription",obj.PipeDescription));
			PAR.Add(new SqlParameter("@iStatus",obj.Status));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			
			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			
			return CoondaApplication.ExecuteProcedure( "cd_spPipeUpdate", PAR, OUT);
		}

		/// <summary>
		/// Delete
		/// </summary>
		public static SPReturn Delete(Objects.Coonda.Pipe obj)
		{
			// Only PipeID and OperatorID are read from obj.
			ArrayList PAR = new ArrayList() ;
			PAR.Add(new SqlParameter("@iPipeID",obj.PipeID));
			PAR.Add(new SqlParameter("@iOperatorID",obj.OperatorID));

			ArrayList OUT = new ArrayList() ;
			OUT.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			OUT.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			
			return CoondaApplication.ExecuteProcedure( "cd_spPipeDelete", PAR, OUT);
		}
	}
}
