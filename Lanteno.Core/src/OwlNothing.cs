/*
 * Predefined OWL class whose URI is the prefixed name owl:Nothing.
 */
namespace Lanteno.Core
{
    public class OwlNothing : OwlClass
    {
        public OwlNothing()
            : base("owl:Nothing")
        { }
    }
}
