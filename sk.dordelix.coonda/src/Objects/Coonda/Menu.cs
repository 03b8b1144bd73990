/*
 * Holds one menu entry as an IMenu and moves it to and from the database through MenuData. The
 * second constructor either loads the entry by ID or starts a blank one owned by the current user.
 * Save then inserts when MenuID is 0 and updates otherwise. Save and Delete take only ReturnValue
 * 1 as success and throw with ReturnMessage for anything else.
 */
using System;
using System.Data;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class Menu : IMenu
    {
        private int m_MenuID;
        private string m_MenuTitle;
        private string m_MenuLink;
        private string m_MenuDescription;
        private int m_OperatorID;

        /// <summary>
        /// vytvori prazdnu meta triedu Menu
        /// </summary>
		public Menu()
		{
		}

        /// <summary>
        /// Loads when MenuID is nonzero or LoadFromDB is true, so (0, true) still queries ID 0.
        /// Otherwise the strings start empty and OperatorID takes the current user's ID, which
        /// throws if CoondaApplication.Current or its User is null.
        /// </summary>
        public Menu(int MenuID ,bool LoadFromDB)
        {
            m_MenuID = MenuID;

            if (m_MenuID != 0 || LoadFromDB){
                Load();
                return;
            }

            m_MenuTitle = "";
            m_MenuLink =  "";
            m_MenuDescription = "";
            m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        public int MenuID
        {
            get { return m_MenuID; }
            set { m_MenuID = value;}
        }

        public string MenuTitle
        {
            get { return m_MenuTitle; }
            set { m_MenuTitle = value;}
        }

        public string MenuLink
        {
            get { return m_MenuLink; }
            set { m_MenuLink = value;}
        }

        public string MenuDescription
        {
            get { return m_MenuDescription; }
            set { m_MenuDescription = value;}
        }
        
        public int OperatorID
        {
            get { return m_OperatorID; }
            set { m_OperatorID = value;}
        }


        /// <summary>
        /// Copies the first row only and leaves MenuID untouched, so the key stays as it was set
        /// before. A DBNull in any of the four columns fails its cast.
        /// </summary>
        public void Copy(DataTable dt, IMenu obj)
        {
            if (dt.Rows.Count < 1) throw new Exception("Copy Error");
            
            obj.MenuTitle = (string)dt.Rows[0]["MenuTitle"];
            obj.MenuDescription = (string)dt.Rows[0]["MenuDescription"];
            obj.MenuLink = (string)dt.Rows[0]["MenuLink"];
            obj.OperatorID = (int)dt.Rows[0]["OperatorID"];      
        }

        private void Load()
        {
            DataTable dt = MenuData.GetEntityFromDB(this.MenuID);
            Copy(dt,this);
        }

        public void Save()
        {
            SPReturn spRet = null;

            if (MenuID == 0) {
                spRet = MenuData.Insert(this);
                // The new key is kept, so a later Save on this object updates instead of inserting
                // again.
                MenuID = spRet.ReturnIdentity;
            }
            else {
                spRet = MenuData.Update(this);
            }

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }

        public void Delete()
        {
            SPReturn spRet = null;

            spRet = MenuData.Delete(this);

            if (spRet.ReturnValue != 1) throw new Exception(spRet.ReturnMessage);      
        }
    }
}
