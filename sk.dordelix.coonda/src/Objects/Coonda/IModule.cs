/*
 * Module record: ID, type, system name, description, library name, status and operator ID, plus
 * Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IModule
	{
		int ModuleID{get;set;}
		string ModuleType{get;set;}
		string ModuleSystemName{get;set;}
		string ModuleDescription{get;set;}
		string LibraryName{get;set;}
		string Status{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IModule obj);
	}

}
