/*
 * Holds one group-at-pipe record keyed by GroupID, PipeID and the position string, with GroupTitle
 * and OperatorID as its data. The four-argument constructor either sets the key and calls Load,
 * which reads the row through PositionData.GetEntityFromDB and fills the object through Copy, or
 * resets the key to empty values. Save and Delete pass the whole object to PositionData and turn
 * any ReturnValue other than 1 into an exception carrying ReturnMessage.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.UserSystem;


namespace sk.dordelix.coonda.Objects.UserSystem
{
    /// <summary>
    /// A group placed at a pipe and position; Save always inserts, and there is no update path.
    /// </summary>
    public class Position : IPosition
    {
        #region
        private int m_GroupID;
        private string m_GroupTitle;
        private int m_PipeID;
        private string m_Position;

        private int m_OperatorID;

        #endregion
        #region Constructors
        public Position()
        {
        }

        /// <summary>
        /// A non-zero GroupID, or LoadFromDB true, loads the position stored for GroupID, PipeID
        /// and Position.
        /// </summary>
        public Position(int GroupID, string PipeID, string Position, bool LoadFromDB)
        {
            this.m_GroupID = GroupID;
            if ((this.m_GroupID != 0) || (LoadFromDB))
            {
                // PipeID is parsed only on this path: Convert.ToInt32 turns a null string into 0
                // and throws FormatException on text that is not a number, such as "a1".
                this.m_PipeID = Convert.ToInt32(PipeID);
                this.m_Position = Position;
                this.Load();
                return;
            }

            // Reached only when GroupID is 0 and LoadFromDB is false; the PipeID and Position
            // arguments are then ignored.
            m_GroupID = 0;
            m_PipeID = 0;
            m_Position = "";
            // Only new objects take the current user as operator; loaded ones take OperatorID from
            // the row.
            m_OperatorID = CoondaApplication.Current.User.UserID;
        }

        #endregion

        #region Accessors

        public int GroupID
        {
            get { return this.m_GroupID; }
            set { this.m_GroupID = value; }
        }
        public string GroupTitle
        {
            get { return this.m_GroupTitle; }
            set { this.m_GroupTitle = value; }
        }
        public int PipeID
        {
            get { return this.m_PipeID; }
            set { this.m_PipeID = value; }
        }
        public string PositionID
        {
            get { return this.m_Position; }
            set { this.m_Position = value; }
        }

        public int OperatorID
        {
            get { return this.m_OperatorID;}
            set { this.m_OperatorID = value;}
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Only GroupTitle and OperatorID are copied; the key fields are left as they are.
        /// </summary>
        public void Copy(DataTable dt, IPosition obj)
        {
            if (dt.Rows.Count < 1)
            {
                throw new Exception("Copy Error");    
            }
            // Only the first row is read; a DBNull GroupTitle or OperatorID makes its cast throw
            // InvalidCastException.
            obj.GroupTitle=(string)dt.Rows[0]["GroupTitle"];
			obj.OperatorID = (int)dt.Rows[0]["OperatorID"];

        }

        private void Load()
        {
            DataTable dt = PositionData.GetEntityFromDB(this.GroupID, this.PipeID, this.PositionID);
            this.Copy(dt, this);
        }

        public void Save()
        {
            SPReturn ret = null;
            
            ret = PositionData.Insert(this);


            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);
        }

        public void Delete()
        {
            SPReturn ret = null;

            ret = PositionData.Delete(this);

            if (ret.ReturnValue != 1) throw new Exception(ret.ReturnMessage);

        }

        #endregion
    }
}
