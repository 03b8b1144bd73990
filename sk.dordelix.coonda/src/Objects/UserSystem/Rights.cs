/*
 * Holds a group and pipe pairing as an IRights. It is loaded through RightsData by GroupID and
 * PipeID together, which fills in GroupTitle and OperatorID. It has no Save, and Delete throws
 * with ReturnMessage unless ReturnValue is 1.
 */
using System;
using System.Data;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.UserSystem;

namespace sk.dordelix.coonda.Objects.UserSystem
{
    public class Rights : IRights
    {
        private int m_GroupID;
        private string m_GroupTitle;
        private int m_PipeID;
        private int m_OperatorID;
		public Rights()
		{
		}

        /// <summary>
        /// PipeID arrives as a string and is converted only when loading: null converts to 0, and
        /// non-numeric text throws FormatException. On the blank path the string is ignored and
        /// both IDs stay 0.
        /// </summary>
        public Rights(int GroupID, string PipeID ,bool LoadFromDB)
        {
            m_GroupID = GroupID;

            if (m_GroupID != 0 || LoadFromDB){
                m_PipeID = Convert.ToInt32(PipeID);
                Load();
                return;
            }

            m_GroupID = 0;
            m_PipeID = 0;
            m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        public int GroupID
        {
            get { return m_GroupID; }
            set { m_GroupID = value;}
        }

        public string GroupTitle
        {
            get { return m_GroupTitle; }
            set { m_GroupTitle = value;}
        }

        public int PipeID
        {
            get { return m_PipeID; }
            set { m_PipeID = value;}
        }
        
        public int OperatorID
        {
            get { return m_OperatorID; }
            set { m_OperatorID = value;}
        }

        public void Copy(DataTable dt, IRights obj)
        {
            if (dt.Rows.Count < 1) throw new Exception("Copy Error");

            obj.GroupTitle = (string)dt.Rows[0]["GroupTitle"];
            obj.OperatorID = (int)dt.Rows[0]["OperatorID"];      
        }

        private void Load()
        {
            DataTable dt = sk.dordelix.coonda.Data.UserSystem.RightsData.GetEntityFromDB(this.GroupID,this.PipeID);
            Copy(dt,this);
        }
        
        public void Delete()
        {
            SPReturn spRet = null;

            // Only GroupID goes to RightsData.Delete; PipeID is not passed.
            spRet = RightsData.Delete(this.GroupID);

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }
    }
}
