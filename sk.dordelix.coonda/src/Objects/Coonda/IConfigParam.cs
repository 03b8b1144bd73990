/*
 * Parameter name and value belonging to a configuration, with operator ID and Copy from a
 * DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IConfigParam
	{
		string ParamSystemName{get;set;}
		string ParamValue{get;set;}
		int ConfigID{get;set;}
		int OperatorID{get;set;}

        void Copy(DataTable dt, IConfigParam obj);
	}

}
