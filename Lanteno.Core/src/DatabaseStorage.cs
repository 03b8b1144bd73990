using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;

namespace Lanteno.Core
{
    /// <summary>
    /// A storage medium that stores schema (Type, ObjectProperty and DatatypeProperty) and Instances in a database.
    /// </summary>
    public class DatabaseStorage : OntologyStorage
    {
        /// <summary>
        /// Provides a protected reference to the exporter.
        /// </summary>
        protected DatabaseOntologyExporter exporter;

        /// <summary>
        /// These field-like events keep their subscribers in this class's fields. A derived class
        /// that overrides them keeps subscribers in its own fields, leaving these null.
        /// </summary>
        public override event OntologyStorageSavingOperationHandler Saving;
        public override event OntologyStorageIOOperationCompleteHandler Saved;
        public override event OntologyStorageUnresolvedOperationHandler Loading;
        public override event OntologyStorageIOOperationCompleteHandler Loaded;
        public override event OntologyStorageUnresolvedOperationHandler Deleting;
        public override event OntologyStorageDeletedOperationHandler Deleted;

        public DatabaseStorage(String connectionString) : this(new DatabaseOntologyExporter(connectionString)) { }

        public DatabaseStorage(OntologyDatabase db) : this(new DatabaseOntologyExporter(db)) { }

        public DatabaseStorage(DatabaseOntologyExporter exporter)
        {
            this.exporter = exporter;
        }

        protected DatabaseOntologyExporter Exporter { get { return this.exporter; } }

        public override void Save<T>(T toSave)
        {
            // The same arguments object goes to Saving and to Saved, so Saved handlers see the
            // Cancel value left by Saving handlers.
            OntologyStorageSavingOperationEventArgs s = new OntologyStorageSavingOperationEventArgs(toSave);
            if (Saving != null)
                Saving(this, s);

            // A Saving handler that sets Cancel stops both the write and Saved. ReadWriteCache
            // does this for every instance.
            if (s.Cancel == false)
            {
                // The first matching type wins. An object of none of these types writes nothing
                // but still raises Saved.
                if (toSave is OwlClass)
                    exporter.ExportType(toSave as OwlClass);
                else if (toSave is OwlObjectProperty)
                    exporter.ExportProperty(toSave as OwlObjectProperty);
                else if (toSave is OwlDatatypeProperty)
                    exporter.ExportProperty(toSave as OwlDatatypeProperty);
                else if (toSave is OwlInstance)
                    SaveInstance(toSave as OwlInstance);

                if (Saved != null)
                    Saved(this, s);
            }

            return;
        }

        public override void BulkSave<T>(T[] toSave)
        {
            // One Save per element, so each element raises its own Saving and Saved and can be
            // cancelled on its own. An empty array does nothing, and a null array throws.
            for (Int32 i = 0; i < toSave.Length; i++)
                this.Save<T>(toSave[i]);
        }

        protected void SaveInstance(OwlInstance instance)
        {
            exporter.ExportInstance(instance);
        }

        public override T Load<T>(String uri)
        {
            // Loading is raised before the cache is consulted, even when the cache then answers.
            // Its arguments are not read back.
            if (Loading != null)
                Loading(this, new OntologyStorageUnresolvedOperationEventArgs(uri));

            T t;
            if (cache != null)
            {
                // Give priority to the cache
                t = cache.Get<T>(uri);
                // A cache hit returns here without raising Loaded, so caches are not handed their
                // own objects again.
                if (t != null)
                    return t;
            }

            // Database load
            OntologyDatabase db = exporter.Database; // Have a local reference
            // One query classifies the URI, and a second query fetches the object for that kind.
            OntologyDatabase.ResolveFromUriResult result = exporter.Database.ResolveFromUri(uri);

            switch (result)
            {
                case OntologyDatabase.ResolveFromUriResult.Type:
                    // The as-cast yields null when the stored kind does not match T, for example
                    // Load<OwlInstance> with a class URI.
                    t = db.SelectType(uri) as T;
                    break;
                case OntologyDatabase.ResolveFromUriResult.ObjectProperty:
                    t = db.SelectObjectProperty(uri) as T;
                    break;
                case OntologyDatabase.ResolveFromUriResult.DatatypeProperty:
                    t = db.SelectDatatypeProperty(uri) as T;
                    break;
                case OntologyDatabase.ResolveFromUriResult.Instance:
                    t = db.SelectInstance(uri) as T;
                    break;
                default:
                    // An unresolved URI gives null, and Loaded is still raised with a null object.
                    t = default(T);
                    break;
            }

            if (Loaded != null)
                Loaded(this, new OntologyStorageIOOperationCompleteEventArgs(t));

            return t;
        }

