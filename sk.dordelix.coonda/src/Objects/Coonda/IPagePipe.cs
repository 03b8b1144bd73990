/*
 * Links a page to a pipe with a RecordOrder, placeholder system name and title; Copy takes a
 * DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.Coonda
{
	public interface IPagePipe
	{
		int PagePipeID{get;set;}
		int PageID{get;set;}
		int PipeID{get;set;}
		int RecordOrder{get;set;}
		string PlaceHolderSystemName{get;set;}
		string Title{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IPagePipe obj);
	}

}
