/*
 * Page record linked to a layout by LayoutID, with name, description, status and Copy from a
 * DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IPage
	{
		int PageID{get;set;}
		int LayoutID{get;set;}
		string PageSystemName{get;set;}
		string PageDescription{get;set;}
		string Status{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IPage obj);
	}

}
