/*
 * User group: ID, title, description, type, status and operator ID, plus Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.UserSystem
{
	public interface IGroup
	{
		int GroupID{get;set;}
		string GroupTitle{get;set;}
		string GroupDescription{get;set;}
		string GroupType{get;set;}
		string Status{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IGroup obj);
	}

}
