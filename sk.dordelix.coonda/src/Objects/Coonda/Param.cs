/*
 * Holds one module parameter value, identified by ModuleID and ParamSystemName, and reads and
 * writes it through ParamData the same way ConfigParam uses ConfigParamData. The keyed constructor
 * either loads the value at once or fills blank defaults with the current user as operator. Save
 * and Delete throw the procedure's message unless the status is 1.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class Param : IParam
    {
        #region
		private int m_ModuleID;
        private string m_ParamSystemName;
        private string m_ParamValue;

        private int m_OperatorID;

        #endregion
        #region Constructors
        public Param()
        {
        }

        /// <summary>
        /// Loading is chosen by a non-empty name, not by ModuleID. A null name throws on Length.
        /// </summary>
        public Param(int ModuleID, string ParamSystemName, bool LoadFromDB)
        {
            m_ModuleID = ModuleID;
            m_ParamSystemName = ParamSystemName;

            if ((this.m_ParamSystemName.Length != 0) || (LoadFromDB))
            {
				Load();
				return;
            }

            // Used only for an empty name with LoadFromDB false. The strings are blanked and the
            // operator id is taken from CoondaApplication.Current.User, while ModuleID stays as
            // passed.
            m_ParamSystemName = "";
            m_ParamValue = "";
			m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        #endregion

        #region Accessors

        public string ParamSystemName
        {
            get { return this.m_ParamSystemName;}
            set { this.m_ParamSystemName = value;}
        }

        public string ParamValue
        {
            get { return this.m_ParamValue;}
            set { this.m_ParamValue = value;}
        }

        public int OperatorID
        {
            get { return this.m_OperatorID;}
            set { this.m_OperatorID = value;}
        }

		public int ModuleID
		{
			get { return this.m_ModuleID; }
			set { this.m_ModuleID = value; }
		}
        #endregion
        #region Public Methods

        /// <summary>
        /// Takes only ParamValue and OperatorID from the first row. The two keys come from the
        /// constructor, and an empty table throws Copy Error.
        /// </summary>
        public void Copy(DataTable dt, IParam obj)
        {
            if (dt.Rows.Count < 1)
            {
                throw new Exception("Copy Error");    
            }
            obj.ParamValue=(string)dt.Rows[0]["ParamValue"];
            obj.OperatorID = (int)dt.Rows[0]["OperatorID"];
        }

        private void Load()
        {
            DataTable dt = ParamData.GetEntityFromDB(this.ModuleID, this.ParamSystemName);
            this.Copy(dt, this);
        }

        public void Save()
        {
            SPReturn ret = null;
            ret = ParamData.Update(this);

            // Status 1 is success; any other value throws with the message the procedure returned.
            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
        }

        public void Delete()
        {
            SPReturn ret = null;

            ret = ParamData.Delete(this);

            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);

        }

        #endregion
    }
}
