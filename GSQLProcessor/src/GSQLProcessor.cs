/*
 * Runs a set of named SQL queries against one SQL Server database and writes each result set as
 * XML through the inherited streamer. LoadConfig must run first: it moves the four connection
 * settings out of Config, then treats every remaining Config entry as a query name and its SQL
 * text. getConnString builds the connection string from those settings, and insertDataToStream
 * runs each query on a single connection. Any failure is logged and the streamer's null document
 * is written.
 */
namespace GSQLProcessor
{
    #region datas
    using System;
    using System.Web;
    using System.Collections;
    using soltelio;
    using soltelio.abstracts;

    using System.Data.SqlClient;
    using System.Collections.Generic;
    #endregion

    public class GSQLProcessor : AbstractGenerator
    {

        #region Properties
        /// <summary>
        /// Filled only by LoadConfig; they stay empty until it succeeds and are read by
        /// getConnString.
        /// </summary>
        private string
        DatabaseServer = "",
        DatabaseUser = "",
        DatabasePassword = "",
        DatabaseName = "";
        /// <summary>
        /// Maps the ResultSet name written to the XML to its SQL text; neither this dictionary nor
        /// the Hashtable it is filled from defines an enumeration order.
        /// </summary>
        private Dictionary<string, string> Queries = new Dictionary<string, string>();

        #endregion

        #region CoreMethods

        public
        GSQLProcessor(HttpContext Vars, Hashtable Config, Hashtable sharedMemory)
            : base(Vars, Config, sharedMemory)
        {

        }

        protected override void
        insertDataToStream()
        {

            // Config problems are already logged inside LoadConfig, so nothing is streamed here.
            if (!LoadConfig())
                return;

            // The connection is created outside the try so the finally block can close it even if
            // Open throws.
            SqlConnection con = new SqlConnection(getConnString());
            SqlCommand cmd = null; 

            try
            {
                con.Open();

                // Output shape is ResultSet[name] > Row > Field[name, value], one ResultSet per
                // query.
                foreach (KeyValuePair<string,string> query in Queries)
                {
                    streamer.Streamer.WriteStartElement("ResultSet");
                    streamer.Streamer.WriteAttributeString("name", query.Key);

                    // Each query's reader is closed before the next command runs, because a
                    // connection without multiple active result sets allows only one open reader
                    // at a time.
                    cmd = new SqlCommand(query.Value, con);
                    SqlDataReader rdr = cmd.ExecuteReader();
                    

                    // A query with no rows still produces an empty ResultSet element, because the
                    // end tag below is written regardless.
                    if (rdr.HasRows)
                    {
                        List<string> names = new List<string>();
                        for (int i = 0; i < rdr.FieldCount; i++)
                        {
                            names.Add(rdr.GetName(i));
                        }

                        while (rdr.Read())
                        {  
                            streamer.Streamer.WriteStartElement("Row");

                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                streamer.Streamer.WriteStartElement("Field");
                                streamer.Streamer.WriteAttributeString("name", rdr.GetName(i));
                                // Values become strings; a database NULL arrives as DBNull, whose
                                // ToString gives an empty string, so NULL and empty text look the
                                // same here.
                                streamer.Streamer.WriteAttributeString("value", rdr[i].ToString());
                                streamer.Streamer.WriteEndElement();
                            }

                            streamer.Streamer.WriteEndElement();
                        }
                    }

                    streamer.Streamer.WriteEndElement();
                    rdr.Close();
                }

                con.Close();
            }
            catch (Exception exc)
            {
                // Elements already written for earlier queries are not removed before the null
                // document is written.
                CoondaLoger.addEntry("GSQLProcessor : DB error occured. Exception : \n" + exc.Message, System.Diagnostics.EventLogEntryType.Error);
                streamer.writeNullDocument();
            }
            finally
            {
                // Closing an already closed or never opened connection does not throw, so this is
                // harmless after the Close above.
                con.Close();
            }
        }
        #endregion

        private bool LoadConfig()
        {

            if (Config.ContainsKey("DatabaseServer"))
            {
                DatabaseServer = Config["DatabaseServer"].ToString();
                // Removing each setting matters: whatever is left in Config after these checks is
                // read as a query.
                Config.Remove("DatabaseServer");
            }
            else
            {
                CoondaLoger.addEntry("GSQLProcessor : Configuration parameter DatabaseServer missing. Check configuration", System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

            if (Config.ContainsKey("DatabaseUser"))
            {
                DatabaseUser = Config["DatabaseUser"].ToString();
                Config.Remove("DatabaseUser");
            }
            else
            {
                CoondaLoger.addEntry("GSQLProcessor : Configuration parameter DatabaseUser missing. Check configuration", System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

            if (Config.ContainsKey("DatabasePassword"))
            {
                DatabasePassword = Config["DatabasePassword"].ToString();
                Config.Remove("DatabasePassword");
            }
            else
            {
                CoondaLoger.addEntry("GSQLProcessor : Configuration parameter DatabasePassword missing. Check configuration", System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

            if (Config.ContainsKey("DatabaseName"))
            {
                DatabaseName = Config["DatabaseName"].ToString();
                Config.Remove("DatabaseName");
            }
            else
            {
                CoondaLoger.addEntry("GSQLProcessor : Configuration parameter DatabaseName missing. Check configuration", System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

            // Example: Config with the four settings plus "Users" and "Orders" yields two queries
            // named Users and Orders.
            foreach (object key in Config.Keys) {
                Queries.Add(key.ToString(), Config[key].ToString());
            }
            // Reached when Config held only the four connection settings.
            if (Queries.Count == 0) {
                CoondaLoger.addEntry("GSQLProcessor : Queries configuration missing. Check configuration", System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

            return true;
        }

        private string getConnString() {
            // Uses SQL Server authentication with the stored user and password, not integrated
            // security.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = DatabaseServer;
            builder.UserID = DatabaseUser;
            builder.Password = DatabasePassword;
            builder.InitialCatalog = DatabaseName;

            return builder.ConnectionString;
        }
    }
}
