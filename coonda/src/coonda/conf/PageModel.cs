/*
 * Holds one page's configuration: its id, layout, title and the ordered pipes that the executor
 * runs and the merger places into the layout. The nested list type adds a lookup by pipe name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace coonda.conf
{
	public class PageModel
	{
		private string m_layout;
		private string m_title;
		private string m_id;
		private string m_ClientData;

		private Hashtable m_GETvars;
		private Hashtable m_POSTvars;




		public class PipeModelList : List<PipeModel>
		{
			/// <summary>
			/// Does a linear, case-sensitive search and returns the first pipe whose name matches;
			/// it throws rather than returning null when there is no match.
			/// </summary>
			public PipeModel getPipeModelByName(string name)
			{
				foreach(PipeModel pm in this)
				{
					if(pm.Name.Equals(name)) return pm;
				}
				throw new Exception("No PipeModel defined in PageModel under '" + name + "'");
			}
		}

		private PipeModelList m_pipes = new PipeModelList();

		public PageModel(string id)
		{
			m_id = id;			
		}

		public void addPipe(PipeModel pipe)
		{
			m_pipes.Add(pipe);
		}

		public PipeModelList Pipes
		{
			get { return m_pipes; }
			set { m_pipes = value; }
		}

		public string ClientData
		{
			get { return m_ClientData; }
			set { m_ClientData = value; }
		}

		public Hashtable GETvars
		{
			get { return m_GETvars; }
			set { m_GETvars = value; }
		}

		public Hashtable POSTvars
		{
			get { return m_POSTvars; }
			set { m_POSTvars = value; }
		}


		public string Layout
		{
			get { return m_layout; }
			set { m_layout = value; }
		}

		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		public string ID
		{
			get { return m_id; }
			set { m_id = value; }
		}
	}
}
