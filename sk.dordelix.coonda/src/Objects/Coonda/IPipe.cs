/*
 * Pipe record: ID, description, system name, status and operator ID, plus Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IPipe
	{
		int PipeID{get;set;}
		string PipeDescription{get;set;}
		string PipeSystemName{get;set;}
		string Status{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IPipe obj);
	}

}