        public override void Delete(String uri)
        {
            OntologyStorageUnresolvedOperationEventArgs e = new OntologyStorageUnresolvedOperationEventArgs(uri);
            if (this.Deleting != null)
                Deleting(this, e);

            // Deleting handlers have already run by this point. Cache handlers drop their entries
            // there whether or not the delete is cancelled.
            if (!e.Cancel)
            {
                // An unresolved URI deletes nothing, yet Deleted is still raised below.
                OntologyDatabase.ResolveFromUriResult result = exporter.Database.ResolveFromUri(uri);

                switch (result)
                {
                    case OntologyDatabase.ResolveFromUriResult.Type:
                        exporter.Database.DeleteType(uri);
                        break;
                    case OntologyDatabase.ResolveFromUriResult.ObjectProperty:
                        exporter.Database.DeleteObjectProperty(uri);
                        break;
                    case OntologyDatabase.ResolveFromUriResult.DatatypeProperty:
                        exporter.Database.DeleteDatatypeProperty(uri);
                        break;
                    case OntologyDatabase.ResolveFromUriResult.Instance:
                        exporter.Database.DeleteInstance(uri);
                        break;
                }

                if (Deleted != null)
                    Deleted(this, new OntologyStorageDeletedOperationEventArgs(uri));
            }

            return;
        }

        protected void DeleteInstance(String uri)
        {
            exporter.Database.DeleteInstance(uri);
        }

        /// <summary>
        /// Determines whether the URI given is a component of the ontology.
        /// </summary>
        /// <param name="uri">A string representation of the URI reference.</param>
        /// <returns>
        /// <c>true</c>, if the URI is available inside the classes hashtable,
        /// the objectProperties, the datatypeProperties or the instances. Otherwise, <c>false</c>.
        /// </returns>
        public override Boolean Contains(String uri)
        {
            // Only the database is consulted; the cache is not.
            return exporter.Database.ResolveFromUri(uri) != OntologyDatabase.ResolveFromUriResult.Unresolved;
        }

        /// <summary>
        /// Saves the ontology model by the given file path. The file format is dependent upon the extensions.
        /// </summary>
        /// <param name="filePath">The path, including extension as appropriate, to save the ontology model.</param>
        public void Save(String filePath)
        {
            // FileMode.Create overwrites any existing file at this path.
            FileStream f = new FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            try
            {
                Save(f);
            }
            finally
            {
                f.Close();
            }
        }

        public override void Save(Stream stream)
        {
            // Flushing first writes pending cached instances, so the export, which reads straight
            // from the database, includes them.
            if (cache != null)
                cache.Flush();

            // A new, empty Ontology supplies only the document frame. Its export events pull every
            // class, property and instance from the database.
            Ontology o = new Ontology();
            o.ClassesExporting += new ExportStatusHandler(ontology_ClassesExporting);
            o.PropertiesExporting += new ExportStatusHandler(ontology_PropertiesExporting);
            o.InstancesExporting += new ExportStatusHandler(ontology_InstancesExporting);
            o.Export(stream);
        }

