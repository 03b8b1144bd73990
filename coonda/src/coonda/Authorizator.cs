/*
 * Works out who the current user is on each request and keeps the answer in session under
 * "CoondaAuthorization". getAuthorization first drops that entry when auth_logout is present, then
 * tries a login from auth_login and auth_pass, and then returns the session object or stores a
 * default one. A login matches the login and password hash against us_tUser, then collects the
 * pipe system names the user reaches through group membership. Connection settings are read from
 * the main config on every database call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Security.Cryptography;

using coonda.conf;
using soltelio;

namespace coonda
{
	class Authorizator
	{
		ConfigProvider configProvider;

		public Authorizator(ConfigProvider cp)
		{
			this.configProvider = cp;
		}

		public Authorization getAuthorization(HttpContext context)
		{
			// Logout runs before login, so a request carrying both auth_logout and credentials
			// ends with the new login in session.
			this.processLogout(context);		// at first try to logout

			this.processLogin(context);		// try to login by content of request

			// A failed or absent login leaves any earlier entry untouched, so it is returned here;
			// a default object is created only when the session holds none.
			if (context.Session["CoondaAuthorization"] is Authorization) 
				return (Authorization)context.Session["CoondaAuthorization"];		// return it

			else
			{
				// else vytvor defaultni authorization objekt				
				Authorization defaultAuth = new Authorization();

				// a uloz ho do session
				context.Session.Add("CoondaAuthorization", defaultAuth);

				return defaultAuth;		// a vrat vytvoreny objekt
			}				
		}

		private void processLogout(HttpContext context)
		{			
		    // process logout action
		    if (context.Request.Params["auth_logout"] != null)
			    context.Session.Remove("CoondaAuthorization");
		}

		private void processLogin(HttpContext context)
		{
			// Empty strings mean a field was not supplied; a field that is present but empty is
			// treated the same way.
			string loginHash = "";
			string pass = "";

			int userID = 0;

			//process login action
			if (context.Request.Form["auth_login"] != null)
				loginHash = context.Request.Params["auth_login"];

			if (context.Request.Form["auth_pass"] != null)
				pass = context.Request.Params["auth_pass"];


			// Both fields must be non-empty, or no database work is done at all.
			if (loginHash != "" && pass != "")
			{
				userID = this.verifyLogin(loginHash, pass);
			}
			else
				return;

			// verifyLogin returns 0 both for no match and for a database error, so only a real
			// UserID leads to a session write.
			if (userID > 0)
			{
				List<string> allowedPipes = new List<string>();

				SqlConnection dbConnection = new SqlConnection(this.getConnString());

				try
				{
					dbConnection.Open();

					// Joins user to groups to group pipes; DISTINCT keeps a pipe that is reachable
					// through several groups from being listed twice.
					string getPipes = "" +
						" SELECT DISTINCT PipeSystemName "+
						" FROM us_tUser u, us_tUserGroup ug, us_tGroupPipe gp, cd_tPipe p "+
						" WHERE (u.UserID = @UserID " +
						" AND u.UserID = ug.UserID " +
						" AND gp.GroupID = ug.GroupID "+
						" AND p.PipeID= gp.PipeID) ";

					SqlCommand getPipesCommand = new SqlCommand(getPipes, dbConnection);
					getPipesCommand.Parameters.AddWithValue("@UserID", userID);
					SqlDataReader reader = getPipesCommand.ExecuteReader();

					while (reader.Read())
					{
						allowedPipes.Add(reader["PipeSystemName"].ToString());
					}
					reader.Close();

					dbConnection.Close();
				}
				catch(Exception ex)
				{
					// After a database error the user is still logged in, with only the pipes read
					// before the failure, possibly none.
					CoondaLoger.addEntry("Authorizator::processLogin(): "+
						"DB error occured. Exception : \n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				}
				finally
				{
					// Close is repeated in finally so the connection is released on the error path
					// too; closing an already closed SqlConnection has no effect.
					dbConnection.Close();
				}

				// create authorization object 
				Authorization auth = new Authorization(userID, loginHash, allowedPipes);

				try
				{
					context.Session.Add("CoondaAuthorization", auth);	// add it into session
				}
				catch(Exception ex)
				{
					CoondaLoger.addEntry("Authorizator::processLogin() : "+
						"Session write failed. Exception : \n" + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
				}
			}
		}

		private int verifyLogin(string user, string password)
		{
			// verify if user with this login exists and password is correct
			int retVal = 0;

			SqlConnection dbConnection = new SqlConnection(this.getConnString());

			try
			{
				dbConnection.Open();

				// The password is compared in hashed form, so the Password column must hold values
				// in the format Hash produces.
				string getUserID = "SELECT UserID FROM us_tUser WHERE (Login = @Login AND Password = @Password)";

				SqlCommand getUserIDCommand = new SqlCommand(getUserID, dbConnection);
				getUserIDCommand.Parameters.AddWithValue("@Login", user);
				getUserIDCommand.Parameters.AddWithValue("@Password", Hash(password));

				// ExecuteScalar gives the first column of the first matching row, or null when no
				// row matches.
				Object result = getUserIDCommand.ExecuteScalar();

				dbConnection.Close();

				if(result != null)
				{
					try
					{
						// A value that is not a boxed int, such as DBNull, fails the cast and is
						// treated as no match.
						return (int)result;
					}
					catch
					{
						return 0;
					}
				}

				return 0;
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry("Authorizator::verifyLogin(): "+
					"DB error occured. Exception : \n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			finally
			{
				dbConnection.Close();
			}

			return retVal;
		}

		/// <summary>
		/// Built fresh on each call from the main config keys db_host, db_user, db_pass and
		/// db_database.
		/// </summary>
		private string getConnString()
		{
			SqlConnectionStringBuilder connString = new SqlConnectionStringBuilder();

			connString.DataSource = this.configProvider.getMainConfParam("db_host");
			connString.UserID = this.configProvider.getMainConfParam("db_user");
			connString.Password = this.configProvider.getMainConfParam("db_pass");
			connString.InitialCatalog = this.configProvider.getMainConfParam("db_database");

			return connString.ConnectionString;
		}

		/// <summary>
		/// Returns the MD5 of the string's UTF-8 bytes as 32 uppercase hex characters.
		/// </summary>
		private static string Hash(string Str)
		{
			var md5 = new MD5CryptoServiceProvider();
			var encode = new UTF8Encoding();
			byte[] hashBytes;
			hashBytes = md5.ComputeHash(encode.GetBytes(Str));

			String hexByte = "";
			String hex = "";

			foreach(byte b in hashBytes)
			{
				int p = Convert.ToInt32(b);
				hexByte = string.Format("{0:X}", p);

				// {0:X} drops leading zeros, so byte 0x0A gives "A", which is padded to "0A" to
				// keep two characters per byte.
				if(hexByte.Length == 1)
					hexByte = "0" + hexByte;

				hex = hex + hexByte;
			}

			return hex;

		}

	}
}
