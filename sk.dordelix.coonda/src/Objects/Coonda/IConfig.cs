/*
 * Configuration record: ID, description, system name, status, operator ID, and Copy from a
 * DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IConfig
	{
		int ConfigID{get;set;}
		string ConfigDescription{get;set;}
		string ConfigSystemName{get;set;}
		string Status{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IConfig obj);
	}

}