        /// <summary>
        /// Handles the event where the ontology model is being exported and the classes are about to be exported.
        /// </summary>
        /// <param name="sender">A reference to the underlying <see cref="Ontology" /> class.</param>
        /// <param name="e">
        /// Used to write the classes to the underlying stream. Note that this event assumes the XmlWriter
        /// is rooted with the owl-root element identifier.
        /// </param>
        private void ontology_ClassesExporting(Object sender, ExportStatusEventArgs e)
        {
            using (System.Data.SqlClient.SqlDataReader types = exporter.Database.SelectTypes())
            {
                while (types.Read())
                {
                    // Column 0 is the database identifier. Each row is resolved by a further
                    // query, so the export costs one extra query per row.
                    Int64 id = types.GetInt64(0);
                    // The reference is built from an id, so Resolve looks it up by id when that id
                    // is greater than zero.
                    DatabaseTypeReference dr = new DatabaseTypeReference(exporter.Database, id);
                    OwlClass type = dr.Resolve();
                    type.ToXml(e.Writer);
                }
            }
        }

        /// <summary>
        /// Handles the event where the ontology model is being exported and the properties are about to be exported.
        /// </summary>
        /// <param name="sender">A reference to the underlying <see cref="Ontology" /> class.</param>
        /// <param name="e">
        /// Used to write the properties to the underlying stream. Note that this event assumes the XmlWriter
        /// is rooted with the owl-root element identifier.
        /// </param>
        private void ontology_PropertiesExporting(Object sender, ExportStatusEventArgs e)
        {
            using (System.Data.SqlClient.SqlDataReader objectProperties = exporter.Database.SelectObjectProperties())
            {
                while (objectProperties.Read())
                {
                    Int64 id = objectProperties.GetInt64(0);
                    DatabaseObjectPropertyReference dr = new DatabaseObjectPropertyReference(exporter.Database, id);
                    OwlObjectProperty objectProperty = dr.Resolve();
                    objectProperty.ToXml(e.Writer);
                }
            }

            // Object properties are written before datatype properties.
            using (System.Data.SqlClient.SqlDataReader datatypeProperties = exporter.Database.SelectDatatypeProperties())
            {
                while (datatypeProperties.Read())
                {
                    Int64 id = datatypeProperties.GetInt64(0);
                    DatabaseDatatypePropertyReference dr = new DatabaseDatatypePropertyReference(exporter.Database, id);
                    OwlDatatypeProperty datatypeProperty = dr.Resolve();
                    datatypeProperty.ToXml(e.Writer);
                }
            }
        }

        /// <summary>
        /// Handles the event where the ontology model is being exported and the instances are about to be exported.
        /// </summary>
        /// <param name="sender">A reference to the underlying <see cref="Ontology" /> class.</param>
        /// <param name="e">
        /// Used to write the instances to the underlying stream. Note that this event assumes the XmlWriter
        /// is rooted with the owl-root element identifier.
        /// </param>
        private void ontology_InstancesExporting(Object sender, ExportStatusEventArgs e)
        {
            using (System.Data.SqlClient.SqlDataReader instances = exporter.Database.SelectInstances())
            {
                while (instances.Read())
                {
                    // As for classes, each instance row costs one further query by id.
                    Int64 id = instances.GetInt64(0);
                    DatabaseInstanceReference dr = new DatabaseInstanceReference(exporter.Database, id);
                    OwlInstance instance = dr.Resolve();
                    instance.ToXml(e.Writer);
                }
            }
        }
    }

    /// <summary>
    /// A specialisation of the <see cref="OntologyStorage" />-derived class that allows a hybrid storage system (database schema and xml instances),
    /// which is much more efficent than the full database.
    /// </summary>
    public class HybridStorage : DatabaseStorage
    {
        /// <summary>
        /// Provides protected access to the underlying ontology model.
        /// </summary>
        protected Ontology ontology;

        /// <summary>
        /// Determines whether a shallow lookup is made when resolving an instance from the
        /// underlying storage medium.
        /// </summary>
        protected Boolean makeShallowLookup;

        /// <summary>
        /// Overriding the events again moves subscribers to this class's fields. The base Save and
        /// Delete calls below therefore raise none of these events themselves, and each operation
        /// raises each event once.
        /// </summary>
        public override event OntologyStorageSavingOperationHandler Saving;
        public override event OntologyStorageIOOperationCompleteHandler Saved;
        public override event OntologyStorageUnresolvedOperationHandler Loading;
        public override event OntologyStorageIOOperationCompleteHandler Loaded;
        public override event OntologyStorageUnresolvedOperationHandler Deleting;
        public override event OntologyStorageDeletedOperationHandler Deleted;

