/*
 * Reads and writes user records and user-to-group links, and runs the login check. Reads build SQL
 * text over the us_vUser view and run it through CoondaApplication.ExecuteSelect on
 * CoondaApplication.DB, returning a DataTable. Writes and the login check pass lists of input and
 * output SqlParameter objects to a named stored procedure through
 * CoondaApplication.ExecuteProcedure and return its SPReturn. Calls share no state and need no set
 * order.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using sk.dordelix.coonda.Objects.UserSystem;
using sk.dordelix.coonda.Application;

namespace sk.dordelix.coonda.Data.UserSystem
{
	/// <summary>
	/// All members are static, so no instance is needed.
	/// </summary>
	public class UserData
	{
        /// <summary>
        /// Selects the ten user columns for one UserID; the int is quoted into the text, so 5 gives
        /// WHERE a.UserID = '5'.
        /// </summary>
        public static DataTable GetEntityFromDB(int UserID)
        {
            //vrati riadok podla ID
            string sqlR = "";
			sqlR += "SELECT ";
			sqlR += "	a.UserID, ";
			sqlR += "	a.FirstName, ";
			sqlR += "	a.LastName, ";
			sqlR += "	a.Login, ";
			sqlR += "	a.Status, ";
			sqlR += "	a.Email, ";
			sqlR += "	a.LastUpdated, ";
			sqlR += "	a.Created, ";
			sqlR += "	a.CreatorID, ";
			sqlR += "	a.OperatorID ";
			sqlR += "	FROM us_vUser a ";
			sqlR += "	WHERE a.UserID = '" + UserID.ToString() + "' ";
                    
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, sqlR);
        }
        
        /// <summary>
        /// Returns all rows of us_vUser, unfiltered and unordered.
        /// </summary>
        public static DataTable GetEntityList()
        {
            // vrati vsetky riadky
            string sqlR = "";
			sqlR += "SELECT ";
			sqlR += "	a.UserID, ";
			sqlR += "	a.FirstName, ";
			sqlR += "	a.LastName, ";
			sqlR += "	a.Login, ";
			sqlR += "	a.Status, ";
			sqlR += "	a.Email, ";
			sqlR += "	a.LastUpdated, ";
			sqlR += "	a.Created, ";
			sqlR += "	a.CreatorID, ";
			sqlR += "	a.OperatorID ";
			sqlR += "	FROM us_vUser a ";
                    
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, sqlR);
        }

        /// <summary>
        /// Returns the same columns as GetEntityFromDB, matched on Login instead of the key. A null
        /// Login throws NullReferenceException at the ToString call, before any query runs.
        /// </summary>
        public static DataTable GetEntityByLogin(string Login)
        {
            string sqlR = "";

			sqlR += "SELECT ";
			sqlR += "	a.UserID, ";
			sqlR += "	a.FirstName, ";
			sqlR += "	a.LastName, ";
			sqlR += "	a.Login, ";
			sqlR += "	a.Status, ";
			sqlR += "	a.Email, ";
			sqlR += "	a.LastUpdated, ";
			sqlR += "	a.Created, ";
			sqlR += "	a.CreatorID, ";
			sqlR += "	a.OperatorID ";
			sqlR += "	FROM us_vUser a ";
			// Each apostrophe is doubled so it stays inside the string literal: O'Neil is sent as
			// WHERE a.Login = 'O''Neil'.
			sqlR += "	WHERE a.Login = '" + Login.ToString().Replace("'", "''") + "' ";
                    
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, sqlR);
        }

        public static SPReturn us_spAuthenticate(string Login, string Password)
        {
            ArrayList inParams = new ArrayList();

            inParams.Add(new SqlParameter("@iLogin", Login));
            inParams.Add(new SqlParameter("@iPassword", Password));

            ArrayList outParams = new ArrayList();

            outParams.Add(new SqlParameter("@oGenericValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spAuthentificate", inParams, outParams);
        }
        
        public static SPReturn Insert(User obj)
        {
            ArrayList inParams = new ArrayList();
            
            inParams.Add(new SqlParameter("@iFirstName", obj.FirstName));
            inParams.Add(new SqlParameter("@iLastName", obj.LastName));
            inParams.Add(new SqlParameter("@iEmail", obj.Email));
            inParams.Add(new SqlParameter("@iLogin", obj.Login));
            inParams.Add(new SqlParameter("@iPassword", obj.Password));
            inParams.Add(new SqlParameter("@iStatus", obj.Status));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
            outParams.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));

            return CoondaApplication.ExecuteProcedure("us_spUserInsert", inParams, outParams  ); 
        }

        public static SPReturn Update(User obj)
        {
            ArrayList inParams = new ArrayList();
            
            inParams.Add(new SqlParameter("@iUserID", obj.UserID));
            inParams.Add(new SqlParameter("@iFirstName", obj.FirstName));
            inParams.Add(new SqlParameter("@iLastName", obj.LastName));
            inParams.Add(new SqlParameter("@iEmail", obj.Email));
            inParams.Add(new SqlParameter("@iLogin", obj.Login));
            inParams.Add(new SqlParameter("@iPassword", obj.Password));
            inParams.Add(new SqlParameter("@iStatus", obj.Status));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spUserUpdate", inParams, outParams);
                
        }

        /// <summary>
        /// Only UserID and OperatorID are read from obj.
        /// </summary>
        public static SPReturn Delete(User obj)
        {
            ArrayList inParams = new ArrayList();
            
            inParams.Add(new SqlParameter("@iUserID", obj.UserID));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spUserDelete", inParams, outParams);
        }

        /// <summary>
        /// Links obj's user to GroupID. Only UserID and OperatorID are taken from obj, so a User
        /// with just those two set is enough.
        /// </summary>
        public static SPReturn UserGroupInsert(User obj, int GroupID)
        {
            ArrayList inParams = new ArrayList();

            inParams.Add(new SqlParameter("@iGroupID", GroupID));
            inParams.Add(new SqlParameter("@iUserID", obj.UserID));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spUserGroupInsert", inParams, outParams);
        }

        /// <summary>
        /// Takes the same three inputs as UserGroupInsert but calls us_spUserGroupDelete.
        /// </summary>
        public static SPReturn UserGroupDelete(User obj, int GroupID)
        {
            ArrayList inParams = new ArrayList();

            inParams.Add(new SqlParameter("@iGroupID", GroupID));
            inParams.Add(new SqlParameter("@iUserID", obj.UserID));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spUserGroupDelete", inParams, outParams);
        }



    }
}
