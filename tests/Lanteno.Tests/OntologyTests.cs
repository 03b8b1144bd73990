/*
 * Tests the in-memory ontology model. It builds classes, properties and instances in code, matches
 * objects by URI, and loads OWL files and strings through OntologyLoader with its events, imports
 * and optimizations. It writes ontologies back with Save, Export and XmlOntologyExporter, and
 * makes IDs with HashUriFactory. BuildVehicles and DataFile are shared with DatabaseTests, and
 * Uris turns reference collections into URI arrays so that both content and order can be compared.
 * Several tests save to a MemoryStream and load those bytes back to check a round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Lanteno.Core;
using Xunit;

namespace Lanteno.Tests
{
    public class OntologyTests
    {
        internal static string DataFile(string name)
        {
            // Resolves against a data folder in the build output, so vehicles.owl must be copied
            // there.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        /// <summary>
        /// Builds the vehicles ontology in code: Vehicle with disjoint subclasses Car and Bike,
        /// plus Part, hasPart with its inverse partOf, a functional int hasWheels with a
        /// cardinality of 4 on Car, and the instance beetle with engine as a part and 4 wheels.
        /// </summary>
        internal static Ontology BuildVehicles()
        {
            Ontology o = new Ontology();
            o.BaseNamespace = "http://example.org/garage";
            o.DefaultNamespace = "http://example.org/garage#";
            OwlClass vehicle = new OwlClass("Vehicle", "Vehicle");
            // Passing vehicle makes Car a subclass; only the roots Vehicle and Part are added to
            // Classes, yet the collection counts 4, so subclasses appear in it through their
            // parent.
            OwlClass car = new OwlClass("Car", vehicle);
            OwlClass bike = new OwlClass("Bike", vehicle);
            OwlClass part = new OwlClass("Part");
            o.Classes.Add(vehicle);
            o.Classes.Add(part);
            // Called after Car and Bike exist, so the two are marked disjoint with each other.
            vehicle.SetAllSubclassesDisjoint();

            OwlObjectProperty hasPart = new OwlObjectProperty("hasPart");
            hasPart.Domain.Add(vehicle);
            hasPart.Range.Add(part);
            o.ObjectProperties.Add(hasPart);
            // MakeInverse returns partOf linked back to hasPart, with Part as its domain, as the
            // tests check.
            o.ObjectProperties.Add(hasPart.MakeInverse("partOf"));
            OwlDatatypeProperty wheels = new OwlDatatypeProperty("hasWheels", OwlDatatypeProperty.Datatype.Int);
            wheels.Domain.Add(vehicle);
            wheels.IsFunctional = true;
            o.DatatypeProperties.Add(wheels);
            car.Restrictions.Add(new OwlCardinality(car, wheels, 4));

            // engine is made before beetle so beetle can refer to it.
            OwlInstance engine = o.Instances.CreateOrGet(part, "engine");
            OwlInstance beetle = o.Instances.CreateOrGet(car, "beetle");
            beetle.Label = "Beetle";
            // Adding this reference also gives engine the value partOf beetle, as
            // BuildInMemoryAndResolveByUri checks.
            beetle.AddProperty(hasPart.MakeReference(engine));
            beetle.AddProperty(wheels.MakeReference("4"));
            return o;
        }

        [Fact]
        public void BuildInMemoryAndResolveByUri()
        {
            Ontology o = BuildVehicles();

            Assert.Equal(4, o.Classes.Count);
            // ResolveUri returns the very object held in the collection.
            Assert.Same(o.Classes["Car"], o.ResolveUri("Car"));
            Assert.Equal("Vehicle", o.Classes["Car"].Parent.Uri);
            Assert.Equal("Car", o.Classes["Bike"].Disjoints[0].Uri);
            Assert.IsType<OwlDatatypeProperty>(o.ResolveUri("hasWheels"));
            Assert.Same(o.ObjectProperties["hasPart"], o.ObjectProperties["partOf"].Inverse);
            Assert.Equal("Part", o.ObjectProperties["partOf"].Domain[0].Uri);
            Assert.True(o.Contains("beetle"));
            OwlInstance beetle = o.ResolveUri<OwlInstance>("beetle");
            Assert.Equal("engine", beetle.Properties.Object["hasPart"][0].Referenced.Uri);
            Assert.Equal("4", beetle.Properties.Datatype["hasWheels"][0].Value);
            // the inverse reference is added on the target instance
            Assert.Equal("beetle", o.Instances["engine"].Properties.Object["partOf"][0].Referenced.Uri);
            Assert.Equal(4, ((OwlCardinality)o.Classes["Car"].Restrictions[0]).Cardinality);

            // removed items leave the collection, a moved class leaves its old parent
            o.Classes.Add(new OwlClass("Temp"));
            o.Classes.Remove("Temp");
            // Remove takes the instance object as well as a URI string.
            o.Instances.Remove(o.Instances["engine"]);
            // Adding Bike under Part moves it, so Vehicle keeps only Car, while the class list
            // order stays Vehicle, Car, Bike, Part.
            o.Classes["Part"].Subclasses.Add(o.Classes["Bike"]);
            Assert.Equal(new[] { "Vehicle", "Car", "Bike", "Part" }, Uris(o.Classes));
            Assert.Equal(new[] { "beetle" }, Uris(o.Instances));
            Assert.Equal(new[] { "Car" }, Uris(o.Classes["Vehicle"].Subclasses));
        }

        [Fact]
        public void ObjectsAndChildrenMatchByUri()
        {
            // equal objects hash alike
            Assert.True(new HashSet<OwlObject> { new OwlClass("Car") }.Contains(new OwlClass("Car")));
            // a child added twice is held once, and removing it by value takes it out
            OwlClass vehicle = new OwlClass("Vehicle");
            // The constructor already makes Car a child of Vehicle, so the explicit Add below is a
            // second addition.
            OwlClass car = new OwlClass("Car", vehicle);
            vehicle.Subclasses.Add(car);
            Assert.Equal(new[] { "Car" }, Uris(vehicle.Subclasses));
            vehicle.Subclasses.Remove(car);
            Assert.Empty(vehicle.Subclasses);
            // Removing Car from the subclasses also clears its Parent.
            Assert.Null(car.Parent);

            // properties that are subproperties of each other are added and removed together
            OwlObjectProperty drives = new OwlObjectProperty("drives");
            OwlObjectProperty steers = new OwlObjectProperty("steers");
            // drives and steers become subproperties of each other, a cycle that both Add and
            // Remove get through.
            drives.Subproperties.Add(steers);
            steers.Subproperties.Add(drives);
            Ontology o = new Ontology();
            // A standalone collection over a separate Ontology, checked to behave like
            // o.ObjectProperties.
            OwlObjectPropertyCollection properties = new OwlObjectPropertyCollection(new Ontology());
            properties.Add(drives);
            o.ObjectProperties.Add(drives);
            Assert.Equal(new[] { "drives", "steers" }, Uris(properties));
            Assert.Equal(new[] { "drives", "steers" }, Uris(o.ObjectProperties));
            // Removing steers alone empties both collections because the linked property goes with
            // it.
            properties.Remove(steers);
            o.ObjectProperties.Remove(steers);
            Assert.Empty(properties);
            Assert.Empty(o.ObjectProperties);
        }

        [Fact]
        public void InstanceOutsideAnOntologyWritesItsValues()
        {
            Ontology o = BuildVehicles();
            // Trailer belongs to no ontology, yet ToXml still writes the hasWheels value 2 as
            // element text.
            OwlInstance loose = new OwlInstance(new OwlClass("Trailer"), "trailer");
            loose.AddProperty(o.DatatypeProperties["hasWheels"].MakeReference("2"));
            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);
            loose.ToXml(writer);
            writer.Flush();

            Assert.Contains(">2</hasWheels>", sw.ToString());
        }

        [Fact]
        public void LoaderLoadsFileWithEventsAndCancel()
        {
            OntologyLoader loader = new OntologyLoader();
            List<string> loaded = new List<string>();
            // Cancelling Bike keeps it out of the ontology, while ClassLoaded still reports it, as
            // the asserts show.
            loader.ClassLoading += delegate(object s, ObjectLoadingEventArgs e) { e.Cancel = e.Object.Uri == "Bike"; };
            loader.ObjectPropertyLoading += delegate(object s, ObjectLoadingEventArgs e) { e.Cancel = e.Object.Uri == "near"; };
            loader.ClassLoaded += delegate(object s, ObjectLoadingEventArgs e) { loaded.Add(e.Object.Uri); };
            loader.InstanceLoaded += delegate(object s, ObjectLoadingEventArgs e) { loaded.Add(e.Object.Uri); };
            loader.Load(DataFile("vehicles.owl"));
            Ontology o = loader.Ontology;

            Assert.Contains("Bike", loaded);
            Assert.Contains("beetle", loaded);
            Assert.False(o.Classes.Contains("Bike"));
            Assert.False(o.ObjectProperties.Contains("near"));
            Assert.Equal("http://example.org/vehicles", o.BaseNamespace);
            // Classes come in file order, without the cancelled Bike.
            Assert.Equal(new[] { "Vehicle", "Car", "Automobile", "Part" }, Uris(o.Classes));
            Assert.Equal("Vehicle", o.Classes["Car"].Parent.Uri);
            Assert.True(o.ObjectProperties["partOf"].IsTransitive);
            Assert.Same(o.ObjectProperties["partOf"], o.ObjectProperties["hasPart"].Inverse);
            Assert.Equal(OwlDatatypeProperty.Datatype.Int, o.DatatypeProperties["hasWheels"].Range);
            Assert.True(o.DatatypeProperties["hasWheels"].IsFunctional);
            // The restriction on Car resolves to the same hasWheels object as the collection
            // holds.
            Assert.Same(o.DatatypeProperties["hasWheels"], o.Classes["Car"].Restrictions[0].PropertyReference.Resolve());
            OwlInstance beetle = o.Instances["beetle"];
            Assert.Same(o.Classes["Car"], beetle.Type.Resolve());
            Assert.Equal("Kaefer", beetle.Properties.Datatype["name"][0].Value);
            Assert.Same(o.Instances["engine"], beetle.Properties.Object["hasPart"][0].Referenced.Resolve());
        }

        [Fact]
        public void LoaderKeysEveryObjectByLocalName()
        {
            // Every object is stored under its local name, even where the file names it by a full
            // URI.
            Ontology o = Ontology.Load(DataFile("vehicles.owl"));

            // an empty property element given by rdf:about
            Assert.True(o.DatatypeProperties.Contains("color"));
            Assert.True(o.ObjectProperties["near"].IsSymmetric);
            Assert.Equal("red", o.Instances["beetle"].Properties.Datatype["color"][0].Value);
            // an rdf:Description instance typed by a full URI
            Assert.Same(o.Classes["Car"], o.Instances["herbie"].Type.Resolve());
        }

        [Fact]
        public void LoaderReadsUnindentedFile()
        {
            // No whitespace between elements; Car comes before Vehicle, and mini gives its label
            // after its values.
            string owl = "<?xml version=\"1.0\"?><rdf:RDF xmlns=\"http://example.org/c#\" xml:base=\"http://example.org/c\""
                + " xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:rdfs=\"http://www.w3.org/2000/01/rdf-schema#\""
                + " xmlns:owl=\"http://www.w3.org/2002/07/owl#\">"
                + "<owl:Class rdf:ID=\"Car\"><rdfs:label>Car</rdfs:label><rdfs:subClassOf rdf:resource=\"#Vehicle\"/>"
                + "<rdfs:subClassOf><owl:Restriction><owl:onProperty rdf:resource=\"#wheels\"/>"
                + "<owl:cardinality>4</owl:cardinality></owl:Restriction></rdfs:subClassOf></owl:Class>"
                + "<owl:Class rdf:ID=\"Vehicle\"><rdfs:label>Vehicle</rdfs:label></owl:Class>"
                + "<owl:DatatypeProperty rdf:ID=\"wheels\"><rdfs:label>wheels</rdfs:label><rdfs:domain rdf:resource=\"#Vehicle\"/></owl:DatatypeProperty>"
                + "<owl:ObjectProperty rdf:ID=\"towedBy\"/><owl:ObjectProperty rdf:ID=\"tows\"><owl:inverseOf rdf:resource=\"#towedBy\"/></owl:ObjectProperty>"
                + "<Car rdf:ID=\"beetle\"><rdfs:label>Beetle</rdfs:label><wheels>4</wheels></Car>"
                + "<Car rdf:ID=\"mini\"><wheels>4</wheels><tows rdf:resource=\"#beetle\"/><rdfs:label>Mini</rdfs:label></Car></rdf:RDF>";
            OntologyLoader loader = new OntologyLoader();
            loader.Optimizations = new Ontology.Optimization();
            // With AddInverseObjectPropertyReference off, mini tows beetle adds no inverse value
            // to beetle.
            loader.Optimizations.AddInverseObjectPropertyReference = false;
            loader.Load(new MemoryStream(Encoding.UTF8.GetBytes(owl)));
            Ontology o = loader.Ontology;

            // a class declared before its parent still joins the parent's subclasses
            Assert.Equal(new[] { "Car", "Vehicle" }, Uris(o.Classes));
            Assert.Equal("Vehicle", o.Classes["Car"].Parent.Uri);
            Assert.Equal(new[] { "Car" }, Uris(o.Classes["Vehicle"].Subclasses));
            // The anonymous restriction inside subClassOf becomes a restriction, not a second
            // parent.
            Assert.Equal(1, o.Classes["Car"].Restrictions.Count);
            Assert.Equal("Vehicle", o.DatatypeProperties["wheels"].Domain[0].Uri);
            Assert.Equal(new[] { "beetle", "mini" }, Uris(o.Instances));
            Assert.Equal("4", o.Instances["beetle"].Properties.Datatype["wheels"][0].Value);
            Assert.Equal("Mini", o.Instances["mini"].Label);
            // instance values follow the loader's optimizations: no inverse value added
            Assert.Empty(o.Instances["beetle"].Properties.Object);
        }

        [Fact]
        public void LoaderLoadsImportsFromUris()
        {
            // A new random temp folder, so the files do not clash with other runs.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string a = Path.Combine(dir, "a.owl"), b = Path.Combine(dir, "b.owl"), bad = Path.Combine(dir, "bad.owl");
            // Builds a minimal ontology whose base is its own file URI, importing another file and
            // declaring one class.
            Func<string, string, string, string> owl = delegate(string self, string import, string cls)
            {
                return "<?xml version=\"1.0\"?><rdf:RDF xml:base=\"" + new Uri(self).AbsoluteUri + "\""
                    + " xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:owl=\"http://www.w3.org/2002/07/owl#\">"
                    + "<owl:Ontology rdf:about=\"\"><owl:imports rdf:resource=\"" + new Uri(import).AbsoluteUri + "\"/></owl:Ontology>"
                    + "<owl:Class rdf:ID=\"" + cls + "\"/></rdf:RDF>";
            };
            // two ontologies that import each other
            File.WriteAllText(a, owl(a, b, "Car"));
            File.WriteAllText(b, owl(b, a, "Vehicle"));
            // Dropping the closing rdf:RDF tag leaves bad.owl malformed.
            File.WriteAllText(bad, owl(bad, a, "Bike").Replace("</rdf:RDF>", ""));
            OntologyLoader loader = new OntologyLoader();
            // Loading a follows its import to b, and b imports a back; b's ontology is then found
            // in SchemaTable under its absolute URI.
            loader.Load(new Uri(a));

            Assert.True(loader.Ontology.Classes.Contains("Car"));
            Assert.True(loader.SchemaTable[new Uri(b).AbsoluteUri].Classes.Contains("Vehicle"));
            // a malformed ontology is reported rather than loaded in part
            Assert.Throws<XmlException>(() => Ontology.Load(new Uri(bad)));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExportedOntologyLoadsBack()
        {
            Ontology o = BuildVehicles();
            MemoryStream ms = new MemoryStream();
            // The saved bytes are copied out and loaded as a new ontology.
            o.Save(ms);
            Ontology back = Ontology.Load(new MemoryStream(ms.ToArray()));

            // The URI arrays are compared in order, so Save keeps the order of each collection.
            Assert.Equal(Uris(o.Classes), Uris(back.Classes));
            Assert.Equal(Uris(o.ObjectProperties), Uris(back.ObjectProperties));
            Assert.Equal(Uris(o.DatatypeProperties), Uris(back.DatatypeProperties));
            Assert.Equal(Uris(o.Instances), Uris(back.Instances));
            Assert.Equal("Vehicle", back.Classes["Bike"].Parent.Uri);
            Assert.Same(back.ObjectProperties["hasPart"], back.ObjectProperties["partOf"].Inverse);
            Assert.Equal(OwlDatatypeProperty.Datatype.Int, back.DatatypeProperties["hasWheels"].Range);
            OwlInstance beetle = back.Instances["beetle"];
            Assert.Equal("Beetle", beetle.Label);
            Assert.Equal("engine", beetle.Properties.Object["hasPart"][0].Referenced.Uri);
            Assert.Equal("4", beetle.Properties.Datatype["hasWheels"][0].Value);
        }

        [Fact]
        public void ExportWritesRestrictionOnPropertyOfAnotherOntology()
        {
            Ontology other = new Ontology();
            other.BaseNamespace = "http://example.org/other";
            other.DefaultNamespace = "http://example.org/other#";
            OwlDatatypeProperty size = new OwlDatatypeProperty("size");
            other.DatatypeProperties.Add(size);
            Ontology o = BuildVehicles();
            // The restriction's property size belongs to another ontology with its own namespace;
            // Export still writes it so that it loads back under the local name size.
            o.Classes["Part"].Restrictions.Add(new OwlMaxCardinality(o.Classes["Part"], size, 1));
            MemoryStream ms = new MemoryStream();
            o.Export(ms);
            Ontology back = Ontology.Load(new MemoryStream(ms.ToArray()));

            Assert.Equal("size", back.Classes["Part"].Restrictions[0].PropertyReference.Uri);
        }

        [Fact]
        public void XmlOntologyExporterWritesLoadableDocument()
        {
            Ontology o = BuildVehicles();
            MemoryStream ms = new MemoryStream();
#pragma warning disable 612
            // Warning 612 is the C# warning for using an obsolete member, raised here by the
            // XmlOntologyExporter constructor.
            XmlOntologyExporter exporter = new XmlOntologyExporter(ms);
#pragma warning restore 612
            // Set so beetle and engine are written into the document.
            exporter.ExportInstances = true;
            exporter.Export(o);
            Ontology back = Ontology.Load(new MemoryStream(ms.ToArray()));

            Assert.Equal(Uris(o.Classes), Uris(back.Classes));
            Assert.Equal(Uris(o.Instances), Uris(back.Instances));
        }

        [Fact]
        public void HashUriFactoryMakesStableIds()
        {
            // The default factory and a new HashUriFactory give the same ID, so the ID depends
            // only on the input string.
            string id = UriFactory<string>.Default.GetUri("http://example.org/garage#beetle");
            Assert.Equal(id, new HashUriFactory().GetUri("http://example.org/garage#beetle"));
            Assert.StartsWith("ID", id);
            Assert.NotEqual(id, UriFactory<string>.Default.GetUri("http://example.org/garage#bmx"));
            // every byte of the hash gives two digits
            Assert.Equal("IDD41D8CD98F00B204E9800998ECF8427E", new HashUriFactory().GetUri(""));
        }

        /// <summary>
        /// Reads Uri from each reference without resolving it, unlike DatabaseTests.Uris, and keeps
        /// the collection's enumeration order.
        /// </summary>
        internal static string[] Uris<T>(IEnumerable<IReference<T>> items) where T : IReferenceable
        {
            List<string> uris = new List<string>();
            foreach (IReference<T> r in items)
                uris.Add(r.Uri);
            return uris.ToArray();
        }
    }
}
