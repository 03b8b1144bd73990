/*
 * Holds application-wide settings (language, project URL, config directory) in instance fields and
 * keeps the logged-in user in the ASP.NET session under "LoggedUser". The constructor registers
 * the instance as CustomApplication.Current, which is how Global later writes configuration into
 * it. The static DB property returns the connection Global opens for each request, and
 * ExecuteSelect and ExecuteProcedure run SQL and stored procedures with it. ExecuteProcedure hands
 * output values back through the caller's own parameter objects and wraps the standard outputs in
 * an SPReturn.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Resources;
using sk.dordelix.coonda.Objects.UserSystem;

using Apollo=sk.dordelix.coonda.Application;
namespace sk.dordelix.coonda.Application
{
	public class CoondaApplication : CustomApplication<IBaseCustomApplication>, IBaseCustomApplication
	{
        /// <summary>
        /// Returned by DB only when no HTTP request is active, so code running outside a request
        /// must assign it before calling DB or ExecuteProcedure.
        /// </summary>
        public static SqlConnection _DB;
        #region Private variables

        private string m_LanguageID = "";
        private string m_ProjectUrl = "";
        private string m_ConndaConfigDirectory = "";

        #endregion

        #region Constructor
        public CoondaApplication()
        {
            // Global calls LoadConfigurationSettings right after this constructor, writing through
            // CustomApplication.Current, so this assignment must happen first or the settings land
            // on another object.
            CustomApplication<IBaseCustomApplication>._Current = this;
        }

        #endregion

        #region Public Methods

        public string ConndaConfigDirectory
        {
            get { return m_ConndaConfigDirectory; }
            set { m_ConndaConfigDirectory = value; }
        }

        public string LanguageID
        {
            get { return m_LanguageID; }
            set { m_LanguageID = value; }
        }

        public User User
        {
            // Needs HttpContext.Current and an enabled session, or it throws
            // NullReferenceException; it returns null when nothing is stored, and the cast throws
            // if another type is stored.
            get {return ((User)HttpContext.Current.Session["LoggedUser"]); }
            set { HttpContext.Current.Session["LoggedUser"] = value; }     
        }

        public string ProjectUrl
        {
            get { return m_ProjectUrl; }
            set { m_ProjectUrl = value; }
        }

        public static SqlConnection DB
        {
            get {
                // Outside a request this falls back to the static _DB; inside one it returns the
                // connection Global_BeginRequest opened and stored in Items["DB"].
                if (HttpContext.Current == null)
                {
                    return _DB;
                }
                return (SqlConnection)HttpContext.Current.Items["DB"];
            }
        }

        /// <summary>
        /// SqlDataAdapter.Fill opens and closes a closed connection by itself, so conn need not be
        /// open; a statement that returns no result set leaves no table and Tables[0] throws.
        /// </summary>
        public static DataTable ExecuteSelect(SqlConnection conn, String sql)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = sql;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return (ds.Tables[0]);
        }

        /// <summary>
        /// Input and Output are ArrayLists of DbParameter, and any other element type throws
        /// InvalidCastException in the foreach. The caller's parameter objects themselves are added
        /// to the command, so callers read the results from their own Output list.
        /// </summary>
        public static  SPReturn ExecuteProcedure(string Name, ArrayList Input, ArrayList Output)
        {
            // ExecuteNonQuery does not open the connection, so DB must already be open;
            // Global_BeginRequest does this for web requests.
            SqlCommand cmd = new SqlCommand(Name, DB);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = DB;
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = "return";
            param.Value = 1;
            cmd.Parameters.Add(param);
            // Receives the procedure's RETURN status, which is passed to the SPReturn constructor
            // below.
            cmd.Parameters["return"].Direction = ParameterDirection.ReturnValue;

            foreach (DbParameter p in Input)
            {
                param = p;
                param.ParameterName = p.ParameterName;
                param.Value = p.Value;
                cmd.Parameters.Add(param);
                param.Direction = ParameterDirection.Input;
            }
            foreach (DbParameter p in Output)
            {
                param = p;
                param.ParameterName = p.ParameterName;
                param.Value = p.Value;
                cmd.Parameters.Add(param);
                param.Direction = ParameterDirection.Output;
            }

            cmd.ExecuteNonQuery();

            SPReturn spr;

            foreach (DbParameter p in Output)
            {
                // DBNull outputs are skipped, so such a parameter keeps whatever Value it had
                // before the call.
                if (cmd.Parameters[p.ParameterName].Value != System.DBNull.Value)
                {
                    p.Value = cmd.Parameters[p.ParameterName].Value;
                }
            }
            // The procedure and the Output list must both include @oReturnMessage and
            // @oReturnValue, or the lookup or int cast throws. For example, RETURN 0 with
            // @oReturnValue = 5 gives SPReturn(0) with ReturnValue 5.
            spr = new SPReturn((int)cmd.Parameters["Return"].Value);
            spr.ReturnMessage = Convert.ToString(cmd.Parameters["@oReturnMessage"].Value);
            spr.ReturnValue = (int)cmd.Parameters["@oReturnValue"].Value;
            // @oIdentity and @oGenericValue are optional: a missing parameter or a DBNull or
            // non-int value throws inside the try and leaves that field unset.
            try
            {
                spr.ReturnIdentity = (int)cmd.Parameters["@oIdentity"].Value;
            }
            catch (Exception)
            {
            }
            try
            {
                spr.GenericValue = (int)cmd.Parameters["@oGenericValue"].Value;
            }
            catch (Exception)
            {
            }
            return spr;
        } 
        #endregion
        
        #region Non-Static methods
        /// <summary>
        /// Returns true only when a User is in session and its UserID is not 0; each User read
        /// fetches it from the session again.
        /// </summary>
        public bool isLogged()
        {
            if (User == null)
                return false;
            else
            {
                if (User.UserID == 0)
                    return false;
                else
                {
                    if (User.UserID == 0)
                        return false;
                    else
                        return true;
                }
            }
            
        }
        #endregion




    }
	
}
