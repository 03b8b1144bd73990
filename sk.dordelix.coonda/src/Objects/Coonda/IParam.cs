/*
 * Parameter name and value belonging to a module, with operator ID and Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IParam
	{
		string ParamSystemName{get;set;}
		string ParamValue{get;set;}
		int ModuleID{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IParam obj);
	}

}
