/*
 * Menu entry: ID, title, link, description and operator ID, plus Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IMenu
	{
		int MenuID{get;set;}
		string MenuTitle{get;set;}
		string MenuLink{get;set;}
		string MenuDescription{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IMenu obj);
	}

}