        /// <summary>
        /// Initialises a new instance of the Lanteno.Core.HybridStorage class with the given <paramref name="ontology"/> and <paramref name="database"/>.
        /// </summary>
        /// <param name="ontology">The underlying ontology referenced by this instance.</param>
        /// <param name="database">The underlying database referenced by this instance.</param>
        /// <remarks>This constructor will automatically export the schema of this ontology into the underlying database.</remarks>
        public HybridStorage(Ontology ontology, OntologyDatabase database) : this(ontology, database, true) { }

        /// <summary>
        /// Initialises a new instance of the Lanteno.Core.HybridStorage class with the given <paramref name="ontology"/> and <paramref name="database"/>.
        /// </summary>
        /// <param name="ontology">The underlying ontology referenced by this instance.</param>
        /// <param name="database">The underlying database referenced by this instance.</param>
        /// <param name="exportSchema">
        /// Whether to export the schema of the given <paramref name="ontology"/> to the database. Choosing <c>true</c> will mean that on load of this
        /// instance, this constructor will send the schema to the database. Choosing <c>false</c> means that this constructor assumes the schema has already
        /// been exported to the database.
        /// </param>
        public HybridStorage(Ontology ontology, OntologyDatabase database, Boolean exportSchema)
            : base(database)
        {
            this.ontology = ontology;

            if (exportSchema)
            {
                // ExportInstances is switched off for the schema export and then restored, so only
                // classes and properties are written, whatever the exporter's setting.
                Boolean exportInstances = exporter.ExportInstances;
                exporter.ExportInstances = false;
                exporter.Export(ontology);
                exporter.ExportInstances = exportInstances;
            }

            this.makeShallowLookup = false;
        }

        public Boolean MakeShallowLookup
        {
            get { return this.makeShallowLookup; }
            set { this.makeShallowLookup = value; }
        }

        public override void Save<T>(T toSave)
        {
            OntologyStorageSavingOperationEventArgs s = new OntologyStorageSavingOperationEventArgs(toSave);
            if (this.Saving != null)
                this.Saving(this, s);

            if (s.Cancel == false)
            {
                // Schema objects go into the in-memory ontology and, through base.Save, into the
                // database as well. Instances go only to the database.
                if (toSave is OwlClass)
                    ontology.Classes.Add(toSave as OwlClass);
                else if (toSave is OwlObjectProperty)
                    ontology.ObjectProperties.Add(toSave as OwlObjectProperty);
                else if (toSave is OwlDatatypeProperty)
                    ontology.DatatypeProperties.Add(toSave as OwlDatatypeProperty);

                // This writes without consulting the cache or raising events again, because the
                // cache's cancel was already applied above.
                base.Save(toSave);

                if (Saved != null)
                    Saved(this, s);
            }

            return;
        }

        public override T Load<T>(String uri)
        {
            // Raised before the cache is consulted; its arguments are not read back.
            if (Loading != null)
                Loading(this, new OntologyStorageUnresolvedOperationEventArgs(uri));

            T t;
            if (cache != null)
            {
                // Give priority to the cache
                t = cache.Get<T>(uri);
                // A cache hit returns without raising Loaded.
                if (t != null)
                    return t;
            }

            // The in-memory schema answers first. Only URIs it does not resolve fall through to a
            // database instance lookup.
            t = ontology.ResolveUri<T>(uri);
            // For a T that is not an instance type, the instance found is discarded by the as-cast
            // and null is returned.
            if (t == null)
                t = this.LoadInstance(uri) as T;

            if (Loaded != null)
                Loaded(this, new OntologyStorageIOOperationCompleteEventArgs(t));

            return t;
        }

