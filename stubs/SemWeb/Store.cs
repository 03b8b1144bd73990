// Replacement for the SemWeb library's in-memory store and RDF/XML reader (SemWeb.Store,
// MemoryStore, RdfXmlReader, Statement): only the members Privavel.Factic calls. The reader
// covers the common RDF/XML forms: node elements (rdf:about, rdf:ID, rdf:nodeID, typed nodes),
// property elements with rdf:resource / rdf:nodeID, literals with xml:lang or rdf:datatype,
// nested node elements, rdf:parseType="Resource" and property attributes.
using System;
using System.Collections.Generic;
using System.Xml;

namespace SemWeb
{
    public struct Statement
    {
        public readonly Entity Subject;
        public readonly Entity Predicate;
        public readonly Resource Object;

        public Statement(Entity subject, Entity predicate, Resource obj)
        {
            Subject = subject;
            Predicate = predicate;
            Object = obj;
        }
    }

    public abstract class Store
    {
        private readonly List<Statement> statements = new List<Statement>();

        /// <summary>Adds every statement the reader produces.</summary>
        public void Import(RdfXmlReader source)
        {
            // The statements are collected into a private list, and no member reads them back;
            // SemWeb's Store lets callers query its statements, for example through Select.
            source.Read(statements.Add);
        }
    }

    public class MemoryStore : Store
    {
    }

    public class RdfXmlReader
    {
        private const string RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private readonly string path;
        private Action<Statement> add;
        private readonly Dictionary<string, Entity> namedBlankNodes = new Dictionary<string, Entity>();

        public RdfXmlReader(string file)
        {
            path = file;
        }

        internal void Read(Action<Statement> add)
        {
            this.add = add;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
                document.Load(reader);
            XmlElement root = document.DocumentElement;
            if (root.NamespaceURI == RDF && root.LocalName == "RDF")
            {
                foreach (XmlNode node in root.ChildNodes)
                    if (node is XmlElement) ReadNode((XmlElement)node);
            }
            else
                ReadNode(root);
        }

        /// <summary>
        /// SemWeb gives blank nodes their own BNode type, while this stub uses an Entity with a
        /// null URI. Blank nodes are therefore told apart only by object identity, and an
        /// rdf:nodeID label keeps its identity only within one Read.
        /// </summary>
        private Entity NewBlank()
        {
            return new Entity(null);
        }

        private static string Resolve(XmlElement e, string reference)
        {
            string baseUri = Inherited(e, "base") ?? e.BaseURI;
            if (string.IsNullOrEmpty(baseUri)) return reference;
            if (reference.StartsWith("#")) return baseUri.Split('#')[0] + reference;
            return new Uri(new Uri(baseUri), reference).AbsoluteUri;
        }

        private Entity Blank(string nodeId)
        {
            Entity entity;
            if (!namedBlankNodes.TryGetValue(nodeId, out entity))
            {
                entity = NewBlank();
                namedBlankNodes.Add(nodeId, entity);
            }
            return entity;
        }

        private Entity ReadNode(XmlElement e)
        {
            Entity subject;
            if (e.HasAttribute("about", RDF)) subject = new Entity(Resolve(e, e.GetAttribute("about", RDF)));
            else if (e.HasAttribute("ID", RDF)) subject = new Entity(Resolve(e, "#" + e.GetAttribute("ID", RDF)));
            else if (e.HasAttribute("nodeID", RDF)) subject = Blank(e.GetAttribute("nodeID", RDF));
            else subject = NewBlank();

            if (!(e.NamespaceURI == RDF && e.LocalName == "Description"))
                add(new Statement(subject, new Entity(RDF + "type"), new Entity(e.NamespaceURI + e.LocalName)));
            ReadPropertyAttributes(e, subject);
            foreach (XmlNode node in e.ChildNodes)
                if (node is XmlElement) ReadProperty((XmlElement)node, subject);
            return subject;
        }

        private void ReadPropertyAttributes(XmlElement e, Entity subject)
        {
            foreach (XmlAttribute a in e.Attributes)
            {
                if (a.NamespaceURI == RDF || a.Prefix == "xml" || a.Prefix == "xmlns" || a.Name == "xmlns" || a.NamespaceURI == "") continue;
                add(new Statement(subject, new Entity(a.NamespaceURI + a.LocalName), new Literal(a.Value, Language(e))));
            }
        }

        private static string Language(XmlElement e)
        {
            string lang = Inherited(e, "lang");
            return lang == "" ? null : lang;
        }

        /// <summary>The value of xml:base or xml:lang on the element or its nearest ancestor.</summary>
        private static string Inherited(XmlElement e, string name)
        {
            for (XmlElement n = e; n != null; n = n.ParentNode as XmlElement)
                if (n.HasAttribute(name, "http://www.w3.org/XML/1998/namespace"))
                    return n.GetAttribute(name, "http://www.w3.org/XML/1998/namespace");
            return null;
        }

        private void ReadProperty(XmlElement e, Entity subject)
        {
            Entity predicate = new Entity(e.NamespaceURI + e.LocalName);
            XmlElement child = null;
            foreach (XmlNode node in e.ChildNodes)
                if (node is XmlElement) { child = (XmlElement)node; break; }

            Resource obj;
            if (e.HasAttribute("resource", RDF)) obj = new Entity(Resolve(e, e.GetAttribute("resource", RDF)));
            else if (e.HasAttribute("nodeID", RDF)) obj = Blank(e.GetAttribute("nodeID", RDF));
            else if (e.GetAttribute("parseType", RDF) == "Resource")
            {
                Entity blank = NewBlank();
                foreach (XmlNode node in e.ChildNodes)
                    if (node is XmlElement) ReadProperty((XmlElement)node, blank);
                obj = blank;
            }
            else if (child != null) obj = ReadNode(child);
            else if (e.Attributes.Count > 0 && !e.HasAttribute("datatype", RDF) && HasPropertyAttributes(e))
            {
                Entity blank = NewBlank();
                ReadPropertyAttributes(e, blank);
                obj = blank;
            }
            else obj = new Literal(e.InnerText, Language(e));
            add(new Statement(subject, predicate, obj));
        }

        private static bool HasPropertyAttributes(XmlElement e)
        {
            foreach (XmlAttribute a in e.Attributes)
                if (a.NamespaceURI != RDF && a.Prefix != "xml" && a.Prefix != "xmlns" && a.Name != "xmlns" && a.NamespaceURI != "") return true;
            return false;
        }
    }
}
