/*
 * Holds one pipe record as an IPipe, with a system name, description, status and operator, and
 * moves it through PipeData. The second constructor loads by PipeID or starts a blank record owned
 * by the current user. Save inserts when PipeID is 0 and updates otherwise, and Save and Delete
 * throw with ReturnMessage unless ReturnValue is 1.
 */
using System;
using System.Data;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class Pipe : IPipe
    {
        private int m_PipeID;
        private string m_PipeSystemName;
        private string m_PipeDescription;
        private string m_Status;
        private int m_OperatorID;

        /// <summary>
        ///  Konstruktor
        /// </summary>
		public Pipe()
		{
		}

        /// <summary>
        /// (0, true) still loads, querying ID 0. A blank pipe gets empty strings and the current
        /// user's ID, while a loaded one takes OperatorID from its row.
        /// </summary>
        public Pipe(int PipeID ,bool LoadFromDB)
        {
            m_PipeID = PipeID;

            if (m_PipeID != 0 || LoadFromDB){
                Load();
                return;
            }

            m_PipeSystemName = "";
            m_PipeDescription = "";
            m_Status = "";
            m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        public int PipeID
        {
            get { return m_PipeID; }
            set { m_PipeID = value;}
        }

        public string Status
        {
            get { return m_Status; }
            set { m_Status = value;}
        }

        public string PipeSystemName
        {
            get { return m_PipeSystemName; }
            set { m_PipeSystemName = value;}
        }

        public string PipeDescription
        {
            get { return m_PipeDescription; }
            set { m_PipeDescription = value;}
        }
        
        public int OperatorID
        {
            get { return m_OperatorID; }
            set { m_OperatorID = value;}
        }

        /// <summary>
        /// Uses the first row only and leaves PipeID as it was set before. An empty table throws
        /// "Copy Error", and a DBNull in any column fails its cast.
        /// </summary>
        public void Copy(DataTable dt, IPipe obj)
        {
            if (dt.Rows.Count < 1) throw new Exception("Copy Error");
            
            obj.PipeDescription = (string)dt.Rows[0]["PipeDescription"];
            obj.PipeSystemName = (string)dt.Rows[0]["PipeSystemName"];
            obj.Status = (string)dt.Rows[0]["Status"];
            obj.OperatorID = (int)dt.Rows[0]["OperatorID"];      
        }

        private void Load()
        {
            DataTable dt = sk.dordelix.coonda.Data.Coonda.PipeData.GetEntityFromDB(this.PipeID);
            Copy(dt,this);
        }

        public void Save()
        {
            SPReturn spRet = null;

            if (PipeID == 0) {
                spRet = PipeData.Insert(this);
                // With the new key stored, the next Save on this object updates the same row.
                PipeID = spRet.ReturnIdentity;
            }
            else {
                spRet = PipeData.Update(this);
            }

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }

        public void Delete()
        {
            SPReturn spRet = null;

            spRet = PipeData.Delete(this);


            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }
    }
}
