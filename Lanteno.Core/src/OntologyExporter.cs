/*
 * Base for exporters: it carries the instance-export switch, which subclasses read and may change,
 * and the abstract Export entry point.
 */
namespace Lanteno.Core
{
    public abstract class OntologyExporter
    {
        protected bool exportInstances;

        public bool ExportInstances
        {
            get { return exportInstances; }
            set { exportInstances = value; }
        }

        public abstract void Export(Ontology ontology);
    }
}
