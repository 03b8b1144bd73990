using System;

using System.Web;
using System.Xml.Xsl;
using System.Collections;
using System.IO;
using System.Text;

namespace soltelio.abstracts
{
	/// <summary>
	/// Base for every pipeline module; holds the request context, the module's config and a table
	/// shared between modules.
	/// </summary>
	public abstract class AbstractModule
	{

		#region Virtual module variables
		protected Hashtable Config;
		protected HttpContext Vars;
		protected Hashtable sharedMemory;
		#endregion
        
		public AbstractModule(HttpContext Vars, Hashtable Config, Hashtable sharedMemory)
		{
			this.Vars = Vars;
			this.Config = Config;
            this.sharedMemory = sharedMemory;
		}

		#region Public
		public Hashtable setConfig
        {
            set
            {
                Config = value;
            }
        }

        public HttpContext setVars
        {
            set
            {
                Vars = value;
            }
        }
		#endregion

		#region Protected
		protected string streamToString(MemoryStream input)
		{
			// GetBuffer returns the whole internal buffer, including unused capacity past Length,
			// so the decoded text can carry trailing NUL characters.
			string s=System.Text.Encoding.UTF8.GetString(input.GetBuffer());
			// Trailing NULs come from that unused capacity, and a leading U+FEFF from a writer's UTF-8
			// byte order mark, which GetString keeps; without this trim they would appear in the string.
			s = s.Trim(new char[]{'\0', '\uFEFF'}); //for strings with 0x0 at the end or a BOM in front
			s = s.Trim(); //all blank characters at the end
			return s;
		}
		#endregion
	}
}