        public OwlInstance LoadInstance(String uri)
        {
            OntologyDatabase db = exporter.Database;
            // Off by default, so a full instance select is made unless MakeShallowLookup is set.
            if (makeShallowLookup)
                return db.SelectShallowInstance(uri);
            else
                return db.SelectInstance(uri);
        }

        public override void Delete(String uri)
        {
            OntologyStorageUnresolvedOperationEventArgs e = new OntologyStorageUnresolvedOperationEventArgs(uri);
            if (this.Deleting != null)
                Deleting(this, e);

            if (!e.Cancel)
            {
                // A URI is removed from at most one schema collection, checked in this order. The
                // database delete follows in every case.
                if (ontology.Classes.Contains(uri))
                    ontology.Classes.Remove(uri);
                else if (ontology.ObjectProperties.Contains(uri))
                    ontology.ObjectProperties.Remove(uri);
                else if (ontology.DatatypeProperties.Contains(uri))
                    ontology.DatatypeProperties.Remove(uri);

                base.Delete(uri);

                if (Deleted != null)
                    Deleted(this, new OntologyStorageDeletedOperationEventArgs(uri));
            }

            return;
        }

        /// <summary>
        /// Determines whether the URI given is a component of the ontology.
        /// </summary>
        /// <param name="uri">A string representation of the URI reference.</param>
        /// <returns>
        /// <c>true</c>, if the URI is available inside the classes hashtable,
        /// the objectProperties, the datatypeProperties or the instances. Otherwise, <c>false</c>.
        /// </returns>
        public override Boolean Contains(String uri)
        {
            // The in-memory check short-circuits, so schema URIs need no database round trip.
            return ontology.Contains(uri) || base.Contains(uri);
        }

        public override void Save(Stream stream)
        {
            // Pending cached instances are written first, because the instance section below reads
            // them from the database.
            if (cache != null)
                cache.Flush();

            // Attached only for this export and removed afterwards, also when it throws, so a
            // second Save does not write instances twice. Classes and properties come from the
            // in-memory ontology.
            ontology.InstancesExporting += new ExportStatusHandler(ontology_InstancesExporting);
            try
            {
                ontology.Export(stream);
            }
            finally
            {
                ontology.InstancesExporting -= new ExportStatusHandler(ontology_InstancesExporting);
            }
        }

