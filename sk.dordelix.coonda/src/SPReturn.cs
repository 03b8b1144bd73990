/*
 * Carries one stored procedure's results. Return comes from the constructor; the other fields are
 * set afterwards and default to 0 or an empty string.
 */
using System.Data.SqlClient;

namespace sk.dordelix.coonda
{
	public class SPReturn
	{
		private int m_ReturnValue = 0;
		private int m_Return = 0;
		private int m_GenericValue = 0;
		private int m_ReturnIdentity = 0;
		private string m_ReturnMessage = "";
		
		public SPReturn(int ret)
		{
			m_Return = ret;
		}
		
		public int GenericValue
		{
			set {m_GenericValue = value;}
			get {return m_GenericValue;}
		}
		
		public int Return
		{
			set {m_Return = value;}
			get {return m_Return;}
		}
		public int ReturnValue
		{
			set {m_ReturnValue = value;}
			get {return m_ReturnValue;}
		}
        
		public int ReturnIdentity
		{
			set {m_ReturnIdentity = value;}
			get {return m_ReturnIdentity;}
		}
		
		public string ReturnMessage
		{
			set {m_ReturnMessage = value;}
			get {return m_ReturnMessage;}
		}

		/// <summary>
		/// Formats every field except Return as HTML lines, e.g.
		/// ReturnValue:1&lt;br&gt;ReturnMessage:&lt;br&gt;ReturnIdentity:0&lt;br&gt;GenericValue:0&lt;br&gt;
		/// for a success with no message.
		/// </summary>
		public override string ToString() 
		{
			string ret = "";
			ret = ret + "ReturnValue:" + ReturnValue.ToString() + "<br>";
			ret = ret + "ReturnMessage:" + ReturnMessage + "<br>";
			ret = ret + "ReturnIdentity:" + ReturnIdentity.ToString() + "<br>";
			ret = ret + "GenericValue:" + GenericValue.ToString() + "<br>";
			return ret;
		}
	}
}
