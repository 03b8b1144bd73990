/*
 * Data access for page pipe records, each carrying a page id, a pipe id, a placeholder system
 * name, a record order and a title. Reads select all columns from the cd_vPagePipe view by text
 * query through CoondaApplication.ExecuteSelect. Writes pass the record's fields as SqlParameter
 * lists to the cd_spPagePipe stored procedures through CoondaApplication.ExecuteProcedure and
 * return the SPReturn unchanged for the caller to check.
 */
using System.Collections;
using sk.dordelix.coonda.Application;

using System.Data;
using System.Data.SqlClient;

using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
    public class PagePipeData
    {
        public static DataTable GetEntityFromDB(int PagePipeID)
        {
            string szSelect;

            szSelect = "SELECT * ";
            szSelect = szSelect + "	FROM cd_vPagePipe a ";
            // WHERE 1 = 1 is always true, so each real filter can be appended starting with AND.
            szSelect = szSelect + "	WHERE 1 = 1 ";
            // The int id is written as a quoted literal; 3 becomes '3'.
            szSelect = szSelect + "	AND    a.PagePipeID = '" + PagePipeID.ToString() + "' ";
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);
        }

        public static DataTable GetEntityList()
        {
            string szSelect;

            // SELECT * returns whatever columns the view defines, so code reading these rows
            // depends on the view's column names rather than on a list kept here.
            szSelect = "SELECT * ";
            // Rows come back sorted by RecordOrder, the value that Insert and Update below set for
            // each record.
            szSelect = szSelect + "	FROM cd_vPagePipe a ORDER BY a.RecordOrder";

            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);
        }

        public static DataTable GetPagePipePositionList(int PagePipeID)
        {
            string szSelect;

            szSelect = "SELECT * ";
            szSelect = szSelect + "	FROM cd_vPagePipe a ";
            szSelect = szSelect + "	WHERE 1 = 1 ";
            szSelect = szSelect + "	AND    a.PagePipeID = '" + PagePipeID.ToString() + "' ";
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);

        }
        

        public static SPReturn Insert(PagePipe obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iPageID", obj.PageID));
            inParams.Add(new SqlParameter("@iPipeID", obj.PipeID));
			inParams.Add(new SqlParameter("@iPlaceHolderSystemName", obj.PlaceHolderSystemName));
            inParams.Add(new SqlParameter("@iRecordOrder", obj.RecordOrder));
            inParams.Add(new SqlParameter("@iTitle", obj.Title));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));
            outParams.Add(new SqlParameter("@oIdentity", SqlDbType.Int, 255));

            return CoondaApplication.ExecuteProcedure("cd_spPagePipeInsert", inParams, outParams);
        }

        /// <summary>
        /// Sends PagePipeID to pick the row and writes every other field from the object, including
        /// RecordOrder, which sets the position in GetEntityList.
        /// </summary>
        public static SPReturn Update(PagePipe obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iPagePipeID", obj.PagePipeID));
            inParams.Add(new SqlParameter("@iPageID", obj.PageID));
            inParams.Add(new SqlParameter("@iPipeID", obj.PipeID));
			inParams.Add(new SqlParameter("@iPlaceHolderSystemName", obj.PlaceHolderSystemName));
            inParams.Add(new SqlParameter("@iRecordOrder", obj.RecordOrder));
            inParams.Add(new SqlParameter("@iTitle", obj.Title));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spPagePipeUpdate", inParams, outParams);
        }

        public static SPReturn Delete(PagePipe obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@IPagePipeID", obj.PagePipeID));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            // Only the status and message outputs are requested; no identity comes back from a
            // delete.
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spPagePipeDelete", inParams, outParams);
        }

    }
}
