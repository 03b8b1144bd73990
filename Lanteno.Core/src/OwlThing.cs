/*
 * Predefined OWL class whose URI is the prefixed name owl:Thing.
 */
namespace Lanteno.Core
{
    public class OwlThing : OwlClass
    {
        public OwlThing()
            : base("owl:Thing")
        { }
    }
}
