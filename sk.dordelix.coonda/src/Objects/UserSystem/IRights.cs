/*
 * Pairs a group, with its title, with a pipe; also carries operator ID and Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.UserSystem
{
	public interface IRights
	{
		int GroupID{get;set;}
		string GroupTitle{get;set;}
		int PipeID{get;set;}
		int OperatorID{get;set;}

        void Copy(DataTable dt, IRights obj);
    }

}
