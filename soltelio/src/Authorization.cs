/*
 * Holds one user's id, login and the pipe ids that user may use, and answers whether a given pipe
 * id is among them; the values are set at construction and only read afterwards.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;

namespace soltelio
{
    public class Authorization
    {
        int m_UserID = 0;
        string m_UserLogin = "";
        List<string> m_allowedPipes = new List<string>();
        public int UserID
        {
            get
            {
                return m_UserID;
            }
        }
        public string UserLogin
        {
            get
            {
                return m_UserLogin;
            }
        }

        public Authorization() { }
        public Authorization(int UserID, string UserLogin, List<string> allowedPipes)
        {
            m_UserID = UserID;
            m_UserLogin = UserLogin;
            m_allowedPipes = allowedPipes;
        }

        //method that returns if a pipeID is allowed by the user or not
        public bool pipeAllowed(string PipeID)
        {
            // Exact, case-sensitive match; an instance built with no arguments has an empty list,
            // so it allows no pipe.
            return m_allowedPipes.Contains(PipeID);
        }
    }
}
