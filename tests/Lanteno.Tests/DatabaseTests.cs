/*
 * Tests OntologyDatabase and the storages built on it against a SQL Server database named lanteno
 * on the local machine. Every test starts from EmptyDatabase, which runs InitializeDatabase on a
 * new OntologyDatabase. Most then write an ontology through DatabaseOntologyExporter,
 * DatabaseStorage, HybridStorage or CachedHybridStorage and read it back with the Select methods
 * and ResolveFromUri. LoadSchema and OntologyTests.DataFile supply the vehicles schema without
 * instances, and Uris resolves references so they can be compared by URI.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Lanteno.Core;
using Xunit;

namespace Lanteno.Tests
{
    /// <summary>
    /// Runs against database lanteno (db/lanteno.sql) through the SQL Server stand-in; start it with
    /// bash stubs/SqlServer/start.sh. The tests of this class share the database and run one at a time.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// RepeatedHybridExportsReturnTheirConnections appends pool settings to this string, which
        /// gives it a connection pool of its own.
        /// </summary>
        const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=lanteno;User ID=coonda;Password=coonda";

        static OntologyDatabase EmptyDatabase()
        {
            OntologyDatabase db = new OntologyDatabase(ConnectionString);
            try
            {
                // Every test begins here, so each works from the state InitializeDatabase leaves,
                // not from what an earlier test wrote.
                db.InitializeDatabase();
            }
            catch (SqlException e)
            {
                // The original exception is kept as the inner exception; other exception types
                // pass through unchanged.
                throw new InvalidOperationException("database lanteno on 127.0.0.1:1433 does not answer (bash stubs/SqlServer/start.sh starts it): " + e.Message, e);
            }
            return db;
        }

        static Ontology LoadSchema()
        {
            OntologyLoader loader = new OntologyLoader();
            // Off, so only classes and properties are read; the hybrid storage tests add their own
            // instances.
            loader.LoadInstances = false;
            loader.Load(OntologyTests.DataFile("vehicles.owl"));
            return loader.Ontology;
        }

        /// <summary>
        /// Unlike OntologyTests.Uris, this resolves each reference first and reads the URI from the
        /// object it points to.
        /// </summary>
        static string[] Uris<T>(IEnumerable<IReference<T>> refs) where T : IReferenceable
        {
            List<string> uris = new List<string>();
            foreach (IReference<T> r in refs)
                uris.Add(r.Resolve().Uri);
            return uris.ToArray();
        }

        [Fact]
        public void ExporterStoresOntologyThatReadsBack()
        {
            OntologyDatabase db = EmptyDatabase();
            Ontology o = Ontology.Load(OntologyTests.DataFile("vehicles.owl"));
            DatabaseOntologyExporter exporter = new DatabaseOntologyExporter(db);
            // Set so beetle and herbie are stored along with the schema.
            exporter.ExportInstances = true;
            exporter.Export(o);

            // Looked up by the base URI without '#', while the default namespace read back keeps
            // it.
            Ontology stored = db.SelectOntology("http://example.org/vehicles", true);
            Assert.Equal(o.ID, stored.ID);
            Assert.Equal("http://example.org/vehicles#", stored.DefaultNamespace);
            Assert.Equal("http://example.org/vehicles#", stored.Namespaces.GetByName("v").Value);

            // Types, properties and instances are selected by local name.
            OwlClass car = db.SelectType("Car");
            Assert.Equal("Car", car.Label);
            Assert.Equal("Vehicle", car.Parent.Resolve().Uri);
            Assert.Equal(new[] { "Bike" }, Uris(car.Disjoints));
            // Subclasses come back in the order Car, then Bike.
            Assert.Equal(new[] { "Car", "Bike" }, Uris(db.SelectType("Vehicle").Subclasses));
            Assert.Equal(new[] { "Car" }, Uris(db.SelectType("Automobile").Equivalents));
            // The ID the database holds for Bike equals the ID on the exported in-memory class.
            Assert.Equal(db.SelectTypeId("Bike"), o.Classes["Bike"].ID);

            OwlObjectProperty hasPart = db.SelectObjectProperty("hasPart");
            // The inverse partOf is read back with its transitive flag.
            Assert.True(hasPart.Inverse.IsTransitive);
            Assert.Equal("partOf", hasPart.Inverse.Uri);
            Assert.Equal(new[] { "Vehicle" }, Uris(hasPart.Domain));
            Assert.Equal(new[] { "Part" }, Uris(hasPart.Range));
            Assert.Equal("hasPart", db.SelectObjectPropertyById(hasPart.ID).Uri);
            OwlDatatypeProperty wheels = db.SelectDatatypeProperty("hasWheels");
            // The int range and the functional flag both survive storage.
            Assert.Equal(OwlDatatypeProperty.Datatype.Int, wheels.Range);
            Assert.True(wheels.IsFunctional);
            Assert.Equal(new[] { "Vehicle" }, Uris(wheels.Domain));

            OwlInstance beetle = db.SelectInstance("beetle");
            Assert.Equal("Beetle", beetle.Label);
            Assert.Equal("Car", beetle.Type.Resolve().Uri);
            // Object values are references resolved against the database; datatype values come
            // back as strings, so 4 is compared as text.
            Assert.Equal("engine", beetle.Properties.Object["hasPart"][0].Referenced.Resolve().Uri);
            Assert.Equal("Kaefer", beetle.Properties.Datatype["name"][0].Value);
            Assert.Equal("4", beetle.Properties.Datatype["hasWheels"][0].Value);

            // ResolveFromUri tells what kind of object a local name is stored as, with Unresolved
            // for a name that is absent, such as Boat.
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Type, db.ResolveFromUri("Part"));
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.ObjectProperty, db.ResolveFromUri("partOf"));
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.DatatypeProperty, db.ResolveFromUri("color"));
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Instance, db.ResolveFromUri("herbie"));
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Unresolved, db.ResolveFromUri("Boat"));
        }

        [Fact]
        public void InstancesReferringToEachOtherReadBack()
        {
            OntologyDatabase db = EmptyDatabase();
            DatabaseOntologyExporter exporter = new DatabaseOntologyExporter(db);
            exporter.ExportInstances = true;
            // beetle hasPart engine, and the inverse engine partOf beetle
            exporter.Export(OntologyTests.BuildVehicles());

            // Both directions read back even though each instance refers to the other.
            Assert.Equal("engine", db.SelectInstance("beetle").Properties.Object["hasPart"][0].Referenced.Uri);
            Assert.Equal("beetle", db.SelectInstance("engine").Properties.Object["partOf"][0].Referenced.Uri);
        }

        [Fact]
        public void ExporterStoresImportedOntology()
        {
            OntologyDatabase db = EmptyDatabase();
            // The import points at the vehicles file by its file URI, so exporting garage also
            // stores the imported ontology.
            string vehicles = new Uri(OntologyTests.DataFile("vehicles.owl")).AbsoluteUri;
            string owl = "<?xml version=\"1.0\"?>\n<rdf:RDF xmlns=\"http://example.org/garage#\" xml:base=\"http://example.org/garage\""
                + " xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:rdfs=\"http://www.w3.org/2000/01/rdf-schema#\""
                + " xmlns:owl=\"http://www.w3.org/2002/07/owl#\">\n"
                + "<owl:Ontology rdf:about=\"\">\n<owl:imports rdf:resource=\"" + vehicles + "\"/>\n</owl:Ontology>\n"
                + "<owl:Class rdf:ID=\"Garage\"/>\n</rdf:RDF>";
            Ontology o = Ontology.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(owl)));
            // ExportInstances is left unset, so the imported instances such as beetle are not
            // stored, as the Unresolved check at the end shows.
            new DatabaseOntologyExporter(db).Export(o);

            Ontology stored = db.SelectOntology("http://example.org/garage", false);
            // The stored import keeps the file URI as written.
            Assert.Equal(vehicles, new List<OwlNamespace>(stored.Imports)[0].Value);
            Assert.NotNull(db.SelectOntology("http://example.org/vehicles", false));
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Type, db.ResolveFromUri("Garage"));
            // Classes of the imported ontology are stored with their parents.
            Assert.Equal("Vehicle", db.SelectType("Car").Parent.Resolve().Uri);
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Unresolved, db.ResolveFromUri("beetle"));
        }

        [Fact]
        public void DatabaseStorageBacksAnOntology()
        {
            OntologyDatabase db = EmptyDatabase();
            Ontology o = new Ontology();
            DatabaseStorage storage = new DatabaseStorage(db);
            // From here on, Add, Remove and Synchronize on o go through DatabaseStorage, whose
            // events the handlers below record.
            o.Storage = storage;
            List<string> saved = new List<string>(), deleted = new List<string>();
            // Setting Cancel for ghost stops its save, and o then does not hold ghost either.
            storage.Saving += delegate(object s, OntologyStorageSavingOperationEventArgs e) { e.Cancel = ((OwlObject)e.Object).Uri == "ghost"; };
            storage.Saved += delegate(object s, OntologyStorageIOOperationCompleteEventArgs e) { saved.Add(((OwlObject)e.Object).Uri); };
            storage.Deleted += delegate(object s, OntologyStorageDeletedOperationEventArgs e) { deleted.Add(e.Uri); };

            OwlClass vehicle = new OwlClass("Vehicle", "Vehicle");
            OwlClass car = new OwlClass("Car", vehicle);
            // Only Vehicle is added, yet Car is saved right after it, so a class is saved together
            // with its subclasses.
            o.Classes.Add(vehicle);
            OwlDatatypeProperty wheels = new OwlDatatypeProperty("hasWheels", OwlDatatypeProperty.Datatype.Int);
            o.DatatypeProperties.Add(wheels);
            OwlInstance beetle = new OwlInstance(car, "beetle", "Beetle");
            beetle.AddProperty(wheels.MakeReference("4"));
            o.Instances.Add(beetle);
            o.Instances.Add(new OwlInstance(car, "ghost"));

            // Saved fires once per stored object, in the order they were added; ghost is missing
            // because its save was cancelled.
            Assert.Equal(new[] { "Vehicle", "Car", "hasWheels", "beetle" }, saved.ToArray());
            Assert.False(o.Instances.Contains("ghost"));
            Assert.True(o.Classes.Contains("Car"));
            Assert.Equal("Vehicle", o.Classes["Car"].Parent.Resolve().Uri);
            Assert.Equal(OwlDatatypeProperty.Datatype.Int, o.DatatypeProperties["hasWheels"].Range);
            Assert.Equal("4", o.Instances["beetle"].Properties.Datatype["hasWheels"][0].Value);
            beetle.Properties.Datatype["hasWheels"][0].Value = "3";
            // Synchronize writes the changed value, which o then reads back as 3.
            beetle.Synchronize();
            Assert.Equal("3", o.Instances["beetle"].Properties.Datatype["hasWheels"][0].Value);

            MemoryStream ms = new MemoryStream();
            // Save writes what the storage holds, including the synchronised value 3.
            o.Save(ms);
            Ontology back = Ontology.Load(new MemoryStream(ms.ToArray()));
            Assert.Equal("Vehicle", back.Classes["Car"].Parent.Uri);
            Assert.Equal("3", back.Instances["beetle"].Properties.Datatype["hasWheels"][0].Value);

            // Removing instance, property and class in turn raises Deleted in that order; Vehicle
            // stays because only Car was removed.
            o.Instances.Remove("beetle");
            o.DatatypeProperties.Remove("hasWheels");
            o.Classes.Remove("Car");
            Assert.False(o.Instances.Contains("beetle"));
            Assert.False(o.DatatypeProperties.Contains("hasWheels"));
            Assert.False(o.Classes.Contains("Car"));
            Assert.True(o.Classes.Contains("Vehicle"));
            Assert.Equal(new[] { "beetle", "hasWheels", "Car" }, deleted.ToArray());
        }

        [Fact]
        public void HybridStorageKeepsInstancesInDatabaseWithCaches()
        {
            OntologyDatabase db = EmptyDatabase();
            Ontology schema = LoadSchema();
            // Creating the storage writes the schema to the database, which is why Car resolves as
            // a type before anything is added.
            CachedHybridStorage storage = new CachedHybridStorage(schema, db);
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Type, db.ResolveFromUri("Car"));

            Ontology model = new Ontology();
            model.Storage = storage;
            OwlDatatypeProperty name = schema.DatatypeProperties["name"];
            OwlInstance beetle = new OwlInstance(schema.Classes["Car"], "beetle", "Beetle");
            beetle.AddProperty(name.MakeReference("Kaefer"));
            OwlInstance herbie = new OwlInstance(schema.Classes["Car"], "herbie");
            herbie.AddProperty(name.MakeReference("Herbie"));
            // Instances added to the model are held in the storage cache first.
            model.Instances.Add(beetle);
            model.Instances.Add(new OwlInstance(schema.Classes["Bike"], "bmx"));
            model.Instances.Add(herbie);

            // written only by Flush
            Assert.False(db.ResolveFromUri("beetle") == OntologyDatabase.ResolveFromUriResult.Instance);
            // Reading beetle again returns the same object from the cache, counted as one hit.
            Assert.Same(beetle, model.Instances["beetle"]);
            Assert.Equal(1, storage.Cache.Hits);
            // Flush writes the cached instances, after which herbie resolves as an instance.
            storage.Cache.Flush();
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Instance, db.ResolveFromUri("herbie"));

            // A second storage over the same database with its own ReadCache, so its reads go to
            // the database and not to the other cache.
            HybridStorage plain = new HybridStorage(schema, db, false);
            plain.Cache = new ReadCache(10);
            // The first Load misses and reads beetle from the database; the second is served from
            // the cache, giving one miss and one hit.
            Assert.Equal("Kaefer", plain.Load<OwlInstance>("beetle").Properties.Datatype["name"][0].Value);
            Assert.NotNull(plain.Load<OwlInstance>("beetle"));
            Assert.Equal(1, plain.Cache.Hits);
            Assert.Equal(1, plain.Cache.Misses);

            MemoryStream ms = new MemoryStream();
            // Save writes the instances held in the database; bmx was added without properties and
            // comes back with none.
            plain.Save(ms);
            Ontology back = Ontology.Load(new MemoryStream(ms.ToArray()));
            Assert.Equal("Bike", back.Instances["bmx"].Type.Uri);
            Assert.Equal(0, back.Instances["bmx"].Properties.Count);
            Assert.Equal("Herbie", back.Instances["herbie"].Properties.Datatype["name"][0].Value);
        }

        [Fact]
        public void ReadWriteCacheKeepsInstancesUntilItsFlushWritesThem()
        {
            OntologyDatabase db = EmptyDatabase();
            Ontology schema = LoadSchema();
            Ontology model = new Ontology();
            // kitt is added through a first HybridStorage; the model then switches to a
            // CachedHybridStorage whose cache holds two instances, as the comment further down
            // relies on.
            model.Storage = new HybridStorage(schema, db, true);
            model.Instances.Add(new OwlInstance(schema.Classes["Car"], "kitt"));
            CachedHybridStorage storage = new CachedHybridStorage(schema, db, false, 2);
            model.Storage = storage;

            // a loaded instance stays cached; saved and then deleted, it stays deleted
            OwlInstance kitt = model.Instances["kitt"];
            // The second lookup returns the same object from the cache.
            Assert.Same(kitt, model.Instances["kitt"]);
            kitt.Synchronize();
            // After a Synchronize and then a Remove, the Flush leaves kitt absent, so the later
            // delete wins over the earlier save.
            model.Instances.Remove("kitt");
            storage.Cache.Flush();
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Unresolved, db.ResolveFromUri("kitt"));

            // a save with an unstored property fails at Flush and is written by the next one
            OwlDatatypeProperty nick = new OwlDatatypeProperty("nick", OwlDatatypeProperty.Datatype.String);
            OwlInstance beetle = new OwlInstance(schema.Classes["Car"], "beetle");
            beetle.AddProperty(nick.MakeReference("Bug"));
            model.Instances.Add(beetle);
            // Any exception type is accepted because only the failure is asserted; nick is not yet
            // stored at this point.
            Assert.ThrowsAny<Exception>(() => storage.Cache.Flush());
            // Adding nick to the model stores the property, so the retried save of beetle can
            // succeed.
            model.DatatypeProperties.Add(nick);
            ((ReadWriteCache)storage.Cache).MakeSafetyLookup = true;
            // bmx stays in the cache and is not yet in the database.
            model.Instances.Add(new OwlInstance(schema.Classes["Bike"], "bmx"));
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Unresolved, db.ResolveFromUri("bmx"));
            // a third instance fills the cache of two, which is flushed first
            model.Instances.Add(new OwlInstance(schema.Classes["Part"], "engine"));
            // Count 1 is engine alone; the flush before it wrote both beetle, whose failed save
            // was retried, and bmx.
            Assert.Equal(1, storage.Cache.Count);
            Assert.Equal("Bug", db.SelectInstance("beetle").Properties.Datatype["nick"][0].Value);
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Instance, db.ResolveFromUri("bmx"));
            // A final Flush empties the cache and stores engine.
            storage.Cache.Flush();
            Assert.Equal(0, storage.Cache.Count);
            Assert.Equal(OntologyDatabase.ResolveFromUriResult.Instance, db.ResolveFromUri("engine"));
        }

        [Fact]
        public void RepeatedHybridExportsReturnTheirConnections()
        {
            // Called only to reset the database; its connection string is not the one this test
            // uses.
            EmptyDatabase();
            // a pool of its own (another connection string), at most 10 connections
            OntologyDatabase db = new OntologyDatabase(ConnectionString + ";Max Pool Size=10;Connect Timeout=3");
            HybridStorage storage = new HybridStorage(LoadSchema(), db, false);
            for (int i = 0; i < 12; i++)
                storage.Save(new MemoryStream());
        }
    }
}
