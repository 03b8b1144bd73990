/*
 * An empty class with only a default constructor.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace coonda.main
{
	class COONDA
	{
		public COONDA()
		{
		}
	}
}
