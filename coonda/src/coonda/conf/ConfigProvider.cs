/*
 * Loads five XML configuration files from a bin/config folder under the application base
 * directory, one XmlDocument each, and joins them into page models on demand. Initialize (or
 * reloadAll) must run before the lookup methods, which dereference the documents without null
 * checks. The sitemap names a page's pipes, the pipe definitions list each pipe's visibility and
 * modules, the modules list gives each module's type and library, and named confs expand into
 * key/value parameters. Each lookup goes through GetElementById, which only matches attributes
 * declared as ID type in the document's DTD.
 */
using System;
using System.Xml;
using soltelio;

namespace coonda.conf
{
	public class ConfigProvider
	{
		/// <summary>
		/// Paths are fixed when the provider is constructed; each reload method reads from one of
		/// these five paths.
		/// </summary>
		private String mainconf_file_path = AppDomain.CurrentDomain.BaseDirectory + "bin/config/mainconf.xml";
		private XmlDocument mainconf_dom;
		private String sitemap_file_path = AppDomain.CurrentDomain.BaseDirectory + "bin/config/sitemap.xml";
		private XmlDocument sitemap_dom;
		private String pipedef_file_path = AppDomain.CurrentDomain.BaseDirectory + "bin/config/pipedef.xml";
		private XmlDocument pipedef_dom;
		private String moduleconf_file_path = AppDomain.CurrentDomain.BaseDirectory + "bin/config/moduleconf.xml";
		private XmlDocument moduleconf_dom;
		private String modules_file_path = AppDomain.CurrentDomain.BaseDirectory + "bin/config/modules.xml";
		private XmlDocument modules_dom;
		
		/// <summary>
		/// Failures are logged per file but not reported back, because reloadAll discards each
		/// reload result.
		/// </summary>
		public void Initialize()
		{
			reloadAll();
		}
		
		public bool reloadMainConf()
		{
			// The field is replaced before Load, so a failed load leaves an empty document instead
			// of the previous contents, and later lookups on it return no elements.
			mainconf_dom = new XmlDocument();
			try
			{
				mainconf_dom.Load(mainconf_file_path);
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry("Unable to load MainConf ! Exception details:\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
			return true;
		}
		
		public bool reloadSitemap()
		{
			sitemap_dom = new XmlDocument();
			try
			{
				sitemap_dom.Load(sitemap_file_path);
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry("Unable to load SiteMap ! Exception details:\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
			return true;
		}
		
		public bool reloadPipedef()
		{
			pipedef_dom = new XmlDocument();
			try
			{
				pipedef_dom.Load(pipedef_file_path);
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry("Unable to load PipeDef ! Exception details:\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
			return true;
		}
		
		public bool reloadModuleConfig()
		{
			moduleconf_dom = new XmlDocument();
			try
			{
				moduleconf_dom.Load(moduleconf_file_path);
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry("Unable to load ModuleConfig ! Exception details:\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
			return true;
		}
		
		public bool reloadModules()
		{
			modules_dom = new XmlDocument();
			try
			{
				modules_dom.Load(modules_file_path);
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry("Unable to load Modules list ! Exception details:\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Each file is loaded independently; a failure in one does not stop the remaining loads.
		/// </summary>
		public void reloadAll()
		{
			reloadMainConf();
			reloadSitemap();
			reloadPipedef();
			reloadModuleConfig();
			reloadModules();
		}
		
		public String getMainConfParam(String key)
		{
			// Returns null both for an unknown key and when the matching element is not registered
			// as an ID through a DTD.
			XmlElement element = mainconf_dom.GetElementById(key);
			if(element != null)
				return element.GetAttribute("value");
			else
				return null;
		}
		
		/// <summary>
		/// Builds the page by walking sitemap pipes, then pipedef modules, then modules.xml
		/// entries, then moduleconf params; returns null if the page id is not found.
		/// </summary>
		public PageModel getPageModel(String page_id)
		{
			XmlElement page = sitemap_dom.GetElementById(page_id);
			if(page != null)
			{
				PageModel page_model = new PageModel(page.GetAttribute("id"));
				page_model.Layout = page.GetAttribute("layout");
				page_model.Title = page.GetAttribute("title");
				XmlNodeList pipes = page.GetElementsByTagName("pipe");
				// GetElementsByTagName searches all descendants, so nested pipe elements are
				// picked up too.
				foreach(XmlElement pipe in pipes)
				{
					PipeModel pipe_model = new PipeModel(pipe.GetAttribute("name"));
					pipe_model.Position = pipe.GetAttribute("position");
					pipe_model.Title = pipe.GetAttribute("title");
					XmlElement pipe_config = pipedef_dom.GetElementById(pipe.GetAttribute("name")); //Config of the pipe in the pipedef file
					if(pipe_config == null)
					{
						//If the pipe is not defined in PipeDef we just jump to the next pipe, after warning the admin
						Console.WriteLine("Pipe definition for " + pipe.GetAttribute("name") + " is missing !");
						// Skipping here means a pipe with no definition is never added to the page
						// at all.
						continue;
					}
					//We set the visibility
					try
					{
						// Only a value that parses to exactly 1 makes the pipe public; 0, 2, a
						// missing attribute or non-numeric text all leave it private.
						if(int.Parse(pipe_config.GetAttribute("public")) == 1)
							pipe_model.IsPublic = true;
						else
							pipe_model.IsPublic = false;
					}
					catch
					{
						//If error, we presume the pipe is not public
						pipe_model.IsPublic = false;
					}
					XmlNodeList modules = pipe_config.GetElementsByTagName("module"); //Modules used by this pipe
					foreach(XmlElement module in modules)
					{
						String module_id = module.GetAttribute("id");
						XmlElement module_general_config = modules_dom.GetElementById(module_id); //Config of the module in modules.xml
						if(module_general_config == null)
						{
							//If the module is not defined in modules.xml we just jump to the next viewmodule, after warning the admin
							Console.WriteLine("Undefined module " + module_id + " used in pipe " + pipe.GetAttribute("name"));
							continue;
						}
						ModuleModel module_model = new ModuleModel(module_id, module_general_config.GetAttribute("type"), module_general_config.GetAttribute("lib"));
						XmlNodeList module_confs = module.GetElementsByTagName("conf"); //Configs of the module (in moduleconf.xml)
						// The conf names come from the module element inside the pipe definition
						// and are resolved against moduleconf.xml, so the same module can be
						// configured differently in each pipe.
						foreach(XmlElement module_conf_model in module_confs)
						{
							String conf_id = module_conf_model.GetAttribute("name");
							XmlElement module_conf = moduleconf_dom.GetElementById(conf_id);
							if(module_conf != null)
							{
								XmlNodeList module_conf_params = module_conf.GetElementsByTagName("param");
								foreach(XmlElement param in module_conf_params)
									module_model.addConfigParam(param.GetAttribute("name"), param.GetAttribute("value"));
							}
							else
							{
								//We do nothing if the <conf> item in a module declaration is not matched in moduleconf.xml
							}
						}
						// A module is added only after all its conf parameters are collected; if
						// two confs share a parameter name, addConfigParam decides the outcome.
						pipe_model.addModule(module_model);
					}
					page_model.addPipe(pipe_model);
				}
				return page_model;
			}
			else
			{
				// The warning is logged here, but the method itself only returns null.
				CoondaLoger.addEntry("No page with ID " + page_id + " in sitemap, redirecting to mainpage", System.Diagnostics.EventLogEntryType.Warning);
				return null;
			}
		}
	}
}
