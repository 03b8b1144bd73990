/*
 * User account: numeric UserID, names, email, username, login, password, status and operator ID,
 * plus Copy from a DataTable.
 */
using System.Data;

namespace sk.dordelix.coonda.Objects.UserSystem
{
	public interface IUser
	{
		int UserID{get;set;}
		string FirstName{get;set;}
		string LastName{get;set;}
		string Email{get;set;}
		string Username{get;set;}
		string Status{get;set;}
		string Login{get;set;}
		string Password{get;set;}
		int OperatorID{get;set;}

        void Copy(DataTable dt, IUser obj);
    }

}
