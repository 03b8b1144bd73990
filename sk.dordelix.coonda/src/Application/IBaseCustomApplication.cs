/*
 * Contract exposed through CustomApplication.Current: settings, the logged-in User, and isLogged.
 */
using sk.dordelix.coonda.Objects.UserSystem;

namespace sk.dordelix.coonda.Application
{
    public interface IBaseCustomApplication
    {
        string LanguageID { get; set; }
        string ProjectUrl { get; set; }
        string ConndaConfigDirectory { get; set; }
        User User { get; set; }
        bool isLogged();
      
    }
}
