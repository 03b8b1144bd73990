/*
 * Describes one pipe of a page: its name, title, position, whether it is shown without
 * authorization, and its modules.
 */
using System.Collections.Generic;

namespace coonda.conf
{
	public class PipeModel
	{
		private string m_name;
		private bool m_is_public;
		private string m_position;
		private string m_title;

		/// <summary>
		/// Order matters: the executor uses the first module as the generator and the last as the
		/// serializer.
		/// </summary>
		private List<ModuleModel> modules = new List<ModuleModel>();

		public PipeModel(string name)
		{
			m_name = name;
		}

		public void addModule(ModuleModel module)
		{
			this.modules.Add(module);
		}

		public List<ModuleModel> Modules
		{
			get { return this.modules; }
			set { this.modules = value; }
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public bool IsPublic
		{
			get { return m_is_public; }
			set { m_is_public = value; }
		}

		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		public string Position
		{
			get { return m_position; }
			set { m_position = value; }
		}
	}
}
