// Replacement for the SemWeb library's RDF terms (SemWeb.Resource, Entity, Literal, Variable):
// only the members Privavel.Factic calls. A blank node is an Entity without a URI.
using System;

namespace SemWeb
{
    public abstract class Resource
    {
        /// <summary>The resource's URI; null for literals and blank nodes.</summary>
        public virtual string Uri { get { return null; } }
    }

    public class Entity : Resource
    {
        private readonly string uri;

        public Entity(string uri)
        {
            this.uri = uri;
        }

        public override string Uri { get { return uri; } }
    }

    public class Literal : Resource
    {
        private readonly string value;
        private readonly string language;

        public Literal(string value, string language)
        {
            this.value = value;
            this.language = language;
        }

        public string Value { get { return value; } }

        /// <summary>The language tag, or null for an untagged literal.</summary>
        public string Language { get { return language; } }
    }

    public class Variable : Resource
    {
        private readonly string name;

        public Variable(string name)
        {
            this.name = name;
        }

        public string LocalName { get { return name; } }
    }
}
