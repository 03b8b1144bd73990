/*
 * Holds one configuration parameter value, identified by ConfigID and ParamSystemName, and moves
 * it to and from the database through ConfigParamData. The keyed constructor either loads the
 * value at once or sets blank defaults with the current user as operator. Save and Delete send the
 * object to stored procedures and turn any status other than 1 into an exception carrying the
 * procedure's message.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Objects.Coonda
{
    public class ConfigParam : IConfigParam
    {
        #region
        private int m_ConfigID;
        private string m_ParamSystemName;
        private string m_ParamValue;

        private int m_OperatorID;

        #endregion
        #region Constructors
        public ConfigParam()
        {
        }

        /// <summary>
        /// A non-empty name triggers Load whatever LoadFromDB says; a null name throws on Length.
        /// </summary>
        public ConfigParam(int ConfigID, string ParamSystemName, bool LoadFromDB)
        {
            m_ConfigID = ConfigID;
            m_ParamSystemName = ParamSystemName;

            if ((this.m_ParamSystemName.Length != 0) || (LoadFromDB))
            {
				Load();
				return;
            }

            // Reached only when the name is empty and LoadFromDB is false. The strings are
            // blanked, the operator becomes the current user's id, and ConfigID keeps the value
            // passed in.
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

		public int ConfigID
        {
            get { return this.m_ConfigID; }
            set { this.m_ConfigID = value; }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Copies only ParamValue and OperatorID from the first row into obj; the keys stay as the
        /// caller set them. A NULL in either column arrives as DBNull, and the cast throws
        /// InvalidCastException.
        /// </summary>
        public void Copy(DataTable dt, IConfigParam obj)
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
            DataTable dt = ConfigParamData.GetEntityFromDB(this.ConfigID, this.ParamSystemName);
            this.Copy(dt, this);
        }

        public void Save()
        {
            SPReturn ret = null;
            ret = ConfigParamData.Update(this);

            // A ReturnValue of 1 is the only accepted status; any other value becomes an Exception
            // with the procedure's message.
            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
        }

        public void Delete()
        {
            SPReturn ret = null;

            ret = ConfigParamData.Delete(this);

            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);

        }

        #endregion
    }
}
