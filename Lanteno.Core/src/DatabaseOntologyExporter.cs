/*
 * Writes an in-memory ontology into a database: the ontology row, its namespaces and imports,
 * classes, class links, properties with domains and ranges, and, when instance export is on,
 * instances and their property values. Schema objects go through single-row inserts on the shared
 * OntologyDatabase. Instances and property references are streamed with SqlBulkCopy over one
 * connection in batches of 25000 rows. Bulk rows need database IDs rather than URIs, so the code
 * first reads URI-to-ID maps for types and properties, then reads instance IDs back once the
 * instance rows are written. Imported ontologies not yet stored are loaded and exported
 * recursively, with instance export switched off.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace Lanteno.Core
{
    public class DatabaseOntologyExporter : OntologyExporter
    {
        /// <summary>
        /// Shared by every export method; the bulk path in Export also opens its own SqlConnection
        /// through it.
        /// </summary>
        private OntologyDatabase db;

        public DatabaseOntologyExporter(string connectionString) 
            : this(new OntologyDatabase(connectionString))
        {
        }

        public DatabaseOntologyExporter(OntologyDatabase db)
        {
            this.db = db;
        }

        public OntologyDatabase Database
        {
            get { return db; }
        }

        /// <summary>
        /// Order matters: the ontology and its imports are stored first, then every class, then
        /// links between classes, then properties, and only then instances, whose rows carry type
        /// and property IDs read back from the database.
        /// </summary>
        public override void Export(Ontology ontology)
        {
            ExportOntology(ontology);
            // Two passes over the classes: all classes of this ontology are inserted before
            // ExportTypeMeta links any class to another, so those links are written only after
            // both classes exist.
            foreach (IReference<OwlClass> owlClass in ontology.Classes)
                ExportType(owlClass.Resolve());
            foreach (IReference<OwlClass> owlClass in ontology.Classes)
                ExportTypeMeta(owlClass.Resolve());
            foreach (IReference<OwlObjectProperty> objectProperty in ontology.ObjectProperties)
                ExportProperty(objectProperty.Resolve());
            foreach (IReference<OwlDatatypeProperty> datatypeProperty in ontology.DatatypeProperties)
                ExportProperty(datatypeProperty.Resolve());

            // Set by the caller through ExportInstances; it is false inside the nested Export
            // calls made for imports, so imported ontologies contribute schema only.
            if (exportInstances)
            {
                // export instance
                DataTable instanceTable = new DataTable("Instance");
                // Column order is significant here: both the ordinal mappings below and the
                // argument order of Rows.Add rely on it.
                instanceTable.Columns.Add("OntologyID", typeof(Int32));
                instanceTable.Columns.Add("TypeID", typeof(Int64));
                instanceTable.Columns.Add("Uri", typeof(string));
                instanceTable.Columns.Add("Label", typeof(string));

                DataTable opropTable = new DataTable("ObjectPropertyReference");
                opropTable.Columns.Add("ParentID", typeof(Int64));
                opropTable.Columns.Add("PropertyID", typeof(Int64));
                opropTable.Columns.Add("InstanceID", typeof(Int64));

                DataTable dtypTable = new DataTable("DatatypePropertyReference");
                dtypTable.Columns.Add("ParentID", typeof(Int64));
                dtypTable.Columns.Add("PropertyID", typeof(Int64));
                dtypTable.Columns.Add("Value", typeof(string));

                // One connection serves the three bulk copies and the ID queries. Each reader is
                // closed before the next command or bulk write, because a connection without MARS
                // allows only one open reader.
                SqlConnection con = db.OpenSqlConnection();
                // No external transaction is passed. TableLock takes a bulk-update lock for each
                // copy, each copy may run for 300 seconds, and rows go to the server in batches of
                // 25000, the same figure used below as the flush threshold.
                SqlBulkCopy instanceBcp = new SqlBulkCopy(con, SqlBulkCopyOptions.TableLock, null);
                instanceBcp.DestinationTableName = instanceTable.TableName;
                instanceBcp.BulkCopyTimeout = 300;
                instanceBcp.BatchSize = 25000;

                SqlBulkCopy opropBcp = new SqlBulkCopy(con, SqlBulkCopyOptions.TableLock, null);
                opropBcp.DestinationTableName = opropTable.TableName;
                opropBcp.BulkCopyTimeout = 300;
                opropBcp.BatchSize = 25000;

                SqlBulkCopy dtypBcp = new SqlBulkCopy(con, SqlBulkCopyOptions.TableLock, null);
                dtypBcp.DestinationTableName = dtypTable.TableName;
                dtypBcp.BulkCopyTimeout = 300;
                dtypBcp.BatchSize = 25000;

                // Source column i maps to destination ordinal i + 1, so the copy never fills the
                // destination's first column. For Instance this gives OntologyID to 1, TypeID to
                // 2, Uri to 3 and Label to 4, and the destination tables must keep that order.
                for (int i = 0; i < instanceTable.Columns.Count; i++)
                    instanceBcp.ColumnMappings.Add(i, i + 1);
                for (int i = 0; i < opropTable.Columns.Count; i++)
                    opropBcp.ColumnMappings.Add(i, i + 1);
                for (int i = 0; i < dtypTable.Columns.Count; i++)
                    dtypBcp.ColumnMappings.Add(i, i + 1);

                // retrieve all the relevant IDs
                Dictionary<string, long> idcache = new Dictionary<string, long>();
                // idcache holds type, object-property and datatype-property IDs together in one
                // URI-keyed dictionary; instanceIDs is filled only after the instance rows are
                // written.
                Dictionary<string, long> instanceIDs = new Dictionary<string, long>();
                // Whole tables are read, not only this ontology's rows. Because entries are
                // assigned by index, a URI read twice keeps the last ID, and a URI present in more
                // than one of the three tables keeps the ID from the later query.
                SqlCommand cmd = new SqlCommand("SELECT TypeID, Uri FROM [Type]", con);
                SqlDataReader rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    long id = rd.GetInt64(0);
                    string uri = rd.GetString(1);
                    idcache[uri] = id;
                }
                rd.Close();
                cmd = new SqlCommand("SELECT ID, Uri FROM [ObjectProperty]", con);
                rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    long id = rd.GetInt64(0);
                    string uri = rd.GetString(1);
                    idcache[uri] = id;
                }
                rd.Close();
                cmd = new SqlCommand("SELECT ID, Uri FROM DatatypeProperty", con);
                rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    long id = rd.GetInt64(0);
                    string uri = rd.GetString(1);
                    idcache[uri] = id;
                }
                rd.Close();

                foreach (IReference<OwlInstance> instanceRef in ontology.Instances)
                {
                    OwlInstance instance = instanceRef.Resolve();
                    // Stays null when the instance has no type, which leaves the TypeID cell
                    // without a value.
                    long? typeId = null;
                    if (instance.Type != null)
                    {
                        string typeUri = instance.Type.Uri;
                        long id;
                        // A type URI missing from the preloaded map is fetched on its own and
                        // cached, so each such URI costs at most one query; an attached debugger
                        // also stops here.
                        if (!idcache.TryGetValue(typeUri, out id))
                        {
                            id = db.SelectTypeId(typeUri);
                            idcache[typeUri] = id;
                            if (Debugger.IsAttached)
                                Debugger.Break();
                        }
                        typeId = id;
                    }
                    // Breaks into an attached debugger for URIs over 100 characters.
                    if (instance.Uri.Length > 100 && Debugger.IsAttached)
                        Debugger.Break();
                    // Arguments follow the column order declared above.
                    instanceTable.Rows.Add(
                        instance.Ontology.ID,
                        typeId,
                        instance.Uri,
                        instance.Label);
                    // Flushes whenever the buffer reaches the batch size, so memory never holds
                    // more than 25000 rows. With 60000 instances, the buffer flushes at 25000 and
                    // at 50000 inside the loop, and the last 10000 rows are written after it.
                    if (instanceTable.Rows.Count == instanceBcp.BatchSize)
                    {
                        instanceBcp.WriteToServer(instanceTable);
                        instanceTable.Rows.Clear();
                    }
                }
                if (instanceTable.Rows.Count > 0)
                {
                    instanceBcp.WriteToServer(instanceTable);
                    instanceTable.Rows.Clear();
                }

                // Runs only after every instance row is on the server, so the map now holds the
                // IDs the bulk copy did not supply, for these instances and for any stored before.
                cmd = new SqlCommand("SELECT InstanceID, Uri FROM Instance", con);
                rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    long id = rd.GetInt64(0);
                    string uri = rd.GetString(1);
                    instanceIDs[uri] = id;
                }
                rd.Close();

                // Second pass over the same instances: parent IDs now come from the map, and
                // object and datatype values are buffered into their own tables.
                foreach (IReference<OwlInstance> refInstance in ontology.Instances)
                {
                    string uri = refInstance.Uri;
                    OwlInstance instance = refInstance.Resolve();

                    long parentid = 0;
                    // Any URI missing from the map, whether a parent here or a referenced instance
                    // below, falls back to one lookup and is memoised, so a repeated miss costs no
                    // further query.
                    if (!instanceIDs.TryGetValue(uri, out parentid))
                    {
                        parentid = db.SelectInstanceId(uri);
                        instanceIDs[uri] = parentid;
                    }

                    if (instance.Properties.Object.Count > 0)
                    {
                        foreach (OwlObjectPropertyReference oref in instance.Properties.Object)
                        {
                            string propertyUri = oref.PropertyReference.Uri;
                            long propertyID = 0;
                            if (!idcache.TryGetValue(propertyUri, out propertyID))
                            {
                                propertyID = db.SelectObjectPropertyId(propertyUri);
                                idcache[propertyUri] = propertyID;
                            }
                            string refUri = oref.Referenced.Uri;
                            long refID = 0;
                            if (!instanceIDs.TryGetValue(refUri, out refID))
                            {
                                refID = db.SelectInstanceId(refUri);
                                instanceIDs[refUri] = refID;
                            }
                            opropTable.Rows.Add(
                                parentid,
                                propertyID, 
                                refID);
                            // Same 25000-row flush rule as the instance table, counted separately
                            // for each table, so the two reference buffers flush independently.
                            if (opropTable.Rows.Count == opropBcp.BatchSize)
                            {
                                opropBcp.WriteToServer(opropTable);
                                opropTable.Rows.Clear();
                            }
                        }
                    }
                    foreach (OwlDatatypePropertyReference dref in instance.Properties.Datatype)
                    {
                        string propertyUri = dref.PropertyReference.Uri;
                        long propertyID = 0;
                        if (!idcache.TryGetValue(propertyUri, out propertyID))
                        {
                            propertyID = db.SelectDatatypePropertyId(propertyUri);
                            idcache[propertyUri] = propertyID;
                        }
                        dtypTable.Rows.Add(
                            parentid,
                            propertyID,
                            dref.Value);
                        if (dtypTable.Rows.Count == dtypBcp.BatchSize)
                        {
                            dtypBcp.WriteToServer(dtypTable);
                            dtypTable.Rows.Clear();
                        }
                    }
                }
                // The rows left in both reference tables are written only after every instance has
                // been processed.
                if (opropTable.Rows.Count > 0)
                {
                    opropBcp.WriteToServer(opropTable);
                    opropTable.Rows.Clear();
                }
                if (dtypTable.Rows.Count > 0)
                {
                    dtypBcp.WriteToServer(dtypTable);
                    dtypTable.Rows.Clear();
                }
                con.Close();
            }
        }
               
        /// <summary>
        /// Stores the ontology row, then a namespace built from the base namespace, one built from
        /// the default namespace, and each declared namespace, and finally records every import.
        /// Export calls this before anything else, and it may recurse back into Export for imports.
        /// </summary>
        public void ExportOntology(Ontology ontology)
        {
            db.InsertOntology(ontology);
            OwlNamespace baseNs = new OwlNamespace("xml", "base", ontology.BaseNamespace);
            OwlNamespace defaultNs = new OwlNamespace(String.Empty, "xmlns", ontology.DefaultNamespace);
            db.InsertNamespace(ontology, baseNs);
            db.InsertNamespace(ontology, defaultNs);
            foreach (OwlNamespace ns in ontology.Namespaces)
                db.InsertNamespace(ontology, ns);
            // NOTE: Export of instances are disabled when exporting imports!
            bool savedExportInstances = exportInstances;
            exportInstances = false;
            try
            {
                foreach (OwlNamespace import in ontology.Imports)
                {
                    db.InsertImport(ontology, import);
                    // An import equal to the listed string with its trailing '#' trimmed is
                    // recorded by InsertImport but is neither loaded nor exported.
                    if (import.BaseNamespace == "http://purl.org/dc/elements/1.1/#".TrimEnd('#'))
                        continue;
                    // An import is loaded from its base namespace URI and exported only when
                    // SelectOntology finds nothing, so an ontology already stored is not exported
                    // again; new Uri throws if the namespace is not a valid absolute URI.
                    Ontology importedOntology = db.SelectOntology(import.BaseNamespace, false);
                    if (importedOntology == null)
                    {
                        OntologyLoader importLoader = new OntologyLoader();
                        Uri importUri = new Uri(import.BaseNamespace);
                        importLoader.Load(importUri);
                        importedOntology = importLoader.Ontology;
                        // Recursive: the nested Export runs ExportOntology for the import's own
                        // imports, with exportInstances already false.
                        Export(importedOntology);
                    }
                }
            }
            finally
            {
                // Restored also when an import fails to load or export.
                exportInstances = savedExportInstances;
            }
        }

        #region Type export methods
        public void ExportType(OwlClass owlClass)
        {
            ExportType(owlClass, false);
        }

        /// <summary>
        /// With exportSubclasses true, walks the subclass tree depth first and inserts each class
        /// reached; Export uses the false overload because it visits every class itself.
        /// </summary>
        public void ExportType(OwlClass owlClass, bool exportSubclasses)
        {
            db.InsertType(owlClass);
            if (exportSubclasses)
                foreach (IReference<OwlClass> subclass in owlClass.Subclasses)
                    ExportType(subclass.Resolve(), true);
        }

        /// <summary>
        /// Writes only disjoint and equivalent links; Export calls it in a pass after ExportType
        /// has inserted every class.
        /// </summary>
        public void ExportTypeMeta(OwlClass owlClass)
        {
            foreach (IReference<OwlClass> disjoint in owlClass.Disjoints)
                db.InsertTypeDisjoint(owlClass, disjoint.Resolve());
            foreach (IReference<OwlClass> equivalent in owlClass.Equivalents)
                db.InsertTypeEquivalent(owlClass, equivalent.Resolve());
        }
        #endregion

        #region Property export methods
        public void ExportProperty(OwlObjectProperty objProp)
        {
            ExportProperty(objProp, false);
        }

        /// <summary>
        /// Inserts the property, then one domain row per domain class and one range row per range
        /// class, keyed by the property URI; with the flag set, it repeats this for subproperties
        /// depth first.
        /// </summary>
        public void ExportProperty(OwlObjectProperty objProp, bool exportSubproperties)
        {
            db.InsertObjectProperty(objProp);
            foreach (IReference<OwlClass> domain in objProp.Domain)
                db.InsertObjectDomain(objProp.Uri, domain.Resolve());
            foreach (IReference<OwlClass> range in objProp.Range)
                db.InsertObjectRange(objProp.Uri, range.Resolve());
            if (exportSubproperties)
                foreach (IReference<OwlObjectProperty> subproperty in objProp.Subproperties)
                    ExportProperty(subproperty.Resolve(), true);
        }

        public void ExportProperty(OwlDatatypeProperty dataProp)
        {
            ExportProperty(dataProp, false);
        }

        /// <summary>
        /// Datatype counterpart of the object-property export, with domain rows but no range rows.
        /// </summary>
        public void ExportProperty(OwlDatatypeProperty dataProp, bool exportSubproperties)
        {
            db.InsertDatatypeProperty(dataProp);
            foreach (IReference<OwlClass> domain in dataProp.Domain)
                db.InsertDatatypeDomain(dataProp.Uri, domain.Resolve());
            if (exportSubproperties)
                foreach (IReference<OwlDatatypeProperty> subproperty in dataProp.Subproperties)
                    ExportProperty(subproperty.Resolve(), true);
        }
        #endregion

        #region Instance export methods
        /// <summary>
        /// Row-by-row path that inserts one instance and, by default, its property references; the
        /// bulk path in Export does not use it.
        /// </summary>
        public void ExportInstance(OwlInstance instance)
        {
            ExportInstance(instance, true);
        }

        public void ExportInstance(OwlInstance instance, bool exportProperties)
        {
            db.InsertInstance(instance);
            if (exportProperties)
                ExportInstanceProperties(instance);
        }

        /// <summary>
        /// Each insert returns the reference's database ID, which is stored back on the reference
        /// object; the bulk path assigns no such IDs.
        /// </summary>
        private void ExportInstanceProperties(OwlInstance instance)
        {
            foreach (OwlObjectPropertyReference objectRef in instance.Properties.Object)
                objectRef.ID = db.InsertObjectPropertyReference(instance.Uri, objectRef.PropertyReference.Uri, objectRef.Referenced.Uri);
            foreach (OwlDatatypePropertyReference datatypeRef in instance.Properties.Datatype)
                datatypeRef.ID = db.InsertDatatypePropertyReference(instance.Uri, datatypeRef.PropertyReference.Uri, datatypeRef.Value);
        }
        #endregion
    }
}
