/*
 * Writes a whole Ontology to a stream as an RDF/XML document in a fixed order. First come a
 * doctype with one entity per namespace, the rdf:RDF root with namespace declarations and
 * defaults, and an owl:Ontology header. Then come classes, object properties, datatype properties
 * and, if exportInstances is set, instances. Each item writes itself through ToXml. The two
 * instance events hand the open writer to handlers just before and just after the instances.
 */
namespace Lanteno.Core
{
    using System;
    using System.IO;
    using System.Xml;

    [Obsolete]
    public class XmlOntologyExporter : OntologyExporter
    {
        public class XmlExportStatusEventArgs : EventArgs
        {
            private XmlWriter writer;

            public XmlExportStatusEventArgs(XmlWriter writer)
            {
                this.writer = writer;
            }

            public XmlWriter Writer
            {
                get
                {
                    return writer;
                }
            }
        }
        public delegate void XmlExportStatusHandler(object sender, XmlExportStatusEventArgs e);

        public event XmlExportStatusHandler InstancesExporting;
        public event XmlExportStatusHandler InstancesExported;

        private Stream stream;

        public XmlOntologyExporter(Stream stream)
        {
            this.stream = stream;
        }

        public override void Export(Ontology ontology)
        {
            // Closing this writer at the end also closes the stream, so one exporter serves one
            // Export call.
            XmlTextWriter xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.Namespaces = true;

            xmlWriter.WriteStartDocument();

            // The namespace declarations and datatypes below are written as entity references,
            // so the doctype declares one entity per namespace.
            System.Text.StringBuilder entities = new System.Text.StringBuilder();
            foreach (OwlNamespace ns in ontology.Namespaces)
                entities.AppendLine(string.Format("\t<!ENTITY {0} \"{1}\" >", ns.Name, ns.BaseNamespace));
            xmlWriter.WriteDocType("rdf:RDF", null, null, entities.ToString());

            xmlWriter.WriteStartElement("rdf", "RDF", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");

            foreach (OwlNamespace ns in ontology.Namespaces)
                ns.ToXml(xmlWriter);

            // A null or empty default namespace falls back to a fixed unnamed-ontology URI, and
            // xml:base below does the same.
            xmlWriter.WriteAttributeString("xmlns", string.IsNullOrEmpty(ontology.DefaultNamespace) ? "http://www.owl-ontologies.com/unnamed.owl#" : ontology.DefaultNamespace);
            xmlWriter.WriteAttributeString("xml", "base", null, string.IsNullOrEmpty(ontology.BaseNamespace) ? "http://www.owl-ontologies.com/unnamed.owl" : ontology.BaseNamespace);

            xmlWriter.WriteStartElement("Ontology", "http://www.w3.org/2002/07/owl#");
            // An empty rdf:about resolves to the document's base URI, which the xml:base attribute
            // above sets.
            xmlWriter.WriteAttributeString("about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", string.Empty);
            xmlWriter.WriteEndElement();

            // Every reference must resolve, and order follows the ontology's collections.
            foreach (IReference<OwlClass> owlClass in ontology.Classes)
                ExportClass(xmlWriter, owlClass.Resolve());

            foreach (IReference<OwlObjectProperty> owlObjProp in ontology.ObjectProperties)
                owlObjProp.Resolve().ToXml(xmlWriter);

            foreach (IReference<OwlDatatypeProperty> owlDataProp in ontology.DatatypeProperties)
                owlDataProp.Resolve().ToXml(xmlWriter);

            if (exportInstances)
            {
                // Handlers get the writer positioned inside rdf:RDF and may add their own elements
                // before or after the instances.
                OnInstancesExporting(new XmlExportStatusEventArgs(xmlWriter));
                foreach (IReference<OwlInstance> owlInstance in ontology.Instances)
                    ExportInstance(xmlWriter, owlInstance.Resolve());
                OnInstancesExported(new XmlExportStatusEventArgs(xmlWriter));
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();
            xmlWriter.Close();
        }

        private void ExportClass(XmlWriter writer, OwlClass owlClass)
        {
            owlClass.ToXml(writer);
        }

        private void ExportProperty(XmlWriter writer, OwlProperty owlProperty)
        {
            owlProperty.ToXml(writer);
        }

        private void ExportInstance(XmlWriter writer, OwlInstance owlInstance)
        {
            owlInstance.ToXml(writer);
        }

        /// <summary>
        /// Raised only when there is a subscriber; derived exporters can override it to change or
        /// suppress the event.
        /// </summary>
        protected virtual void OnInstancesExporting(XmlExportStatusEventArgs e)
        {
            if (InstancesExporting != null)
                InstancesExporting(this, e);
        }

        protected virtual void OnInstancesExported(XmlExportStatusEventArgs e)
        {
            if (InstancesExported != null)
                InstancesExported(this, e);
        }

    }

}
