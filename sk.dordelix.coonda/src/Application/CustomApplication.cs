using System.Data.SqlClient;

using sk.dordelix.coonda.Data.Coonda;

namespace sk.dordelix.coonda.Application
{
	/// <summary>
	/// Triedna definujuca generalnu Application kruciciu cely projekt
	/// </summary>
	public class CustomApplication<T>
	{

		#region Members

		/// <summary>
		/// Singleton Instance
		/// </summary>
		protected static object _Current = null;

		#endregion


		#region Properties

		/// <summary>
		/// Vrati Singleton Custom Application
		/// </summary>
		/// <returns></returns>
		public static T Current
		{
            
			get
			{
				// Static fields of a generic class exist once per type argument, so each T has its
				// own _Current. The cast throws InvalidCastException if the stored object is not a
				// T, and returns null while _Current is unset and T is a reference type.
				return (T)_Current;
			}
		}

		#endregion
	}
}
