/*
 * Holds one record that ties a PageID and a PipeID to a placeholder system name, with a title and
 * a RecordOrder, and moves it through PagePipeData. Its own key is PagePipeID: the second
 * constructor loads by it or starts a blank record owned by the current user. Save inserts when
 * the key is 0 and updates otherwise. Save and Delete throw with ReturnMessage unless ReturnValue
 * is 1.
 */
using System;
using System.Data;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class PagePipe : IPagePipe
    {
        private int m_PageID;
        private int m_PagePipeID;
        private int m_PipeID;
        private string m_PlaceHolderSystemName;
        private string m_Title;
        private int m_RecordOrder;

        private int m_OperatorID;
		public PagePipe()
		{
		}

        /// <summary>
        /// Loads when PagePipeID is nonzero or LoadFromDB is true. A blank record starts with
        /// PageID, PipeID and RecordOrder at 0 and with empty strings, so the caller sets them
        /// before Save.
        /// </summary>
        public PagePipe(int PagePipeID ,bool LoadFromDB)
        {
            m_PagePipeID = PagePipeID;

            if (m_PagePipeID != 0 || LoadFromDB){
                Load();
                return;
            }

            m_PlaceHolderSystemName = "";
            m_PageID = 0;
            m_PipeID = 0;
            m_Title = "";
            m_RecordOrder = 0;
            m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        public int PipeID
        {
            get { return m_PipeID; }
            set { m_PipeID = value;}
        }

        public int PageID
        {
            get { return m_PageID; }
            set { m_PageID = value;}
        }

        public string PlaceHolderSystemName
        {
            get { return m_PlaceHolderSystemName; }
            set { m_PlaceHolderSystemName = value;}
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value;}
        }
        
        public int OperatorID
        {
            get { return m_OperatorID; }
            set { m_OperatorID = value;}
        }
        
        public int PagePipeID
        {
            get { return m_PagePipeID; }
            set { m_PagePipeID = value;}
        }
        
        public int RecordOrder
        {
            get { return m_RecordOrder; }
            set { m_RecordOrder = value;}
        }

        /// <summary>
        /// Takes the first row, including PageID, PipeID and RecordOrder, but never sets
        /// PagePipeID. An empty table throws "Copy Error", and a DBNull column fails its cast.
        /// </summary>
        public void Copy(DataTable dt, IPagePipe obj)
        {
            if (dt.Rows.Count < 1) throw new Exception("Copy Error");
            
            obj.PageID = (int)dt.Rows[0]["PageID"];
            obj.PipeID = (int)dt.Rows[0]["PipeID"];
            obj.PlaceHolderSystemName = (string)dt.Rows[0]["PlaceHolderSystemName"];
            obj.Title = (string)dt.Rows[0]["Title"];
            obj.RecordOrder = (int)dt.Rows[0]["RecordOrder"];
            obj.OperatorID = (int)dt.Rows[0]["OperatorID"];      
        }

        private void Load()
        {
            DataTable dt = sk.dordelix.coonda.Data.Coonda.PagePipeData.GetEntityFromDB(this.PagePipeID);
            Copy(dt,this);
        }
        
        public void Save()
        {
            SPReturn spRet = null;

            if (PagePipeID == 0) {
                spRet = PagePipeData.Insert(this);
                // Keeping the returned identity turns the next Save on this object into an update.
                PagePipeID = spRet.ReturnIdentity;
            }
            else {
                spRet = PagePipeData.Update(this);
            }

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }

        public void Delete()
        {
            SPReturn spRet = null;

            spRet = PagePipeData.Delete(this);

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }
    }
}
