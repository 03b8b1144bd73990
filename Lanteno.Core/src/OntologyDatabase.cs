/*
 * Maps ontologies, their namespaces, OWL classes, object and datatype properties, instances and
 * the property values of instances to rows in a SQL Server database, through one named stored
 * procedure per operation. Each method opens its own connection from the stored connection string,
 * runs a single command and closes that connection again, so no call depends on state left by
 * another. Reads fill a DataSet and turn rows into model objects. Related classes, properties and
 * instances are attached as Database*Reference objects that carry this database and a stored ID or
 * URI, not as loaded objects. Inserts copy the ID the procedure returns in an output parameter
 * back onto the model object, and later inserts pass that ID on, so an ontology must carry its ID
 * before anything is inserted into it.
 */
using System;

using OwlNamespace = Lanteno.Core.OwlNamespace; // workaround for ns weirdness between Monodevelop and mono
using System.Data;
using System.Data.SqlClient;

namespace Lanteno.Core {

	/// <summary>
	/// The only state is the connection string. No connection outlives a single call, except those
	/// held open by the readers returned from the SelectTypes, SelectObjectProperties,
	/// SelectDatatypeProperties, SelectInstances and SelectAll* methods.
	/// </summary>
	public class OntologyDatabase {

		private string connectionString;

