using System;
using System.Collections;
using System.Reflection;
using System.Web;

using coonda.conf;
using soltelio;
using soltelio.abstracts;

namespace coonda.modules
{
	public static class CoondaModuleFactory
	{
		/// <summary>
		/// A process-wide cache of loaded module types keyed by library and confID; Synchronized
		/// makes writes safe for concurrent requests.
		/// </summary>
		private static Hashtable ModuleList = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Returns true when the key is already cached or the assembly loaded, and false only when
		/// loading throws.
		/// </summary>
		public static bool LoadModule(string moduleName, string key)
		{
			/*
			 * Method load dll lib and create CoondaModule objects from it.
			 * CoondaModule objects saves in Factory class.
			 * CoondaModules are initialized with reflection assembly object.
			 * For use CoondaModule help method createNewInstance()
			 */ 

			// is alredy laod
			if(IsModuleLoaded(key)) return true;

			// Libraries are loaded by file name from bin/modules under the application base
			// directory.
			try
			{
				// load assembly
				Assembly assembly = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + "bin/modules/" + moduleName);

				// find all types in loaded assembly
				Type[] exportedTypes = assembly.GetTypes();
				// go on all finde assemblies 
				for(int i = 0; i < exportedTypes.Length; i++)
				{
					Type type = exportedTypes[i];

					// find the first valid modle (valid base class) and add it to 
					string baseTypeName = type.BaseType.ToString();
					// Only the immediate base type name is compared, so only direct subclasses of
					// the three abstracts count, and the first match wins.
					if (baseTypeName == "soltelio.abstracts.AbstractGenerator"
						|| baseTypeName == "soltelio.abstracts.AbstractSerializer"
						|| baseTypeName == "soltelio.abstracts.AbstractTransformer")
					{
						// create CoondaModule object and add it to factory
						ModuleList[key] = new CoondaModule(type.FullName, assembly);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				CoondaLoger.addEntry("Loadmodule failed on module " + moduleName + ". Exception: " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
				return false;
			}

			// return true, all is ok.
			return true;
		}

		/// <summary>
		/// Determines whether modul is loaded
		/// </summary>
		public static bool IsModuleLoaded(string key)
		{
			return ModuleList.ContainsKey(key);
		}

		/// <summary>
		/// Gets the modules.
		/// </summary>
		/// <value>The modules.</value>
		public static Hashtable Modules
		{
			get { return ModuleList; }
		}		

		/// <summary>
		/// Metoda vraci instatnci objektu hotoveho modulu odpovidajiho parametrum ze zasebou objektu.
		/// </summary>
		/// <param name="mm">Objekt ModuleModelu</param>
		/// <param name="context">objekt inerni fronty</param>
		/// <returns>Modul</returns>
		public static AbstractModule getModule(ModuleModel mm, HttpContext context,Hashtable sharedMemory)
		{
			// secure not alredy load.
			string key = mm.Dll + "_" + mm.confID;

			// load module (if is alredy loaded is ignore)
			if(!LoadModule(mm.Dll, key))
			{
				// load module failed
				CoondaLoger.addEntry("Method getModule  failed", System.Diagnostics.EventLogEntryType.Error);
				return null;
			}

			// create new instance of choosed module
			CoondaModule module = ModuleList[key] as CoondaModule;
			// Each call builds a fresh instance; only the type lookup is cached.
			return module.CreateNewInstance(context, mm.Config, sharedMemory);
		}
	}
	/// <summary>
	/// Holds one module type's full name and its assembly so that an instance can be created per
	/// request.
	/// </summary>
	internal class CoondaModule
	{
		private string name;
		private Assembly assembly;

		/// <summary>
		/// Konstruktor Coonda modules
		/// </summary>
		/// <param name="name">module name</param>
		/// <param name="assembly">Assembly DLL knihovny</param>
		public CoondaModule(string name, Assembly assembly)
		{
			this.name = name;
			this.assembly = assembly;
		}

		/// <summary>
		/// Create new instance of loaded module (vraci hotovy modul s prednastavenym ioQueen objektem)
		/// </summary>
		/// <param name="context">Inerni fronta</param>
		/// <returns>hotovy modul</returns>
		public AbstractModule CreateNewInstance(HttpContext context, Hashtable conf,Hashtable sharedMemory)
		{
			// The type needs a public instance constructor taking the context, the config table
			// and sharedMemory, otherwise CreateInstance throws; an unknown type name yields null.
			AbstractModule retVal = (AbstractModule)assembly.CreateInstance(name, false, BindingFlags.Public |
											BindingFlags.Instance,
										null, new object[] {context, conf, sharedMemory}, null, null);
			if (retVal != null)
				return retVal;
			else
			{
				Console.WriteLine("ModuleInstance: {0} not created !!!", this.name);
				return null;
			}
		}
	}
}
