/*
 * Layout record: ID, type, system name, description, status and operator ID, plus Copy from a
 * DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface ILayout
	{
		int LayoutID{get;set;}
		string LayoutType{get;set;}
		string LayoutSystemName{get;set;}
		string LayoutDescription{get;set;}
		string Status{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, ILayout obj);
	}

}