		public OntologyDatabase(string connectionString) {
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Each method reads the field when it opens its connection, so a new value takes effect on
		/// the next call and leaves already returned readers untouched.
		/// </summary>
		public string ConnectionString {
			get {
				return connectionString;
			}
			set {
				connectionString = value;
			}
		}

		/// <summary>
		/// The caller owns the returned, already opened connection and must close it. Every method
		/// below gets its connection here, one per command, so a method that runs several
		/// procedures opens several connections in turn. If Open fails, its exception reaches the
		/// caller and no command runs.
		/// </summary>
		public SqlConnection OpenSqlConnection() {
			SqlConnection connection = new SqlConnection(connectionString);
			connection.Open();
			return connection;
		}

		/// <summary>
		/// Runs the parameterless InitializeDatabase procedure. Whatever schema or data it sets up
		/// is decided inside the procedure.
		/// </summary>
		public void InitializeDatabase() {
			SqlCommand initializeCommand = new SqlCommand("InitializeDatabase", OpenSqlConnection());
			initializeCommand.CommandType = CommandType.StoredProcedure;
			initializeCommand.ExecuteNonQuery();
			initializeCommand.Connection.Close();
		}

		//Ontology

		public Ontology SelectOntology(string uri, bool selectSchema) {
			// Looks the ontology up by URI. Only the ID is taken from its row. Base, default,
			// namespace and import URIs are then filled in by a second query keyed on that ID.
			SqlConnection connection = OpenSqlConnection();
			SqlCommand selectOntologyCommand = new SqlCommand("SelectOntology", connection);
			selectOntologyCommand.Parameters.Add(new SqlParameter("@Uri", uri));

			selectOntologyCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectOntologyCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			connection.Close();

			// Only the first result set of the procedure is read.
			DataTable ontologyTable = dataSet.Tables[0];

			// A URI with no row yields null. If several rows come back, the first one is used.
			if ( ontologyTable.Rows.Count == 0 ) {
				return null;
			}

			DataRow ontologyRow = ontologyTable.Rows[0];

			Ontology ontology = new Ontology();
			// The ID must be set before SelectOntologyNamespaces runs, because that query filters
			// on ontology.ID.
			ontology.ID = (int)ontologyRow["OntologyID"];
			SelectOntologyNamespaces(ontology);

			return ontology;
		}

		/// <summary>
		/// VersionInfo is always stored as an empty string. The only thing copied back onto the
		/// ontology is the new Int identifier.
		/// </summary>
		public void InsertOntology(Ontology ontology) {
			SqlConnection connection = OpenSqlConnection();

			SqlCommand insertCommand = new SqlCommand("InsertOntology", connection);
			insertCommand.Parameters.Add(new SqlParameter("@VersionInfo", String.Empty));
			SqlParameter ontologyIdParameter = new SqlParameter("@OntologyID", SqlDbType.Int);
			ontologyIdParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(ontologyIdParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			connection.Close();

			// The output value is available only after ExecuteNonQuery has run and the connection
			// is closed. The cast to int needs the procedure to assign a non-null value.
			ontology.ID = (int)ontologyIdParameter.Value;
		}

		/// <summary>
		/// Sorts each stored namespace row into one of four places on the ontology. An xml:base row
		/// becomes BaseNamespace, and an unprefixed xmlns row becomes DefaultNamespace. Every other
		/// row becomes an OwlNamespace in Imports or Namespaces, chosen by its Imported flag.
		/// </summary>
		private void SelectOntologyNamespaces(Ontology ontology) {
			SqlConnection connection = OpenSqlConnection();
			SqlCommand selectNamespacesCommand = new SqlCommand("SelectOntologyNamespaces", connection);
			selectNamespacesCommand.Parameters.Add(new SqlParameter("@OntologyID", ontology.ID));

			selectNamespacesCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectNamespacesCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			connection.Close();

			DataTable namespaceTable = dataSet.Tables[0];

			foreach ( DataRow namespaceRow in namespaceTable.Rows ) {
				int nsRegId = (int)namespaceRow["ID"];
				// A NULL prefix reads back as String.Empty. This mirrors InsertNamespace, which
				// stores an empty prefix as null. For example, a namespace inserted with Prefix ""
				// is stored with a NULL prefix and comes back here with Prefix "".
				string nsPrefix = namespaceRow["Prefix"] != DBNull.Value ? (string)namespaceRow["Prefix"] : String.Empty;
				string nsName = (string)namespaceRow["Name"];
				string nsUri = (string)namespaceRow["Uri"];
				bool nsImported = (bool)namespaceRow["Imported"];

				// A row with Prefix "xml" and Name "base" sets the base URI. Its Imported flag is
				// not consulted.
				if ( nsPrefix == "xml" && nsName == "base" ) {
					ontology.BaseNamespace = nsUri;
				} else if ( ( String.IsNullOrEmpty(nsPrefix) && nsName == "xmlns" ) ) {
					// A row with no prefix and Name "xmlns" supplies the default namespace URI. As
					// with the base row, Imported is ignored and no OwlNamespace is created.
					ontology.DefaultNamespace = nsUri;
				} else {
					// Rows that match neither special case keep their prefix, name and URI. Rows
					// with Imported true are listed under Imports, and all others under
					// Namespaces.
					OwlNamespace ns = new OwlNamespace(nsPrefix, nsName, nsUri);
					if ( nsImported ) {
						ontology.Imports.Add(ns);
					} else {
						ontology.Namespaces.Add(ns);
					}
				}
			}

		}

		/// <summary>
		/// Records an ordinary, non-imported namespace.
		/// </summary>
		public void InsertNamespace(Ontology ontology, OwlNamespace ns) {
			InsertNamespace(ontology, ns, false);
		}

		public void InsertNamespace(Ontology ontology, OwlNamespace ns, bool imported) {
			SqlConnection connection = OpenSqlConnection();

			SqlCommand insertCommand = new SqlCommand("InsertNamespace", connection);
			insertCommand.Parameters.Add(new SqlParameter("@OntologyID", ontology.ID));
			// An empty or null prefix is sent as null. SelectOntologyNamespaces turns it back into
			// an empty string.
			insertCommand.Parameters.Add(new SqlParameter("@Prefix", !string.IsNullOrEmpty(ns.Prefix) ? ns.Prefix : null));
			insertCommand.Parameters.Add(new SqlParameter("@Name", ns.Name));
			insertCommand.Parameters.Add(new SqlParameter("@Uri", ns.Value));
			insertCommand.Parameters.Add(new SqlParameter("@Imported", imported));
			SqlParameter nsRegIdParameter = new SqlParameter("@ID", SqlDbType.Int);
			nsRegIdParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(nsRegIdParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			connection.Close();

			// The new row ID is written onto the namespace object itself, as an Int.
			ns.ID = (int)nsRegIdParameter.Value;
		}
		/// <summary>
		/// Uses the same procedure as InsertNamespace with Imported set, so
		/// SelectOntologyNamespaces later returns this namespace in Imports.
		/// </summary>
		public void InsertImport(Ontology ontology, OwlNamespace import) {
			InsertNamespace(ontology, import, true);
		}

		//Type

		public long SelectTypeId(string uri) {
			// Returns only the numeric ID for a class URI. The cast needs the procedure's scalar
			// to be a non-null bigint; a null scalar throws when unboxed.
			SqlCommand selectTypeCommand = new SqlCommand("SelectTypeId", OpenSqlConnection());
			selectTypeCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectTypeCommand.CommandType = CommandType.StoredProcedure;
			long typeId = (long)selectTypeCommand.ExecuteScalar();
			selectTypeCommand.Connection.Close();

			return typeId;
		}

		/// <summary>
		/// Loads a full OwlClass by URI. This costs four round trips: the type row, then its
		/// subtypes, disjoints and equivalents.
		/// </summary>
		public OwlClass SelectType(string uri) {
			SqlCommand selectTypeCommand = new SqlCommand("SelectType", OpenSqlConnection());
			selectTypeCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectTypeCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectTypeCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectTypeCommand.Connection.Close();

			// Anything other than exactly one row yields null, so both a missing URI and a
			// duplicated one return null.
			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow typeRow = dataSet.Tables[0].Rows[0];

			return SelectType(typeRow);
		}

		/// <summary>
		/// Same as SelectType(string), with the row looked up by its TypeID through the
		/// SelectTypeById procedure.
		/// </summary>
		public OwlClass SelectTypeById(long id) {
			SqlCommand selectTypeCommand = new SqlCommand("SelectTypeById", OpenSqlConnection());
			selectTypeCommand.Parameters.Add(new SqlParameter("@ID", id));
			selectTypeCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectTypeCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectTypeCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow typeRow = dataSet.Tables[0].Rows[0];

			return SelectType(typeRow);
		}

		/// <summary>
		/// Builds an OwlClass from a type row. The parent, subclasses, disjoints and equivalents
		/// are attached as DatabaseTypeReference objects that hold this database and a TypeID, not
		/// as loaded classes.
		/// </summary>
		private OwlClass SelectType(DataRow row) {
			long typeId = (long)row["TypeID"];
			string typeUri = (string)row["Uri"];
			// A NULL ParentID gives a class with a null parent. Otherwise the parent reference
			// keeps only the stored ID.
			DatabaseTypeReference parent = row["ParentID"] != DBNull.Value ? new DatabaseTypeReference(this, (long)row["ParentID"]) : null;

			OwlClass owlClass = new OwlClass(typeUri, (string)row["Label"], parent);
			owlClass.ID = typeId;

			// The three lists below are queried by this class's URI, not its ID. Each query runs
			// on its own connection.
			DataTable subtypeTable = SelectSubtypes(typeUri);
			for ( int i = 0; i < subtypeTable.Rows.Count; i++ ) {
				// Subclasses.Add is called with a second argument of false. Disjoints and
				// Equivalents below use the one-argument Add.
				owlClass.Subclasses.Add(new DatabaseTypeReference(this, (long)subtypeTable.Rows[i]["TypeID"]), false);
			}

			DataTable disjointTable = SelectTypeDisjoints(typeUri);
			for ( int i = 0; i < disjointTable.Rows.Count; i++ ) {
				owlClass.Disjoints.Add(new DatabaseTypeReference(this, (long)disjointTable.Rows[i]["TypeID"]));
			}
			
			DataTable equivalentTable = SelectTypeEquivalents(typeUri);
			for ( int i = 0; i < equivalentTable.Rows.Count; i++ ) {
				owlClass.Equivalents.Add(new DatabaseTypeReference(this, (long)equivalentTable.Rows[i]["TypeID"]));
			}

			return owlClass;
		}

		/// <summary>
		/// The reader owns an open connection. CloseConnection makes closing or disposing the
		/// reader close that connection, so the caller must do one of these.
		/// </summary>
		public SqlDataReader SelectTypes() {
			SqlCommand selectTypeCommand = new SqlCommand("SelectTypes", OpenSqlConnection());
			selectTypeCommand.CommandType = CommandType.StoredProcedure;
			return selectTypeCommand.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Returns the first result table as it is. Callers read its TypeID column.
		/// </summary>
		private DataTable SelectSubtypes(string uri) {
			SqlCommand selectSubtypesCommand = new SqlCommand("SelectSubtypes", OpenSqlConnection());
			selectSubtypesCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectSubtypesCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectSubtypesCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectSubtypesCommand.Connection.Close();
			return dataSet.Tables[0];
		}

		private DataTable SelectTypeDisjoints(string uri) {
			SqlCommand selectDisjointsCommand = new SqlCommand("SelectTypeDisjoints", OpenSqlConnection());
			selectDisjointsCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectDisjointsCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectDisjointsCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectDisjointsCommand.Connection.Close();
			return dataSet.Tables[0];
		}

		private DataTable SelectTypeEquivalents(string uri) {
			SqlCommand selectEquivalentsCommand = new SqlCommand("SelectTypeEquivalents", OpenSqlConnection());
			selectEquivalentsCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectEquivalentsCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectEquivalentsCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectEquivalentsCommand.Connection.Close();
			return dataSet.Tables[0];
		}

		public void InsertType(OwlClass owlClass) {
			SqlCommand insertTypeCommand = new SqlCommand("InsertType", OpenSqlConnection());
			insertTypeCommand.Parameters.Add(new SqlParameter("@OntologyID", owlClass.Ontology.ID));
			insertTypeCommand.Parameters.Add(new SqlParameter("@Uri", owlClass.Uri));
			insertTypeCommand.Parameters.Add(new SqlParameter("@Label", owlClass.Label));
			if ( owlClass.Parent != null ) {
				insertTypeCommand.Parameters.Add(new SqlParameter("@Parent", owlClass.Parent.Uri));
			}

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertTypeCommand.Parameters.Add(idParameter);

			insertTypeCommand.CommandType = CommandType.StoredProcedure;
			insertTypeCommand.ExecuteNonQuery();
			insertTypeCommand.Connection.Close();

			// The identifier comes back as BigInt and is stored as a long on the class.
			owlClass.ID = (long)idParameter.Value;
		}

		public void UpdateType(OwlClass owlClass) {
			SqlCommand updateTypeCommand = new SqlCommand("UpdateType", OpenSqlConnection());
			updateTypeCommand.Parameters.Add(new SqlParameter("@ID", owlClass.ID));
			updateTypeCommand.Parameters.Add(new SqlParameter("@Uri", owlClass.Uri));
			updateTypeCommand.Parameters.Add(new SqlParameter("@Label", owlClass.Label));
			updateTypeCommand.Parameters.Add(new SqlParameter("@Parent", owlClass.Parent != null ? owlClass.Parent.Uri : null));

			updateTypeCommand.CommandType = CommandType.StoredProcedure;
			updateTypeCommand.ExecuteNonQuery();
			updateTypeCommand.Connection.Close();
		}

		/// <summary>
		/// Deletes by URI. Whether subtypes, disjoints or references to this type are removed as
		/// well is left to the procedure.
		/// </summary>
		public void DeleteType(string uri) {
			SqlCommand deleteTypeCommand = new SqlCommand("DeleteType", OpenSqlConnection());
			deleteTypeCommand.Parameters.Add(new SqlParameter("@Uri", uri));

			deleteTypeCommand.CommandType = CommandType.StoredProcedure;
			deleteTypeCommand.ExecuteNonQuery();
			deleteTypeCommand.Connection.Close();
		}

		/// <summary>
		/// Records that the two classes are disjoint, matching them by identifier.
		/// </summary>
		public void InsertTypeDisjoint(OwlClass owlClass, OwlClass disjoint) {
			// Both classes are sent by URI: owlClass as @Uri and the other class as @DisjointUri.
			// An @ID output parameter is registered for the procedure.
			SqlCommand insertDisjointCommand = new SqlCommand("InsertTypeDisjoint", OpenSqlConnection());
			insertDisjointCommand.Parameters.Add(new SqlParameter("@Uri", owlClass.Uri));
			insertDisjointCommand.Parameters.Add(new SqlParameter("@DisjointUri", disjoint.Uri));

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertDisjointCommand.Parameters.Add(idParameter);
			insertDisjointCommand.CommandType = CommandType.StoredProcedure;
			insertDisjointCommand.ExecuteNonQuery();
			insertDisjointCommand.Connection.Close();
		}

		/// <summary>
		/// Records that the two classes are equivalent, matching them by identifier.
		/// </summary>
		public void InsertTypeEquivalent(OwlClass owlClass, OwlClass equivalent) {
			// Both classes are sent by URI: owlClass as @Uri and the other class as
			// @EquivalentUri. An @ID output parameter is registered, as in InsertTypeDisjoint.
			SqlCommand insertEquivalentCommand = new SqlCommand("InsertTypeEquivalent", OpenSqlConnection());
			insertEquivalentCommand.Parameters.Add(new SqlParameter("@Uri", owlClass.Uri));
			insertEquivalentCommand.Parameters.Add(new SqlParameter("@EquivalentUri", equivalent.Uri));

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertEquivalentCommand.Parameters.Add(idParameter);
			insertEquivalentCommand.CommandType = CommandType.StoredProcedure;
			insertEquivalentCommand.ExecuteNonQuery();
			insertEquivalentCommand.Connection.Close();
		}

		//ObjectProperty

		public long SelectObjectPropertyId(string uri) {
			// The cast needs the scalar to be a non-null bigint.
			SqlCommand selectCommand = new SqlCommand("SelectObjectPropertyId", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			long propertyId = (long)selectCommand.ExecuteScalar();
			selectCommand.Connection.Close();

			return propertyId;
		}

		/// <summary>
		/// Public lookups always load the inverse property one level deep.
		/// </summary>
		public OwlObjectProperty SelectObjectProperty(string uri) {
			return SelectObjectProperty(uri, true);
		}

		/// <summary>
		/// The selectInverse flag is passed to the row mapper, which decides whether the inverse
		/// property is loaded.
		/// </summary>
		private OwlObjectProperty SelectObjectProperty(string uri, bool selectInverse) {
			SqlCommand selectCommand = new SqlCommand("SelectObjectProperty", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow propRow = dataSet.Tables[0].Rows[0];

			return SelectObjectProperty(propRow, selectInverse);
		}

		public OwlObjectProperty SelectObjectPropertyById(long id) {
			return SelectObjectPropertyById(id, true);
		}

		private OwlObjectProperty SelectObjectPropertyById(long id, bool selectInverse) {
			// Uses the same SelectObjectProperty procedure as the URI lookup, but binds @ID
			// instead of @Uri.
			SqlCommand selectCommand = new SqlCommand("SelectObjectProperty", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@ID", id));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow propRow = dataSet.Tables[0].Rows[0];

			return SelectObjectProperty(propRow, selectInverse);
		}

		/// <summary>
		/// Copies the four boolean characteristics from the row. Domain and range classes are added
		/// as DatabaseTypeReference objects built from their IDs.
		/// </summary>
		private OwlObjectProperty SelectObjectProperty(DataRow row, bool selectInverse) {
			long propId = (long)row["ID"];
			string propUri = (string)row["Uri"];

			OwlObjectProperty prop = new OwlObjectProperty(propUri);
			prop.ID = propId;
			prop.IsFunctional = (bool)row["IsFunctional"];
			prop.IsInverseFunctional = (bool)row["IsInverseFunctional"];
			prop.IsSymmetric = (bool)row["IsSymmetric"];
			prop.IsTransitive = (bool)row["IsTransitive"];
			// The inverse is loaded with selectInverse false, so its own InverseID is not
			// followed. For example, when P has inverse Q and Q has inverse P, loading P also
			// loads Q, but Q.Inverse stays null instead of loading P again without end.
			if ( selectInverse && row["InverseID"] != DBNull.Value ) {
				prop.Inverse = SelectObjectPropertyById((long)row["InverseID"], false);
			}

			// Domains and ranges are queried by the property URI, each on a separate connection.
			// The columns read are DomainID and RangeID.
			DataTable domainTable = SelectObjectDomains(propUri);
			for ( int i = 0; i < domainTable.Rows.Count; i++ ) {
				prop.Domain.Add(new DatabaseTypeReference(this, (long)domainTable.Rows[i]["DomainID"]));
			}

			DataTable rangeTable = SelectObjectRanges(propUri);
			for ( int i = 0; i < rangeTable.Rows.Count; i++ ) {
				prop.Range.Add(new DatabaseTypeReference(this, (long)rangeTable.Rows[i]["RangeID"]));
			}

			return prop;
		}

		/// <summary>
		/// The caller must close the reader to release its connection.
		/// </summary>
		public SqlDataReader SelectObjectProperties() {
			SqlCommand selectCommand = new SqlCommand("SelectObjectProperties", OpenSqlConnection());
			selectCommand.CommandType = CommandType.StoredProcedure;
			return selectCommand.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Needs prop.Ontology to carry an ID. The inverse and the parent are passed by URI, and
		/// each is left out when null.
		/// </summary>
		public void InsertObjectProperty(OwlObjectProperty prop) {
			SqlCommand insertCommand = new SqlCommand("InsertObjectProperty", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@OntologyID", prop.Ontology.ID));
			insertCommand.Parameters.Add(new SqlParameter("@Uri", prop.Uri));
			insertCommand.Parameters.Add(new SqlParameter("@IsFunctional", prop.IsFunctional));
			insertCommand.Parameters.Add(new SqlParameter("@IsInverseFunctional", prop.IsInverseFunctional));
			insertCommand.Parameters.Add(new SqlParameter("@IsSymmetric", prop.IsSymmetric));
			insertCommand.Parameters.Add(new SqlParameter("@IsTransitive", prop.IsTransitive));
			if ( prop.Inverse != null ) {
				insertCommand.Parameters.Add(new SqlParameter("@Inverse", prop.Inverse.Uri));
			}
			if ( prop.Parent != null ) {
				insertCommand.Parameters.Add(new SqlParameter("@Parent", prop.Parent.Uri));
			}

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(idParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();

			prop.ID = (long)idParameter.Value;
		}

		/// <summary>
		/// Deletes by URI. What happens to stored domains, ranges and instance values of this
		/// property is decided by the procedure.
		/// </summary>
		public void DeleteObjectProperty(string uri) {
			SqlCommand deleteCommand = new SqlCommand("DeleteObjectProperty", OpenSqlConnection());
			deleteCommand.Parameters.Add(new SqlParameter("@Uri", uri));

			deleteCommand.CommandType = CommandType.StoredProcedure;
			deleteCommand.ExecuteNonQuery();
			deleteCommand.Connection.Close();
		}

		private DataTable SelectObjectDomains(string propUri) {
			SqlCommand selectCommand = new SqlCommand("SelectObjectDomains", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", propUri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();
			return dataSet.Tables[0];
		}

		/// <summary>
		/// The property and the domain class are both identified by URI.
		/// </summary>
		public void InsertObjectDomain(string propUri, OwlClass domain) {
			SqlCommand insertCommand = new SqlCommand("InsertObjectDomain", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@Uri", propUri));
			insertCommand.Parameters.Add(new SqlParameter("@DomainUri", domain.Uri));
			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();
		}

		private DataTable SelectObjectRanges(string propUri) {
			SqlCommand selectCommand = new SqlCommand("SelectObjectRanges", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", propUri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();
			return dataSet.Tables[0];
		}

		/// <summary>
		/// The property and the range class are both identified by URI.
		/// </summary>
		public void InsertObjectRange(string propUri, OwlClass range) {
			SqlCommand insertCommand = new SqlCommand("InsertObjectRange", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@Uri", propUri));
			insertCommand.Parameters.Add(new SqlParameter("@RangeUri", range.Uri));
			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();
		}

		//DatatypeProperty

		public long SelectDatatypePropertyId(string uri) {
			// The cast needs the scalar to be a non-null bigint.
			SqlCommand selectCommand = new SqlCommand("SelectDatatypePropertyId", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			long propertyId = (long)selectCommand.ExecuteScalar();
			selectCommand.Connection.Close();

			return propertyId;
		}

		/// <summary>
		/// Loads by URI. Anything other than exactly one row gives null.
		/// </summary>
		public OwlDatatypeProperty SelectDatatypeProperty(string uri) {
			SqlCommand selectCommand = new SqlCommand("SelectDatatypeProperty", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow propRow = dataSet.Tables[0].Rows[0];

			return SelectDatatypeProperty(propRow);
		}

		public OwlDatatypeProperty SelectDatatypePropertyById(long id) {
			// Unlike object properties, the ID lookup has its own SelectDatatypePropertyById
			// procedure.
			SqlCommand selectCommand = new SqlCommand("SelectDatatypePropertyById", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@ID", id));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow propRow = dataSet.Tables[0].Rows[0];

			return SelectDatatypeProperty(propRow);
		}

		/// <summary>
		/// A datatype property has a single Range value in its own row, no inverse and no range
		/// table. Only its domains need a second query.
		/// </summary>
		private OwlDatatypeProperty SelectDatatypeProperty(DataRow row) {
			long propId = (long)row["ID"];
			string propUri = (string)row["Uri"];

			OwlDatatypeProperty prop = new OwlDatatypeProperty(propUri);
			prop.ID = propId;
			// Range is stored as an int and unboxed straight into the Datatype enum. This needs
			// the column to hold the enum's underlying type.
			prop.Range = (OwlDatatypeProperty.Datatype)row["Range"];
			prop.IsFunctional = (bool)row["IsFunctional"];

			DataTable domainTable = SelectDatatypeDomains(propUri);
			for ( int i = 0; i < domainTable.Rows.Count; i++ ) {
				prop.Domain.Add(new DatabaseTypeReference(this, (long)domainTable.Rows[i]["DomainID"]));
			}

			return prop;
		}

		public SqlDataReader SelectDatatypeProperties() {
			SqlCommand selectCommand = new SqlCommand("SelectDatatypeProperties", OpenSqlConnection());
			selectCommand.CommandType = CommandType.StoredProcedure;
			return selectCommand.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Needs prop.Ontology to carry an ID. The parent is sent by URI and left out when null.
		/// </summary>
		public void InsertDatatypeProperty(OwlDatatypeProperty prop) {
			SqlCommand insertCommand = new SqlCommand("InsertDatatypeProperty", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@OntologyID", prop.Ontology.ID));
			insertCommand.Parameters.Add(new SqlParameter("@Uri", prop.Uri));
			// The enum is written as its int value, which is the form SelectDatatypeProperty casts
			// back.
			insertCommand.Parameters.Add(new SqlParameter("@Range", (int)prop.Range));
			insertCommand.Parameters.Add(new SqlParameter("@IsFunctional", prop.IsFunctional));
			if ( prop.Parent != null ) {
				insertCommand.Parameters.Add(new SqlParameter("@Parent", prop.Parent.Uri));
			}

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(idParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();

			prop.ID = (long)idParameter.Value;
		}

		/// <summary>
		/// Deletes by URI. Any dependent rows are handled by the procedure.
		/// </summary>
		public void DeleteDatatypeProperty(string uri) {
			SqlCommand deleteCommand = new SqlCommand("DeleteDatatypeProperty", OpenSqlConnection());
			deleteCommand.Parameters.Add(new SqlParameter("@Uri", uri));

			deleteCommand.CommandType = CommandType.StoredProcedure;
			deleteCommand.ExecuteNonQuery();
			deleteCommand.Connection.Close();
		}

		private DataTable SelectDatatypeDomains(string propUri) {
			SqlCommand selectCommand = new SqlCommand("SelectDatatypeDomains", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", propUri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();
			return dataSet.Tables[0];
		}

		/// <summary>
		/// The property and the domain class are both identified by URI.
		/// </summary>
		public void InsertDatatypeDomain(string propUri, OwlClass domain) {
			SqlCommand insertCommand = new SqlCommand("InsertDatatypeDomain", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@Uri", propUri));
			insertCommand.Parameters.Add(new SqlParameter("@DomainUri", domain.Uri));
			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();
		}

		//Instance

		public long SelectInstanceId(string uri) {
			// The cast needs the scalar to be a non-null bigint.
			SqlCommand selectCommand = new SqlCommand("SelectInstanceId", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			long instanceId = (long)selectCommand.ExecuteScalar();
			selectCommand.Connection.Close();

			return instanceId;
		}

		/// <summary>
		/// Loads the instance row and then all its stored property values. That makes three
		/// queries, each on its own connection.
		/// </summary>
		public OwlInstance SelectInstance(string uri) {
			SqlCommand selectCommand = new SqlCommand("SelectInstance", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow instanceRow = dataSet.Tables[0].Rows[0];

			return SelectInstance(instanceRow);
		}

		/// <summary>
		/// Same as SelectInstance(string), with the row found by ID through SelectInstanceById.
		/// </summary>
		public OwlInstance SelectInstanceById(long id) {
			SqlCommand selectCommand = new SqlCommand("SelectInstanceById", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@ID", id));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow instanceRow = dataSet.Tables[0].Rows[0];

			return SelectInstance(instanceRow);
		}

		/// <summary>
		/// The instance's type is referenced by its URI string from the Type column. This differs
		/// from classes, whose parent is referenced by ID. A NULL Type gives an untyped instance.
		/// </summary>
		private OwlInstance SelectInstance(DataRow row) {
			long instanceId = (long)row["InstanceID"];
			string instanceUri = (string)row["Uri"];
			IReference<OwlClass> type = row["Type"] != DBNull.Value ? new DatabaseTypeReference(this, (string)row["Type"]) : null;

			OwlInstance instance = new OwlInstance(type, instanceUri);
			instance.ID = instanceId;

			// A NULL label leaves Label as the OwlInstance constructor set it.
			if ( row["Label"] != DBNull.Value ) {
				instance.Label = (string)row["Label"];
			}

			OwlObjectPropertyReference[] objectProperties = SelectInstanceObjectProperties(instanceUri);
			for ( int i = 0; i < objectProperties.Length; i++ ) {
				// The references are replaced by new ones created from their identifiers. Stored
				// values are added without inverses: loading a referenced instance to add one would
				// load its own values in turn, without end when two instances refer to each other.
				objectProperties[i].PropertyReference = new DatabaseObjectPropertyReference(this, objectProperties[i].PropertyReference.Uri);
				objectProperties[i].Referenced = new DatabaseInstanceReference(this, objectProperties[i].Referenced.Uri);
				instance.Properties.Add(objectProperties[i], false);
			}

			// For datatype values only the property reference is rebuilt. The literal string is
			// kept as read, and these values are added with the one-argument Add.
			OwlDatatypePropertyReference[] datatypeProperties = SelectInstanceDatatypeProperties(instanceUri);
			for ( int i = 0; i < datatypeProperties.Length; i++ ) {
				datatypeProperties[i].PropertyReference = new DatabaseDatatypePropertyReference(this, datatypeProperties[i].PropertyReference.Uri);
				instance.Properties.Add(datatypeProperties[i]);
			}

			return instance;
		}

		/// <summary>
		/// Runs the same SelectInstance procedure but reads no property values, so it costs one
		/// query. The URI given by the caller is used for the instance; the row's Uri column is not
		/// read.
		/// </summary>
		public OwlInstance SelectShallowInstance(string uri) {
			SqlCommand selectCommand = new SqlCommand("SelectInstance", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			if ( dataSet.Tables[0].Rows.Count != 1 ) {
				return null;
			}

			DataRow instanceRow = dataSet.Tables[0].Rows[0];

			long instanceId = (long)instanceRow["InstanceID"];
			IReference<OwlClass> type = instanceRow["Type"] != DBNull.Value ? new DatabaseTypeReference(this, (string)instanceRow["Type"]) : null;

			OwlInstance instance = new OwlInstance(type, uri);
			instance.ID = instanceId;

			if ( instanceRow["Label"] != DBNull.Value ) {
				instance.Label = (string)instanceRow["Label"];
			}

			return instance;
		}

		/// <summary>
		/// The caller must close the reader to release its connection.
		/// </summary>
		public SqlDataReader SelectInstances() {
			SqlCommand selectCommand = new SqlCommand("SelectInstances", OpenSqlConnection());
			selectCommand.CommandType = CommandType.StoredProcedure;
			return selectCommand.ExecuteReader(CommandBehavior.CloseConnection);
		}
	
		public void InsertInstance(OwlInstance instance) {
			SqlCommand insertCommand = new SqlCommand("InsertInstance", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@OntologyID", instance.Ontology.ID));
			insertCommand.Parameters.Add(new SqlParameter("@Uri", instance.Uri));
			if ( instance.Type != null ) {
				insertCommand.Parameters.Add(new SqlParameter("@Type", instance.Type.Uri));
			}
			insertCommand.Parameters.Add(new SqlParameter("@Label", instance.Label));

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(idParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();

			instance.ID = (long)idParameter.Value;
		}

		public void UpdateInstance(OwlInstance instance) {
			SqlCommand updateInstanceCommand = new SqlCommand("UpdateInstance", OpenSqlConnection());
			updateInstanceCommand.Parameters.Add(new SqlParameter("@ID", instance.ID));
			updateInstanceCommand.Parameters.Add(new SqlParameter("@Uri", instance.Uri));
			if ( instance.Type != null ) {
				updateInstanceCommand.Parameters.Add(new SqlParameter("@Type", instance.Type.Uri));
			}
			updateInstanceCommand.Parameters.Add(new SqlParameter("@Label", instance.Label));

			updateInstanceCommand.CommandType = CommandType.StoredProcedure;
			updateInstanceCommand.ExecuteNonQuery();
			updateInstanceCommand.Connection.Close();
		}

		/// <summary>
		/// Deletes by URI. Removal of its stored property values is left to the procedure.
		/// </summary>
		public void DeleteInstance(string uri) {
			SqlCommand deleteInstanceCommand = new SqlCommand("DeleteInstance", OpenSqlConnection());
			deleteInstanceCommand.Parameters.Add(new SqlParameter("@Uri", uri));

			deleteInstanceCommand.CommandType = CommandType.StoredProcedure;
			deleteInstanceCommand.ExecuteNonQuery();
			deleteInstanceCommand.Connection.Close();
		}

		//ObjectProperties

		public OwlObjectPropertyReference[] SelectInstanceObjectProperties(string uri) {
			// Returns one object value per row, with a zero-length array when the instance has
			// none. Property and target instance are both held as references built from URIs, and
			// each value keeps its row ID.
			SqlCommand selectCommand = new SqlCommand("SelectInstanceObjectProperties", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			DataTable propositionTable = dataSet.Tables[0];
			OwlObjectPropertyReference[] propositions = new OwlObjectPropertyReference[propositionTable.Rows.Count];
			for ( int i = 0; i < propositions.Length; i++ ) {
				DataRow row = propositionTable.Rows[i];
				propositions[i] = new OwlObjectPropertyReference(
					new DatabaseObjectPropertyReference(this, (string)row["PropertyUri"]),
					new DatabaseInstanceReference(this, (string)row["InstanceUri"]));
				propositions[i].ID = (long)row["ID"];
			}
			return propositions;
		}

		/// <summary>
		/// Every stored object value across all instances. Closing the reader releases the
		/// connection.
		/// </summary>
		public SqlDataReader SelectAllInstanceObjectProperties() {
			SqlCommand selectCommand = new SqlCommand("SelectAllInstanceObjectProperties", OpenSqlConnection());
			selectCommand.CommandType = CommandType.StoredProcedure;
			return selectCommand.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// The parent instance, the property and the target instance are all given by URI. The new
		/// value's ID is returned to the caller rather than set on any object.
		/// </summary>
		public long InsertObjectPropertyReference(string parentUri, string propUri, string instanceUri) {
			SqlCommand insertCommand = new SqlCommand("InsertObjectPropertyReference", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@ParentUri", parentUri));
			insertCommand.Parameters.Add(new SqlParameter("@PropertyUri", propUri));
			insertCommand.Parameters.Add(new SqlParameter("@InstanceUri", instanceUri));

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(idParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();
			return (long)idParameter.Value;
		}

		/// <summary>
		/// Removes every object value whose parent is this instance URI.
		/// </summary>
		public void DeleteInstanceObjectProperties(string parentUri) {
			SqlCommand deleteCommand = new SqlCommand("DeleteInstanceObjectProperties", OpenSqlConnection());
			deleteCommand.Parameters.Add(new SqlParameter("@Uri", parentUri));

			deleteCommand.CommandType = CommandType.StoredProcedure;
			deleteCommand.ExecuteNonQuery();
			deleteCommand.Connection.Close();
		}

		//DatatypeProperties

		public OwlDatatypePropertyReference[] SelectInstanceDatatypeProperties(string uri) {
			// Same shape as SelectInstanceObjectProperties. Each row gives a property reference
			// built from its URI, the literal Value string and the row ID.
			SqlCommand selectCommand = new SqlCommand("SelectInstanceDatatypeProperties", OpenSqlConnection());
			selectCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			selectCommand.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			selectCommand.Connection.Close();

			DataTable propositionTable = dataSet.Tables[0];
			OwlDatatypePropertyReference[] propositions = new OwlDatatypePropertyReference[propositionTable.Rows.Count];
			for ( int i = 0; i < propositions.Length; i++ ) {
				DataRow row = propositionTable.Rows[i];
				propositions[i] = new OwlDatatypePropertyReference(
					new DatabaseDatatypePropertyReference(this, (string)row["PropertyUri"]),
					(string)row["Value"]);
				propositions[i].ID = (long)row["ID"];
			}
			return propositions;
		}

		/// <summary>
		/// Every stored datatype value across all instances. Closing the reader releases the
		/// connection.
		/// </summary>
		public SqlDataReader SelectAllInstanceDatatypeProperties() {
			SqlCommand selectCommand = new SqlCommand("SelectAllInstanceDatatypeProperties", OpenSqlConnection());
			selectCommand.CommandType = CommandType.StoredProcedure;
			return selectCommand.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// The value is stored as the given string. The new row ID is returned to the caller rather
		/// than assigned anywhere.
		/// </summary>
		public long InsertDatatypePropertyReference(string parentUri, string propUri, string value) {
			SqlCommand insertCommand = new SqlCommand("InsertDatatypePropertyReference", OpenSqlConnection());
			insertCommand.Parameters.Add(new SqlParameter("@ParentUri", parentUri));
			insertCommand.Parameters.Add(new SqlParameter("@PropertyUri", propUri));
			insertCommand.Parameters.Add(new SqlParameter("@Value", value));

			SqlParameter idParameter = new SqlParameter("@ID", SqlDbType.BigInt);
			idParameter.Direction = ParameterDirection.Output;
			insertCommand.Parameters.Add(idParameter);

			insertCommand.CommandType = CommandType.StoredProcedure;
			insertCommand.ExecuteNonQuery();
			insertCommand.Connection.Close();
			return (long)idParameter.Value;
		}

		/// <summary>
		/// Removes every datatype value whose parent is this instance URI.
		/// </summary>
		public void DeleteInstanceDatatypeProperties(string parentUri) {
			SqlCommand deleteCommand = new SqlCommand("DeleteInstanceDatatypeProperties", OpenSqlConnection());
			deleteCommand.Parameters.Add(new SqlParameter("@Uri", parentUri));

			deleteCommand.CommandType = CommandType.StoredProcedure;
			deleteCommand.ExecuteNonQuery();
			deleteCommand.Connection.Close();
		}

		/// <summary>
		/// These members take the default values 0 to 3 in declaration order. ResolveFromUriResult
		/// builds its codes from them.
		/// </summary>
		public enum OntologyDatabaseDatatype {
			Type,
			ObjectProperty,
			DatatypeProperty,
			Instance
		}

		/// <summary>
		/// Each kind's code is its OntologyDatabaseDatatype value plus one, so Type is 1,
		/// ObjectProperty 2, DatatypeProperty 3 and Instance 4. Unresolved is -1, and 0 has no
		/// name.
		/// </summary>
		public enum ResolveFromUriResult {
			Unresolved = -1,
			Type = (int)OntologyDatabaseDatatype.Type + 1,
			ObjectProperty = (int)OntologyDatabaseDatatype.ObjectProperty + 1,
			DatatypeProperty = (int)OntologyDatabaseDatatype.DatatypeProperty + 1,
			Instance = (int)OntologyDatabaseDatatype.Instance + 1
		}

		/// <summary>
		/// Asks the database which kind of entity owns the URI. The procedure must return a
		/// non-null int, since a null scalar throws when unboxed. The number is cast without a
		/// range check, so a code such as 0 or 7 comes back as an unnamed enum value.
		/// </summary>
		public ResolveFromUriResult ResolveFromUri(string uri) {
			SqlCommand resolveFromUriCommand = new SqlCommand("ResolveFromUri", OpenSqlConnection());
			resolveFromUriCommand.Parameters.Add(new SqlParameter("@Uri", uri));
			resolveFromUriCommand.CommandType = CommandType.StoredProcedure;
			int result = (int)resolveFromUriCommand.ExecuteScalar();
			resolveFromUriCommand.Connection.Close();
			return (ResolveFromUriResult)result;
		}

	}

}
