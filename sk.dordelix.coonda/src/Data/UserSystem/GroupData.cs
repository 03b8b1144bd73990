/*
 * Reads and writes group records. Reads build SQL text over the us_vGroup view and run it with
 * CoondaApplication.ExecuteSelect on CoondaApplication.DB, returning a DataTable. Writes fill
 * lists of input and output SqlParameter objects and run a named stored procedure with
 * CoondaApplication.ExecuteProcedure, returning its SPReturn. No state is kept between calls, so
 * the methods can run in any order.
 */
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using sk.dordelix.coonda.Objects.UserSystem;
using sk.dordelix.coonda.Application;

namespace sk.dordelix.coonda.Data.UserSystem
{
	public class GroupData
	{
        /// <summary>
        /// Selects the same nine columns as GetEntityList, narrowed to one GroupID.
        /// </summary>
        public static DataTable GetEntityFromDB(int GroupID)
        {
            //vrati riadok podla ID
            string sqlR = "";
			sqlR += "SELECT ";
			sqlR += "	a.GroupID, ";
			sqlR += "	a.GroupTitle, ";
			sqlR += "	a.GroupDescription, ";
			sqlR += "	a.GroupType, ";
			sqlR += "	a.Status, ";
			sqlR += "	a.LastUpdated, ";
			sqlR += "	a.Created, ";
			sqlR += "	a.CreatorID, ";
			sqlR += "	a.OperatorID ";
			sqlR += "	FROM us_vGroup a ";
			// The int is written in as a quoted literal, e.g. 42 gives WHERE a.GroupID = '42'.
			sqlR += "	WHERE a.GroupID = '" + GroupID.ToString() + "' ";
                    
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, sqlR);
        }
        
        /// <summary>
        /// There is no filter and no ORDER BY, so every row comes back in whatever order the
        /// database picks.
        /// </summary>
        public static DataTable GetEntityList()
        {
            // vrati vsetky riadky
            string sqlR = "";
			sqlR += "SELECT ";
			sqlR += "	a.GroupID, ";
			sqlR += "	a.GroupTitle, ";
			sqlR += "	a.GroupDescription, ";
			sqlR += "	a.GroupType, ";
			sqlR += "	a.Status, ";
			sqlR += "	a.LastUpdated, ";
			sqlR += "	a.Created, ";
			sqlR += "	a.CreatorID, ";
			sqlR += "	a.OperatorID ";
			sqlR += "	FROM us_vGroup a ";
                    
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, sqlR);
        }

        /// <summary>
        /// Lists groups whose type is not 'user', each paired with the given user's membership.
        /// b.UserID is filled where a us_vUserGroup row links that group to the user, and is null
        /// otherwise.
        /// </summary>
        public static DataTable GetUserActiveGroups(int UserID)
        {
            string sqlR = "";
            sqlR += "SELECT a.GroupID, a.GroupTitle, b.UserID ";
            sqlR += "    FROM us_vGroup a LEFT OUTER JOIN us_vUserGroup b ";
            // The user filter sits in the join condition, not in WHERE, so groups with no
            // membership row still appear. With groups A and B and user 7 only in A, A comes back
            // with UserID 7 and B with null; in WHERE, B would be dropped.
            sqlR += "        ON (a.GroupID = b.GroupID AND b.UserID = '"+UserID.ToString()+" ') ";
            // Under SQL null rules a null GroupType also fails this test, so such groups are left
            // out.
            sqlR += "    WHERE a.GroupType <> 'user' ";
            sqlR += "    ORDER BY a.GroupTitle";

            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, sqlR);
        }

        public static SPReturn Insert(Group obj)
        {
            ArrayList inParams = new ArrayList();

            inParams.Add(new SqlParameter("@iGroupTitle", obj.GroupTitle));
            inParams.Add(new SqlParameter("@iGroupDescription", obj.GroupDescription));
            inParams.Add(new SqlParameter("@iGroupType", obj.GroupType));
            inParams.Add(new SqlParameter("@iStatus", obj.Status));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
            outParams.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));

            return CoondaApplication.ExecuteProcedure("us_spGroupInsert", inParams, outParams);
        }

        public static SPReturn Update(Group obj)
        {
            ArrayList inParams = new ArrayList();
            
            inParams.Add(new SqlParameter("@iGroupID", obj.GroupID));
            inParams.Add(new SqlParameter("@iGroupTitle", obj.GroupTitle));
            inParams.Add(new SqlParameter("@iGroupDescription", obj.GroupDescription));
            inParams.Add(new SqlParameter("@iGroupType", obj.GroupType));
            inParams.Add(new SqlParameter("@iStatus", obj.Status));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spGroupUpdate", inParams, outParams);
        }

        /// <summary>
        /// Only GroupID and OperatorID are read from obj.
        /// </summary>
        public static SPReturn Delete(Group obj)
        {
            ArrayList inParams = new ArrayList();
            
            inParams.Add(new SqlParameter("@iGroupID", obj.GroupID));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));

            ArrayList outParams = new ArrayList();
            
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("us_spGroupDelete", inParams, outParams);
        }

    }
}