        /// <summary>
        /// Handles the event where the ontology model is being exported and the instances are about to be exported.
        /// </summary>
        /// <param name="sender">A reference to the underlying <see cref="Ontology" /> class.</param>
        /// <param name="e">
        /// Used to write the instances to the underlying stream. Note that this event assumes the XmlWriter
        /// is rooted with the owl-root element identifier.
        /// </param>
        private void ontology_InstancesExporting(Object sender, ExportStatusEventArgs e)
        {
            System.Xml.XmlWriter writer = e.Writer;
            System.Data.SqlClient.SqlDataReader instances = this.exporter.Database.SelectInstances();

            // Property rows are read through the whole export alongside the instance rows, so all
            // three readers stay open together.
            System.Data.SqlClient.SqlDataReader allInstanceObjectProperties = this.exporter.Database.SelectAllInstanceObjectProperties();
            System.Data.SqlClient.SqlDataReader allInstanceDatatypeProperties = this.exporter.Database.SelectAllInstanceDatatypeProperties();

            String[] objectData = null;
            String[] datatypeData = null;

            // A merge over three readers: property rows are taken to be grouped by instance URI,
            // in the same order as the instance rows. With instances A and B and object rows
            // (A,p1), (A,p2), (B,p3), A writes p1 and p2 and reads (B,p3) ahead. That row is held
            // and written first under B.
            while (instances.Read())
            {
                // Columns: 0 is the instance id, 1 the instance URI, 2 the type reference (NULL for
                // none), 3 the label (NULL for none).
                String iuri = instances.GetString(1);
                String tref = instances.IsDBNull(2) ? null : instances.GetString(2);
                String label = instances.IsDBNull(3) ? null : instances.GetString(3);

                // A null or empty type reference gives owl:Thing; otherwise the reference is used
                // verbatim as the element name.
                writer.WriteStartElement((String.IsNullOrEmpty(tref) ? "owl:Thing" : tref));
                writer.WriteAttributeString("ID", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", iuri);

                // Try to be as efficient as possible. The inner 'looping' is done with conditionals.
                if (!String.IsNullOrEmpty(label))
                    writer.WriteElementString("label", "http://www.w3.org/2000/01/rdf-schema#", label);

                // A row read ahead is written into the instance it belongs to; while it waits for
                // a later instance, no further rows are read.
                if (objectData != null && objectData[2] == iuri)
                {
                    ExportObjectProperty(writer, objectData[0], objectData[1]);
                    objectData = null;
                }

                if (datatypeData != null && datatypeData[2] == iuri)
                {
                    ExportDatatypeProperty(writer, datatypeData[0], datatypeData[1]);
                    datatypeData = null;
                }

                // Rows are written while they belong to this instance. The first row for another
                // URI is held in objectData and ends the loop.
                while (objectData == null && allInstanceObjectProperties.Read())
                {
                    String parentUri = allInstanceObjectProperties.GetString(0);
                    if (parentUri != iuri)
                    {
                        objectData = new String[3] { allInstanceObjectProperties.GetString(1), allInstanceObjectProperties.GetString(2), parentUri };
                        break;
                    }

                    ExportObjectProperty(writer, allInstanceObjectProperties.GetString(1), allInstanceObjectProperties.GetString(2));
                }

                // The same read-ahead as above, for datatype property rows.
                while (datatypeData == null && allInstanceDatatypeProperties.Read())
                {
                    String parentUri = allInstanceDatatypeProperties.GetString(0);
                    if (parentUri != iuri)
                    {
                        datatypeData = new String[3] { allInstanceDatatypeProperties.GetString(1), allInstanceDatatypeProperties.GetString(2), parentUri };
                        break;
                    }

                    ExportDatatypeProperty(writer, allInstanceDatatypeProperties.GetString(1), allInstanceDatatypeProperties.GetString(2));
                }

                // Closes the instance element only after both property loops have stopped at a row
                // for another instance or at the end.
                writer.WriteEndElement();
            }

            instances.Close();
            allInstanceObjectProperties.Close();
            allInstanceDatatypeProperties.Close();
        }

        private void ExportObjectProperty(System.Xml.XmlWriter writer, String propUri, String refUri)
        {
            writer.WriteStartElement(propUri);
            // rdf:resource gets a fragment reference, so a refUri of "Bob" becomes "#Bob".
            writer.WriteAttributeString("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "#" + refUri);
            writer.WriteEndElement();
        }

        private void ExportDatatypeProperty(System.Xml.XmlWriter writer, String propUri, String value)
        {
            // The datatype is taken from the in-memory schema, so propUri must name a datatype
            // property held there.
            String dturi = ontology.DatatypeProperties[propUri].DatatypeUri;
            writer.WriteStartElement(propUri);
            writer.WriteAttributeString("datatype", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dturi);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A HybridStorage that attaches a ReadWriteCache when it is constructed.
    /// </summary>
    public class CachedHybridStorage : HybridStorage
    {
        /// <summary>
        /// Defaults: the schema is exported, and the cache capacity is -1, meaning unbounded.
        /// </summary>
        public CachedHybridStorage(Ontology ontology, OntologyDatabase database) : this(ontology, database, true) { }

        public CachedHybridStorage(Ontology ontology, OntologyDatabase database, Int32 cacheCapacity) : this(ontology, database, true, cacheCapacity) { }

        public CachedHybridStorage(Ontology ontology, OntologyDatabase database, Boolean exportSchema) : this(ontology, database, exportSchema, -1) { }

        public CachedHybridStorage(Ontology ontology, OntologyDatabase database, Boolean exportSchema, Int32 cacheCapacity) : base(ontology, database, exportSchema)
        {
            // The cache is assigned after the base constructor has run, so the schema export there
            // happens without a cache. Assigning through Cache hooks the cache's handlers onto
            // this storage's events.
            this.Cache = new ReadWriteCache(cacheCapacity);
        }
    }
}
