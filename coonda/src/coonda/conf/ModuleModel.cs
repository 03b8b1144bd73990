using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace coonda.conf
{
    /// <summary>
    /// Configuration of one module in a pipe: its library file and the parameters handed to each
    /// module instance.
    /// </summary>
    public class ModuleModel
    {
        private string id;
        private string dll;
        private string type;
        /// <summary>
        /// Dll and confID together form the factory cache key, so models sharing both reuse one
        /// loaded type.
        /// </summary>
        public string confID;
        public Hashtable config;

        /// <summary>
        /// Konstruktor
        /// 
        /// instaciates class members 
        /// ID = "CMS_CMCDisplay"; //
        /// type = "test"; // generator | transformer | serializer    
        /// dll = "/modules/CMC_Display.dll";
        /// </summary>
        public ModuleModel(string id, string type, string lib)
        {
            this.id = id;
            this.type = type;
            this.dll = lib;
            config = new Hashtable();
        }

        /// <summary>
        /// Tato metoda prida parametry pro modul specifikovane v konfiguracnim souboru pro jednotlive roury.
        /// 
        /// expample (CMSDisplay modul konfigurace):
        /// 
        /// 	<modules>
        /// 		<module id = "CMS_CMCDisplay" dll = "/modules/CMC_Display.dll">
        /// 			<param key="Page">
        /// 				MAIN//HOME_PAGE//PAGE
        /// 			</param>
        /// 		</module>
        /// 	</modules>
        /// 
        /// </summary>
        /// <param name = "key">The key.</param>
        /// <param name = "value">Node to string value.</param>
        public void addConfigParam(string key, string value)
        {
            // Assignment through the indexer, so a repeated key overwrites the earlier value
            // instead of throwing as Add would.
            config[key] = value;
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Dll
        {
            get { return dll; }
        }

        public Hashtable Config
        {
            get { return config; }
        }
    }
}
