/*
 * Pairs a group with a pipe through GroupID and PipeID; PositionID is a string, unlike the numeric
 * IDs.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.UserSystem
{
	public interface IPosition
	{
		int GroupID{get;set;}
		string GroupTitle{get;set;}
		int PipeID{get;set;}
		string PositionID{get;set;}
		int OperatorID{get;set;}
		
		void Copy(DataTable dt, IPosition obj);
	}

}
