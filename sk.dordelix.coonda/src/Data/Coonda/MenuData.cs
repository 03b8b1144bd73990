/*
 * Reads and changes menu records and their links to user groups. The read methods build SELECT
 * text over the cd_vMenu or cd_vGroupMenu views and pass it, with CoondaApplication.DB, to
 * CoondaApplication.ExecuteSelect, returning the resulting DataTable. The write methods put input
 * SqlParameters in one ArrayList and output SqlParameters in another. They hand both lists and a
 * stored procedure name to CoondaApplication.ExecuteProcedure and return its SPReturn.
 */
using System.Data; 
using System.Data.SqlClient;
using System.Collections;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
	/// <summary>
	/// Data over table cd_Menu
	/// </summary>
	public class MenuData
	{
		/// <summary>
		/// Vrati jeden zaznam
		/// </summary>
		public static DataTable GetEntityFromDB( int MenuID )
		{
			// The query is built by appending fragments, and each fragment ends in a space or
			// starts with a tab so the words stay apart. The id goes in as a quoted literal:
			// MenuID 7 gives WHERE m.MenuID = '7', and an id with no record matches no rows.
			string SQL = "SELECT ";
			SQL += "\tm.MenuID, ";
			SQL += "\tm.MenuTitle, ";
			SQL += "\tm.MenuLink, ";
			SQL += "\tm.MenuDescription, ";
			SQL += "\tm.LastUpdated, ";
			SQL += "\tm.Created, ";
			SQL += "\tm.CreatorID, ";
			SQL += "\tm.OperatorID ";
			SQL += "\tFROM cd_vMenu m ";
			SQL += "\tWHERE m.MenuID = '" + MenuID.ToString() + "' ";

			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Vrati zoznam zaznamov
		/// </summary>
		public static DataTable GetEntityList()
		{
			// Uses the same columns as GetEntityFromDB but has no WHERE or ORDER BY, so every row
			// of cd_vMenu comes back in server order.
			string SQL = "SELECT ";
			SQL += "\tMenuID, ";
			SQL += "\tMenuTitle, ";
			SQL += "\tMenuLink, ";
			SQL += "\tMenuDescription, ";
			SQL += "\tLastUpdated, ";
			SQL += "\tCreated, ";
			SQL += "\tCreatorID, ";
			SQL += "\tOperatorID ";
			SQL += "\tFROM cd_vMenu ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Returns list of menu items for specified user group
		/// </summary>
		/// <param name="GroupID"></param>
		/// <returns></returns>
		public static DataTable GetEntityForGroup(int GroupID)
		{
			// Returns only the four display columns for the menus linked to one group; GroupID 3
			// ends the text with WHERE GroupID = '3'. The tab before WHERE is what separates it
			// from the view name, which has no trailing space.
			string SQL = "SELECT ";
			SQL += "\tMenuID, ";
			SQL += "\tMenuTitle, ";
			SQL += "\tMenuLink, ";
			SQL += "\tMenuDescription ";
			SQL += "\tFROM cd_vGroupMenu";
			SQL += "\tWHERE GroupID = '" + GroupID.ToString() + "' ";
			
			return CoondaApplication.ExecuteSelect(CoondaApplication.DB, SQL);
		}

		/// <summary>
		/// Insert
		/// </summary>
		public static SPReturn Insert(Objects.Coonda.Menu obj)
		{
			// No MenuID is sent. The output list adds an @oIdentity slot next to the return value
			// and message.
			ArrayList Par = new ArrayList() ;
			Par.Add(new SqlParameter("@iTitle",obj.MenuTitle));
			Par.Add(new SqlParameter("@iLink",obj.MenuLink));
			Par.Add(new SqlParameter("@iDescription",obj.MenuDescription));
			Par.Add(new SqlParameter("@iOperatorID",obj.OperatorID));
			ArrayList Out = new ArrayList() ;
			Out.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			Out.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
			Out.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));
			return CoondaApplication.ExecuteProcedure( "cd_spMenuInsert", Par, Out);
		}


		/// <summary>
		/// Pripoji k menu opravnenie zobrazit menu pre celu skupinu
		/// </summary>
		public static SPReturn InsertMenuGroup(int MenuID , int GroupID)
		{
			// Links one menu to one group, and, unlike Insert, Update and Delete, sends no
			// operator id.
			ArrayList Par = new ArrayList() ;
			Par.Add(new SqlParameter("@iMenuID",MenuID));
			Par.Add(new SqlParameter("@iGroupID",GroupID));

			ArrayList Out = new ArrayList() ;
			Out.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			Out.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spMenuGroupInsert", Par, Out);
		}

		/// <summary>
		/// Odpoji k menu opravnenie zobrazit menu pre celu skupinu
		/// </summary>
		public static SPReturn DeleteMenuGroup(int GroupID)
		{
			// Only a GroupID is sent, so the procedure receives no menu id.
			ArrayList Par = new ArrayList() ;
			Par.Add(new SqlParameter("@iGroupID",GroupID));

			ArrayList Out = new ArrayList() ;
			Out.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			Out.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spMenuGroupDelete", Par, Out);
		}

		/// <summary>
		/// Update
		/// </summary>
		public static SPReturn Update(Objects.Coonda.Menu obj)
		{
			// Sends the same fields as Insert, preceded by @iMenuID, which picks the record. No
			// identity output is declared.
			ArrayList Par = new ArrayList() ;
			Par.Add(new SqlParameter("@iMenuID",obj.MenuID));
			Par.Add(new SqlParameter("@iTitle",obj.MenuTitle));
			Par.Add(new SqlParameter("@iLink",obj.MenuLink));
			Par.Add(new SqlParameter("@iDescription",obj.MenuDescription));
			Par.Add(new SqlParameter("@iOperatorID",obj.OperatorID));

			ArrayList Out = new ArrayList() ;
			Out.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			Out.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spMenuUpdate", Par, Out);
		}

		/// <summary>
		/// Delete
		/// </summary>
		public static SPReturn Delete(Objects.Coonda.Menu obj)
		{
			// Only MenuID and OperatorID are read from obj.
			ArrayList Par = new ArrayList() ;
			Par.Add(new SqlParameter("@iMenuID",obj.MenuID));
			Par.Add(new SqlParameter("@iOperatorID",obj.OperatorID));

			ArrayList Out = new ArrayList() ;
			Out.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
			Out.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

			return CoondaApplication.ExecuteProcedure( "cd_spMenuDelete", Par, Out);
		}
	}
}
