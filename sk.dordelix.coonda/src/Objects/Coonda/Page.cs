/*
 * Holds one page record as an IPage, with a system name, layout ID, description and status, and
 * moves it through PageData. The second constructor loads the record by ID or starts a blank one
 * owned by the current user. Save inserts when PageID is 0 and updates otherwise, and both Save
 * and Delete throw with ReturnMessage unless ReturnValue is 1.
 */
using System;
using System.Data;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class Page : IPage
    {
        private int m_PageID;
        private string m_PageSystemName;
        private int m_LayoutID;
        private string m_PageDescription;
        private string m_Status;
        private int m_OperatorID;

		public Page()
		{
		}

        /// <summary>
        /// (0, true) still loads, querying ID 0. A blank page gets empty strings, LayoutID 0 and
        /// the current user's ID as OperatorID; a loaded page instead takes OperatorID from its
        /// stored row.
        /// </summary>
        public Page(int PageID ,bool LoadFromDB)
        {
            m_PageID = PageID;

            if (m_PageID != 0 || LoadFromDB){
                Load();
                return;
            }

            m_PageSystemName = "";
            m_LayoutID = 0;
            m_PageDescription = "";
            m_Status = "";
            m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        public int PageID
        {
            get { return m_PageID; }
            set { m_PageID = value;}
        }

        public string Status
        {
            get { return m_Status; }
            set { m_Status = value;}
        }

        public string PageSystemName
        {
            get { return m_PageSystemName; }
            set { m_PageSystemName = value;}
        }

        public int LayoutID
        {
            get { return m_LayoutID; }
            set { m_LayoutID = value;}
        }

        public string PageDescription
        {
            get { return m_PageDescription; }
            set { m_PageDescription = value;}
        }
        
        public int OperatorID
        {
            get { return m_OperatorID; }
            set { m_OperatorID = value;}
        }

        /// <summary>
        /// Reads only the first row and does not set PageID. An empty table throws "Copy Error",
        /// and a DBNull column fails its cast.
        /// </summary>
        public void Copy(DataTable dt, IPage obj)
        {
            if (dt.Rows.Count < 1) throw new Exception("Copy Error");
            
            obj.LayoutID = (int)dt.Rows[0]["LayoutID"];
            obj.PageSystemName = (string)dt.Rows[0]["PageSystemName"];
            obj.PageDescription = (string)dt.Rows[0]["PageDescription"];
            obj.Status = (string)dt.Rows[0]["Status"];
            obj.OperatorID = (int)dt.Rows[0]["OperatorID"];      
        }

        private void Load()
        {
            DataTable dt = sk.dordelix.coonda.Data.Coonda.PageData.GetEntityFromDB(this.PageID);
            Copy(dt,this);
        }

        public void Save()
        {
            SPReturn spRet = null;

            if (PageID == 0) {
                spRet = PageData.Insert(this);
                // Storing the identity makes a second Save on this object an update.
                PageID = spRet.ReturnIdentity;
            }
            else {
                spRet = PageData.Update(this);
            }

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }
        
        public void Delete()
        {
            SPReturn spRet = null;

            spRet = PageData.Delete(this);

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }
    }
}
