/*
 * Represents one layout row and keeps it in step with the database through LayoutData. A nonzero
 * id, or LoadFromDB, makes the constructor load the row at once; otherwise the layout starts blank
 * with the current user as operator. Save chooses between insert and update depending on whether
 * LayoutID is zero. Save and Delete both throw when the procedure reports a status other than 1.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class Layout : ILayout
    {
        #region
        private int m_LayoutID;
        private string m_LayoutSystemName;
        private string m_LayoutType;
        private string m_LayoutDescription;
        private string m_Status;

        private int m_OperatorID;

        #endregion
        #region Constructors
        public Layout()
        {
        }

        public Layout(int LayoutID, bool LoadFromDB)
        {
            this.m_LayoutID = LayoutID;
            // Layout(5, false) loads row 5. Layout(0, true) queries id 0 and throws Copy Error if
            // no such row exists. Layout(0, false) skips the database entirely.
            if ((this.m_LayoutID != 0) || (LoadFromDB))
            {
                Load();
                return;
            }

            m_LayoutSystemName = "";
            m_LayoutType = "";
			m_LayoutDescription = "";
			m_Status = "";
			m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        #endregion

        #region Accessors

        public int LayoutID
        {
            get { return this.m_LayoutID;}
            set { this.m_LayoutID = value;}
        }

        public string Status
        {
            get { return this.m_Status;}
            set { this.m_Status = value;}
        }

        public string LayoutSystemName
        {
            get { return this.m_LayoutSystemName;}
            set { this.m_LayoutSystemName = value;}
        }

        public string LayoutType
        {
            get { return this.m_LayoutType;}
            set { this.m_LayoutType = value;}
        }

        public string LayoutDescription
        {
            get { return this.m_LayoutDescription;}
            set { this.m_LayoutDescription = value;}
        }

        public int OperatorID
        {
            get { return this.m_OperatorID;}
            set { this.m_OperatorID = value;}
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Fills obj from the first row only. LayoutID is not copied, because Load has already set
        /// it before calling Copy. Any NULL column arrives as DBNull, and its cast throws.
        /// </summary>
        public void Copy(DataTable dt, ILayout obj)
        {
            if (dt.Rows.Count < 1)
            {
                throw new Exception("Copy Error");    
            }
            obj.LayoutType=(string)dt.Rows[0]["LayoutType"];
			obj.LayoutSystemName=(string)dt.Rows[0]["LayoutSystemName"];
			obj.LayoutDescription=(string)dt.Rows[0]["LayoutDescription"];
			obj.Status=(string)dt.Rows[0]["Status"];
			obj.OperatorID = (int)dt.Rows[0]["OperatorID"];

        }

        private void Load()
        {
            DataTable dt = LayoutData.GetEntityFromDB(this.LayoutID);
            this.Copy(dt, this);
        }

        public void Save()
        {
            SPReturn ret = null;
            // Zero marks a layout that has never been stored. Insert runs, and the id from
            // ReturnIdentity is kept so the next Save on this object goes to Update.
            if (this.LayoutID == 0)
            {
                ret = LayoutData.Insert(this);
                this.LayoutID = ret.ReturnIdentity;
            }
            else
            {
                ret = LayoutData.Update(this);
            }

            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
        }

        public void Delete()
        {
            SPReturn ret = null;

            ret = LayoutData.Delete(this);

            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);

        }

        #endregion
    }
}
