/*
 * Reads and writes configuration parameters keyed by a config id and a parameter system name.
 * Reads build a SELECT over the cd_vConfigParam view as text, hand it to
 * CoondaApplication.ExecuteSelect against CoondaApplication.DB, and return the DataTable as it
 * comes back. Writes pack a ConfigParam's fields into SqlParameter lists and call a stored
 * procedure through CoondaApplication.ExecuteProcedure, returning the SPReturn for the caller to
 * check. ConfigParam.Load uses GetEntityFromDB, and ConfigParam.Save and Delete use Update and
 * Delete here.
 */
using System;
using System.Collections;
using sk.dordelix.coonda.Application;

using System.Data;
using System.Data.SqlClient;

using sk.dordelix.coonda.Objects.Coonda;

namespace sk.dordelix.coonda.Data.Coonda
{
    public class ConfigParamData
    {
        /// <summary>
        /// Returns every row that matches both keys. ConfigParam.Copy reads only the first row and
        /// throws Copy Error when the table is empty.
        /// </summary>
        public static DataTable GetEntityFromDB(int ConfigID, string ParamSystemName)
        {
            string szSelect;

            szSelect = "SELECT ";
            szSelect = szSelect + "	a.ParamSystemName, ";
            szSelect = szSelect + "	a.ConfigID, ";
            szSelect = szSelect + "	a.ParamValue, ";
            szSelect = szSelect + "	a.LastUpdated, ";
            szSelect = szSelect + "	a.Created, ";
            szSelect = szSelect + "	a.CreatorID, ";
            szSelect = szSelect + "	a.OperatorID ";
            szSelect = szSelect + "	FROM cd_vConfigParam a ";
            // The int is written inside quotes: ConfigID 7 gives a.ConfigID = '7', and the
            // database compares that literal with the column.
            szSelect = szSelect + "	WHERE a.ConfigID = '" + ConfigID.ToString() + "' ";
            // Single quotes are doubled so the name stays one literal: a'b becomes 'a''b'. A null
            // name throws NullReferenceException at ToString before any query runs.
            szSelect = szSelect + "	AND a.ParamSystemName = '" + ParamSystemName.ToString().Replace("'", "''") + "' ";
            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);

        }

        /// <summary>
        /// Same columns as GetEntityFromDB, filtered only by config id. It returns every parameter
        /// of one configuration in whatever order the database yields.
        /// </summary>
        public static DataTable GetEntityList(int ConfigID)
        {
            string szSelect;

            szSelect = "SELECT ";
            szSelect = szSelect + "	a.ParamSystemName, ";
            szSelect = szSelect + "	a.ConfigID, ";
            szSelect = szSelect + "	a.ParamValue, ";
            szSelect = szSelect + "	a.LastUpdated, ";
            szSelect = szSelect + "	a.Created, ";
            szSelect = szSelect + "	a.CreatorID, ";
            szSelect = szSelect + "	a.OperatorID ";
            szSelect = szSelect + "	FROM cd_vConfigParam a ";
            szSelect = szSelect + "	WHERE a.ConfigID = '" + ConfigID.ToString() + "' ";

            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);
        }

        /// <summary>
        /// Returns every row of the view across all configurations, with no filter or ORDER BY.
        /// </summary>
        public static DataTable GetEntityList()
        {
            string szSelect;

            szSelect = "SELECT ";
            szSelect = szSelect + "	a.ParamSystemName, ";
            szSelect = szSelect + "	a.ConfigID, ";
            szSelect = szSelect + "	a.ParamValue, ";
            szSelect = szSelect + "	a.LastUpdated, ";
            szSelect = szSelect + "	a.Created, ";
            szSelect = szSelect + "	a.CreatorID, ";
            szSelect = szSelect + "	a.OperatorID ";
            szSelect = szSelect + "	FROM cd_vConfigParam a ";

            return CoondaApplication.ExecuteSelect(CoondaApplication.DB, szSelect);
        }

        public static SPReturn Insert(ConfigParam obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iConfigID", obj.ConfigID));
            inParams.Add(new SqlParameter("@iParamSystemName", obj.ParamSystemName));
            inParams.Add(new SqlParameter("@iParamValue", obj.ParamValue));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spConfigParamUpdate", inParams, outParams);
        }

        public static SPReturn Update(ConfigParam obj)
        {
            // The procedure receives each value by parameter name, so renaming a name here or in
            // the procedure breaks the call.
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iConfigID", obj.ConfigID));
            inParams.Add(new SqlParameter("@iParamSystemName", obj.ParamSystemName));
            inParams.Add(new SqlParameter("@iParamValue", obj.ParamValue));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            // The type and size define the slots the procedure fills: an int status and a message
            // of up to 8000 characters. ConfigParam.Save treats any status other than 1 as failure
            // and throws that message.
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spConfigParamUpdate", inParams, outParams);
        }

        /// <summary>
        /// Only the two keys and the operator are sent to the delete procedure; ParamValue is not
        /// sent.
        /// </summary>
        public static SPReturn Delete(ConfigParam obj)
        {
            ArrayList inParams = new ArrayList();
            inParams.Add(new SqlParameter("@iConfigID", obj.ConfigID));
            inParams.Add(new SqlParameter("@iParamSystemName", obj.ParamSystemName));
            inParams.Add(new SqlParameter("@iOperatorID", obj.OperatorID));
            
            ArrayList outParams = new ArrayList();
            outParams.Add(new SqlParameter("@oReturnValue", SqlDbType.Int, 255));
            outParams.Add(new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000));

            return CoondaApplication.ExecuteProcedure("cd_spConfigParamDelete", inParams, outParams);
        }

    }
}
