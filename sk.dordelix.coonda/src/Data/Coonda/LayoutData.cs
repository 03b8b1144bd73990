/*
 * Data access for layouts keyed by an integer LayoutID. GetEntityFromDB and GetEntityList build
 * SELECT text over the cd_vLayout view and run it through CoondaApplication.ExecuteSelect on
 * CoondaApplication.DB. Insert, Update and Delete copy a Layout's fields into SqlParameter lists
 * and run cd_spLayoutInsert, cd_spLayoutUpdate or cd_spLayoutDelete through
 * CoondaApplication.ExecuteProcedure. Layout.Load reads the first row returned by GetEntityFromDB,
 * and Layout.Save picks Insert or Update depending on whether LayoutID is zero.
 */
using System.Collections;
using sk.dordelix.coonda.Application;

using System.Data;
using System.Data.SqlClient;

using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
    public class LayoutData
    {
        /// <summary>
        /// The id is quoted as text: 12 gives a.LayoutID = '12'. An id with no matching row yields
        /// an empty table, and Layout.Copy turns that into a Copy Error exception.
        /// </summary>
        public static DataTable GetEntityFromDB(int LayoutID)
        {
            string szSelect;

            szSelect = "SELECT ";
            szSelect = szSelect + "	a.LayoutID, ";
            szSelect = szSelect + "	a.LayoutSystemName, ";
            szSelect = szSelect + "	a.LayoutDescription, ";
            szSelect = szSelect + "	a.LayoutType, ";
            szSelect = szSelect + "	a.Status, ";
            szSelect = szSelect + "	a.LastUpdated, ";
            szSelect = szSelect + "	a.Created, ";
            szSelect = szSelect + "	a.CreatorID, ";
            szSelect = szSelect + "	a.OperatorID ";
            szSelect = szSelect + "	FROM cd_vLayout a ";
            szSelect = szSelect + "	WHERE a.LayoutID = '" + LayoutID.ToString() + "' ";

            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);
        }

        /// <summary>
        /// Returns all layouts with the same nine columns as GetEntityFromDB, with no filter or
        /// ORDER BY.
        /// </summary>
        public static DataTable GetEntityList()
        {
            string szSelect;

            szSelect = "SELECT ";
            szSelect = szSelect + "	a.LayoutID, ";
            szSelect = szSelect + "	a.LayoutSystemName, ";
            szSelect = szSelect + "	a.LayoutDescription, ";
            szSelect = szSelect + "	a.LayoutType, ";
            szSelect = szSelect + "	a.Status, ";
            szSelect = szSelect + "	a.LastUpdated, ";
            szSelect = szSelect + "	a.Created, ";
            szSelect = szSelect + "	a.CreatorID, ";
            szSelect = szSelect + "	a.OperatorID ";
            szSelect = szSelect + "	FROM cd_vLayout a ";


            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);
        }

        public static SPReturn Insert(Layout obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iLayoutSystemName", obj.LayoutSystemName));
            inParams.Add(new SqlParameter("@iLayoutType", obj.LayoutType));
            inParams.Add(new SqlParameter("@iLayoutDescription", obj.LayoutDescription));
            inParams.Add(new SqlParameter("@iStatus", obj.Status));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
            outParams.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));

            return CoondaApplication.ExecuteProcedure("cd_spLayoutInsert", inParams, outParams);
        }

        /// <summary>
        /// Unlike Insert, this sends LayoutID to pick the row, together with every field of the
        /// object, so each call writes all of those columns from what the object holds.
        /// </summary>
        public static SPReturn Update(Layout obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iLayoutID", obj.LayoutID));
            inParams.Add(new SqlParameter("@iLayoutSystemName", obj.LayoutSystemName));
            inParams.Add(new SqlParameter("@iLayoutType", obj.LayoutType));
            inParams.Add(new SqlParameter("@iLayoutDescription", obj.LayoutDescription));
            inParams.Add(new SqlParameter("@iStatus", obj.Status));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spLayoutUpdate", inParams, outParams);
        }

        /// <summary>
        /// Only the id and the operator are sent. Layout.Delete throws the returned message when
        /// the status is not 1.
        /// </summary>
        public static SPReturn Delete(Layout obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iLayoutID", obj.LayoutID));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spLayoutDelete", inParams, outParams);
        }

    }
}
