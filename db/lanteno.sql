-- Lanteno ontology database (MariaDB dialect): the tables and stored procedures that
-- Lanteno.Core (OntologyDatabase, DatabaseOntologyExporter, DatabaseStorage) calls.
-- Loaded into database `lanteno` by stubs/SqlServer/start.sh; SQL Server callers reach it
-- through the TDS stand-in on 127.0.0.1:1433.
--
-- Procedures: the T-SQL parameter names without '@'; the C# Output parameters are OUT. A
-- parameter the caller does not send arrives as NULL. Objects are stored by their local name
-- (Uri, e.g. "Car"); a local name names one object across Type, ObjectProperty,
-- DatatypeProperty and Instance. A parent or inverse given by a name not stored yet is kept by
-- name and linked when that object is inserted. An Insert procedure given a name already stored
-- rewrites that row and returns its ID; InsertInstance also drops the instance's stored values.
-- Column order of Instance, ObjectPropertyReference and DatatypePropertyReference is fixed:
-- the exporter bulk-copies into columns 2.. of each.

CREATE TABLE Ontology (
  OntologyID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  VersionInfo VARCHAR(255) NULL
) ENGINE=InnoDB;

CREATE TABLE Namespace (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  OntologyID INT NOT NULL,
  Prefix VARCHAR(100) NULL,
  Name VARCHAR(100) NOT NULL,
  Uri VARCHAR(400) NOT NULL,
  Imported BOOLEAN NOT NULL DEFAULT FALSE,
  KEY ix_Namespace_Ontology (OntologyID)
) ENGINE=InnoDB;

CREATE TABLE `Type` (
  TypeID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  OntologyID INT NOT NULL,
  Uri VARCHAR(255) NOT NULL,
  Label VARCHAR(255) NOT NULL DEFAULT '',
  ParentID BIGINT NULL,
  ParentUri VARCHAR(255) NULL,
  KEY ix_Type_Uri (Uri),
  KEY ix_Type_Parent (ParentID)
) ENGINE=InnoDB;

CREATE TABLE TypeDisjoint (
  ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  TypeID BIGINT NOT NULL,
  DisjointTypeID BIGINT NOT NULL,
  KEY ix_TypeDisjoint_Type (TypeID)
) ENGINE=InnoDB;

CREATE TABLE TypeEquivalent (
  ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  TypeID BIGINT NOT NULL,
  EquivalentTypeID BIGINT NOT NULL,
  KEY ix_TypeEquivalent_Type (TypeID)
) ENGINE=InnoDB;

CREATE TABLE ObjectProperty (
  ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  OntologyID INT NOT NULL,
  Uri VARCHAR(255) NOT NULL,
  IsFunctional BOOLEAN NOT NULL DEFAULT FALSE,
  IsInverseFunctional BOOLEAN NOT NULL DEFAULT FALSE,
  IsSymmetric BOOLEAN NOT NULL DEFAULT FALSE,
  IsTransitive BOOLEAN NOT NULL DEFAULT FALSE,
  InverseID BIGINT NULL,
  InverseUri VARCHAR(255) NULL,
  ParentID BIGINT NULL,
  ParentUri VARCHAR(255) NULL,
  KEY ix_ObjectProperty_Uri (Uri)
) ENGINE=InnoDB;

CREATE TABLE ObjectDomain (
  PropertyID BIGINT NOT NULL,
  DomainID BIGINT NOT NULL,
  PRIMARY KEY (PropertyID, DomainID)
) ENGINE=InnoDB;

CREATE TABLE ObjectRange (
  PropertyID BIGINT NOT NULL,
  RangeID BIGINT NOT NULL,
  PRIMARY KEY (PropertyID, RangeID)
) ENGINE=InnoDB;

-- Range: OwlDatatypeProperty.Datatype, 1..7 = Boolean, Date, DateTime, Float, Int, String, Time
CREATE TABLE DatatypeProperty (
  ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  OntologyID INT NOT NULL,
  Uri VARCHAR(255) NOT NULL,
  `Range` INT NOT NULL DEFAULT 6,
  IsFunctional BOOLEAN NOT NULL DEFAULT FALSE,
  ParentID BIGINT NULL,
  ParentUri VARCHAR(255) NULL,
  KEY ix_DatatypeProperty_Uri (Uri)
) ENGINE=InnoDB;

CREATE TABLE DatatypeDomain (
  PropertyID BIGINT NOT NULL,
  DomainID BIGINT NOT NULL,
  PRIMARY KEY (PropertyID, DomainID)
) ENGINE=InnoDB;

CREATE TABLE Instance (
  InstanceID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  OntologyID INT NOT NULL,
  TypeID BIGINT NULL,
  Uri VARCHAR(255) NOT NULL,
  Label VARCHAR(255) NULL,
  KEY ix_Instance_Uri (Uri)
) ENGINE=InnoDB;

CREATE TABLE ObjectPropertyReference (
  ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ParentID BIGINT NOT NULL,
  PropertyID BIGINT NOT NULL,
  InstanceID BIGINT NOT NULL,
  KEY ix_ObjectPropertyReference_Parent (ParentID)
) ENGINE=InnoDB;

CREATE TABLE DatatypePropertyReference (
  ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ParentID BIGINT NOT NULL,
  PropertyID BIGINT NOT NULL,
  Value VARCHAR(2000) NOT NULL,
  KEY ix_DatatypePropertyReference_Parent (ParentID)
) ENGINE=InnoDB;

DELIMITER $$

-- Empties every table.
CREATE PROCEDURE InitializeDatabase()
BEGIN
  TRUNCATE TABLE DatatypePropertyReference;
  TRUNCATE TABLE ObjectPropertyReference;
  TRUNCATE TABLE Instance;
  TRUNCATE TABLE DatatypeDomain;
  TRUNCATE TABLE DatatypeProperty;
  TRUNCATE TABLE ObjectRange;
  TRUNCATE TABLE ObjectDomain;
  TRUNCATE TABLE ObjectProperty;
  TRUNCATE TABLE TypeEquivalent;
  TRUNCATE TABLE TypeDisjoint;
  TRUNCATE TABLE `Type`;
  TRUNCATE TABLE Namespace;
  TRUNCATE TABLE Ontology;
END$$

-- Ontology ------------------------------------------------------------------------------------

-- The ontology whose base namespace (namespace row xml:base) is Uri; a trailing '#' is ignored.
CREATE PROCEDURE SelectOntology(IN Uri VARCHAR(400))
BEGIN
  SELECT o.OntologyID, o.VersionInfo
    FROM Ontology o
    JOIN Namespace n ON n.OntologyID = o.OntologyID AND n.Prefix = 'xml' AND n.Name = 'base'
   WHERE TRIM(TRAILING '#' FROM n.Uri) = TRIM(TRAILING '#' FROM Uri)
   ORDER BY o.OntologyID
   LIMIT 1;
END$$

CREATE PROCEDURE InsertOntology(IN VersionInfo VARCHAR(255), OUT OntologyID INT)
BEGIN
  INSERT INTO Ontology (VersionInfo) VALUES (IFNULL(VersionInfo, ''));
  SET OntologyID = LAST_INSERT_ID();
END$$

CREATE PROCEDURE SelectOntologyNamespaces(IN OntologyID INT)
BEGIN
  SELECT n.ID, n.Prefix, n.Name, n.Uri, n.Imported
    FROM Namespace n
   WHERE n.OntologyID = OntologyID
   ORDER BY n.ID;
END$$

CREATE PROCEDURE InsertNamespace(IN OntologyID INT, IN Prefix VARCHAR(100), IN Name VARCHAR(100),
  IN Uri VARCHAR(400), IN Imported BOOLEAN, OUT ID INT)
BEGIN
  INSERT INTO Namespace (OntologyID, Prefix, Name, Uri, Imported)
  VALUES (OntologyID, NULLIF(Prefix, ''), Name, Uri, IFNULL(Imported, FALSE));
  SET ID = LAST_INSERT_ID();
END$$

-- Type ----------------------------------------------------------------------------------------

CREATE PROCEDURE SelectTypeId(IN Uri VARCHAR(255))
BEGIN
  SELECT t.TypeID FROM `Type` t WHERE t.Uri = Uri ORDER BY t.TypeID LIMIT 1;
END$$

CREATE PROCEDURE SelectType(IN Uri VARCHAR(255))
BEGIN
  SELECT t.TypeID, t.Uri, t.Label, t.ParentID FROM `Type` t WHERE t.Uri = Uri;
END$$

CREATE PROCEDURE SelectTypeById(IN ID BIGINT)
BEGIN
  SELECT t.TypeID, t.Uri, t.Label, t.ParentID FROM `Type` t WHERE t.TypeID = ID;
END$$

CREATE PROCEDURE SelectTypes()
BEGIN
  SELECT t.TypeID, t.Uri FROM `Type` t ORDER BY t.TypeID;
END$$

CREATE PROCEDURE SelectSubtypes(IN Uri VARCHAR(255))
BEGIN
  SELECT c.TypeID
    FROM `Type` c JOIN `Type` p ON p.TypeID = c.ParentID
   WHERE p.Uri = Uri
   ORDER BY c.TypeID;
END$$

CREATE PROCEDURE SelectTypeDisjoints(IN Uri VARCHAR(255))
BEGIN
  SELECT d.DisjointTypeID AS TypeID
    FROM TypeDisjoint d JOIN `Type` t ON t.TypeID = d.TypeID
   WHERE t.Uri = Uri
   ORDER BY d.ID;
END$$

CREATE PROCEDURE SelectTypeEquivalents(IN Uri VARCHAR(255))
BEGIN
  SELECT e.EquivalentTypeID AS TypeID
    FROM TypeEquivalent e JOIN `Type` t ON t.TypeID = e.TypeID
   WHERE t.Uri = Uri
   ORDER BY e.ID;
END$$

-- Parent: the parent class by name; classes stored earlier that name this one as parent get
-- linked to it.
CREATE PROCEDURE InsertType(IN OntologyID INT, IN Uri VARCHAR(255), IN Label VARCHAR(255),
  IN Parent VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE parentId BIGINT DEFAULT (SELECT p.TypeID FROM `Type` p WHERE p.Uri = Parent ORDER BY p.TypeID LIMIT 1);
  SET ID = (SELECT t.TypeID FROM `Type` t WHERE t.Uri = Uri);
  REPLACE INTO `Type` (TypeID, OntologyID, Uri, Label, ParentID, ParentUri)
  VALUES (ID, OntologyID, Uri, IFNULL(Label, ''), parentId, Parent);
  SET ID = IFNULL(ID, LAST_INSERT_ID());
  UPDATE `Type` c SET c.ParentID = ID WHERE c.ParentUri = Uri AND c.ParentID IS NULL AND c.TypeID <> ID;
END$$

CREATE PROCEDURE UpdateType(IN ID BIGINT, IN Uri VARCHAR(255), IN Label VARCHAR(255), IN Parent VARCHAR(255))
BEGIN
  DECLARE parentId BIGINT DEFAULT (SELECT p.TypeID FROM `Type` p WHERE p.Uri = Parent ORDER BY p.TypeID LIMIT 1);
  UPDATE `Type` t
     SET t.Uri = Uri, t.Label = IFNULL(Label, ''), t.ParentID = parentId, t.ParentUri = Parent
   WHERE t.TypeID = ID;
END$$

-- Removes the class with its disjoint/equivalent/domain/range links; its subclasses lose their
-- parent and its instances their type.
CREATE PROCEDURE DeleteType(IN Uri VARCHAR(255))
BEGIN
  DECLARE typeId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = Uri ORDER BY t.TypeID LIMIT 1);
  IF typeId IS NOT NULL THEN
    DELETE FROM TypeDisjoint WHERE TypeDisjoint.TypeID = typeId OR TypeDisjoint.DisjointTypeID = typeId;
    DELETE FROM TypeEquivalent WHERE TypeEquivalent.TypeID = typeId OR TypeEquivalent.EquivalentTypeID = typeId;
    DELETE FROM ObjectDomain WHERE ObjectDomain.DomainID = typeId;
    DELETE FROM ObjectRange WHERE ObjectRange.RangeID = typeId;
    DELETE FROM DatatypeDomain WHERE DatatypeDomain.DomainID = typeId;
    UPDATE `Type` c SET c.ParentID = NULL WHERE c.ParentID = typeId;
    UPDATE Instance i SET i.TypeID = NULL WHERE i.TypeID = typeId;
    DELETE FROM `Type` WHERE `Type`.TypeID = typeId;
  END IF;
END$$

CREATE PROCEDURE InsertTypeDisjoint(IN Uri VARCHAR(255), IN DisjointUri VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE typeId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = Uri ORDER BY t.TypeID LIMIT 1);
  DECLARE otherId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = DisjointUri ORDER BY t.TypeID LIMIT 1);
  IF typeId IS NULL OR otherId IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'InsertTypeDisjoint: class not stored';
  END IF;
  INSERT INTO TypeDisjoint (TypeID, DisjointTypeID) VALUES (typeId, otherId);
  SET ID = LAST_INSERT_ID();
END$$

CREATE PROCEDURE InsertTypeEquivalent(IN Uri VARCHAR(255), IN EquivalentUri VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE typeId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = Uri ORDER BY t.TypeID LIMIT 1);
  DECLARE otherId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = EquivalentUri ORDER BY t.TypeID LIMIT 1);
  IF typeId IS NULL OR otherId IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'InsertTypeEquivalent: class not stored';
  END IF;
  INSERT INTO TypeEquivalent (TypeID, EquivalentTypeID) VALUES (typeId, otherId);
  SET ID = LAST_INSERT_ID();
END$$

-- ObjectProperty ------------------------------------------------------------------------------

CREATE PROCEDURE SelectObjectPropertyId(IN Uri VARCHAR(255))
BEGIN
  SELECT p.ID FROM ObjectProperty p WHERE p.Uri = Uri ORDER BY p.ID LIMIT 1;
END$$

-- By Uri or, when no Uri is given, by ID.
CREATE PROCEDURE SelectObjectProperty(IN Uri VARCHAR(255), IN ID BIGINT)
BEGIN
  SELECT p.ID, p.Uri, p.IsFunctional, p.IsInverseFunctional, p.IsSymmetric, p.IsTransitive, p.InverseID
    FROM ObjectProperty p
   WHERE (Uri IS NOT NULL AND p.Uri = Uri) OR (Uri IS NULL AND p.ID = ID);
END$$

CREATE PROCEDURE SelectObjectProperties()
BEGIN
  SELECT p.ID, p.Uri FROM ObjectProperty p ORDER BY p.ID;
END$$

-- Inverse and Parent by name; properties stored earlier that name this one as their inverse or
-- parent get linked to it.
CREATE PROCEDURE InsertObjectProperty(IN OntologyID INT, IN Uri VARCHAR(255), IN IsFunctional BOOLEAN,
  IN IsInverseFunctional BOOLEAN, IN IsSymmetric BOOLEAN, IN IsTransitive BOOLEAN,
  IN Inverse VARCHAR(255), IN Parent VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE inverseId BIGINT DEFAULT (SELECT p.ID FROM ObjectProperty p WHERE p.Uri = Inverse ORDER BY p.ID LIMIT 1);
  DECLARE parentId BIGINT DEFAULT (SELECT p.ID FROM ObjectProperty p WHERE p.Uri = Parent ORDER BY p.ID LIMIT 1);
  SET ID = (SELECT p.ID FROM ObjectProperty p WHERE p.Uri = Uri);
  REPLACE INTO ObjectProperty (ID, OntologyID, Uri, IsFunctional, IsInverseFunctional, IsSymmetric, IsTransitive,
    InverseID, InverseUri, ParentID, ParentUri)
  VALUES (ID, OntologyID, Uri, IFNULL(IsFunctional, FALSE), IFNULL(IsInverseFunctional, FALSE),
    IFNULL(IsSymmetric, FALSE), IFNULL(IsTransitive, FALSE), inverseId, Inverse, parentId, Parent);
  SET ID = IFNULL(ID, LAST_INSERT_ID());
  UPDATE ObjectProperty p SET p.InverseID = ID WHERE p.InverseUri = Uri AND p.InverseID IS NULL AND p.ID <> ID;
  UPDATE ObjectProperty p SET p.ParentID = ID WHERE p.ParentUri = Uri AND p.ParentID IS NULL AND p.ID <> ID;
END$$

CREATE PROCEDURE DeleteObjectProperty(IN Uri VARCHAR(255))
BEGIN
  DECLARE propId BIGINT DEFAULT (SELECT p.ID FROM ObjectProperty p WHERE p.Uri = Uri ORDER BY p.ID LIMIT 1);
  IF propId IS NOT NULL THEN
    DELETE FROM ObjectDomain WHERE ObjectDomain.PropertyID = propId;
    DELETE FROM ObjectRange WHERE ObjectRange.PropertyID = propId;
    DELETE FROM ObjectPropertyReference WHERE ObjectPropertyReference.PropertyID = propId;
    UPDATE ObjectProperty p SET p.InverseID = NULL WHERE p.InverseID = propId;
    UPDATE ObjectProperty p SET p.ParentID = NULL WHERE p.ParentID = propId;
    DELETE FROM ObjectProperty WHERE ObjectProperty.ID = propId;
  END IF;
END$$

CREATE PROCEDURE SelectObjectDomains(IN Uri VARCHAR(255))
BEGIN
  SELECT d.DomainID FROM ObjectDomain d JOIN ObjectProperty p ON p.ID = d.PropertyID
   WHERE p.Uri = Uri ORDER BY d.DomainID;
END$$

CREATE PROCEDURE SelectObjectRanges(IN Uri VARCHAR(255))
BEGIN
  SELECT r.RangeID FROM ObjectRange r JOIN ObjectProperty p ON p.ID = r.PropertyID
   WHERE p.Uri = Uri ORDER BY r.RangeID;
END$$

CREATE PROCEDURE InsertObjectDomain(IN Uri VARCHAR(255), IN DomainUri VARCHAR(255))
BEGIN
  INSERT IGNORE INTO ObjectDomain (PropertyID, DomainID)
  SELECT p.ID, t.TypeID FROM ObjectProperty p JOIN `Type` t
   WHERE p.Uri = Uri AND t.Uri = DomainUri
   ORDER BY p.ID, t.TypeID LIMIT 1;
END$$

CREATE PROCEDURE InsertObjectRange(IN Uri VARCHAR(255), IN RangeUri VARCHAR(255))
BEGIN
  INSERT IGNORE INTO ObjectRange (PropertyID, RangeID)
  SELECT p.ID, t.TypeID FROM ObjectProperty p JOIN `Type` t
   WHERE p.Uri = Uri AND t.Uri = RangeUri
   ORDER BY p.ID, t.TypeID LIMIT 1;
END$$

-- DatatypeProperty ----------------------------------------------------------------------------

CREATE PROCEDURE SelectDatatypePropertyId(IN Uri VARCHAR(255))
BEGIN
  SELECT p.ID FROM DatatypeProperty p WHERE p.Uri = Uri ORDER BY p.ID LIMIT 1;
END$$

CREATE PROCEDURE SelectDatatypeProperty(IN Uri VARCHAR(255))
BEGIN
  SELECT p.ID, p.Uri, p.`Range`, p.IsFunctional FROM DatatypeProperty p WHERE p.Uri = Uri;
END$$

CREATE PROCEDURE SelectDatatypePropertyById(IN ID BIGINT)
BEGIN
  SELECT p.ID, p.Uri, p.`Range`, p.IsFunctional FROM DatatypeProperty p WHERE p.ID = ID;
END$$

CREATE PROCEDURE SelectDatatypeProperties()
BEGIN
  SELECT p.ID, p.Uri FROM DatatypeProperty p ORDER BY p.ID;
END$$

CREATE PROCEDURE InsertDatatypeProperty(IN OntologyID INT, IN Uri VARCHAR(255), IN `Range` INT,
  IN IsFunctional BOOLEAN, IN Parent VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE parentId BIGINT DEFAULT (SELECT p.ID FROM DatatypeProperty p WHERE p.Uri = Parent ORDER BY p.ID LIMIT 1);
  SET ID = (SELECT p.ID FROM DatatypeProperty p WHERE p.Uri = Uri);
  REPLACE INTO DatatypeProperty (ID, OntologyID, Uri, `Range`, IsFunctional, ParentID, ParentUri)
  VALUES (ID, OntologyID, Uri, IFNULL(`Range`, 6), IFNULL(IsFunctional, FALSE), parentId, Parent);
  SET ID = IFNULL(ID, LAST_INSERT_ID());
  UPDATE DatatypeProperty p SET p.ParentID = ID WHERE p.ParentUri = Uri AND p.ParentID IS NULL AND p.ID <> ID;
END$$

CREATE PROCEDURE DeleteDatatypeProperty(IN Uri VARCHAR(255))
BEGIN
  DECLARE propId BIGINT DEFAULT (SELECT p.ID FROM DatatypeProperty p WHERE p.Uri = Uri ORDER BY p.ID LIMIT 1);
  IF propId IS NOT NULL THEN
    DELETE FROM DatatypeDomain WHERE DatatypeDomain.PropertyID = propId;
    DELETE FROM DatatypePropertyReference WHERE DatatypePropertyReference.PropertyID = propId;
    UPDATE DatatypeProperty p SET p.ParentID = NULL WHERE p.ParentID = propId;
    DELETE FROM DatatypeProperty WHERE DatatypeProperty.ID = propId;
  END IF;
END$$

CREATE PROCEDURE SelectDatatypeDomains(IN Uri VARCHAR(255))
BEGIN
  SELECT d.DomainID FROM DatatypeDomain d JOIN DatatypeProperty p ON p.ID = d.PropertyID
   WHERE p.Uri = Uri ORDER BY d.DomainID;
END$$

CREATE PROCEDURE InsertDatatypeDomain(IN Uri VARCHAR(255), IN DomainUri VARCHAR(255))
BEGIN
  INSERT IGNORE INTO DatatypeDomain (PropertyID, DomainID)
  SELECT p.ID, t.TypeID FROM DatatypeProperty p JOIN `Type` t
   WHERE p.Uri = Uri AND t.Uri = DomainUri
   ORDER BY p.ID, t.TypeID LIMIT 1;
END$$

-- Instance ------------------------------------------------------------------------------------

CREATE PROCEDURE SelectInstanceId(IN Uri VARCHAR(255))
BEGIN
  SELECT i.InstanceID FROM Instance i WHERE i.Uri = Uri ORDER BY i.InstanceID LIMIT 1;
END$$

-- Type: the name of the instance's class (NULL when untyped).
CREATE PROCEDURE SelectInstance(IN Uri VARCHAR(255))
BEGIN
  SELECT i.InstanceID, i.Uri, t.Uri AS `Type`, i.TypeID, i.Label
    FROM Instance i LEFT JOIN `Type` t ON t.TypeID = i.TypeID
   WHERE i.Uri = Uri;
END$$

CREATE PROCEDURE SelectInstanceById(IN ID BIGINT)
BEGIN
  SELECT i.InstanceID, i.Uri, t.Uri AS `Type`, i.TypeID, i.Label
    FROM Instance i LEFT JOIN `Type` t ON t.TypeID = i.TypeID
   WHERE i.InstanceID = ID;
END$$

-- In InstanceID order, the order SelectAllInstance*Properties group their rows in.
CREATE PROCEDURE SelectInstances()
BEGIN
  SELECT i.InstanceID, i.Uri, t.Uri AS `Type`, i.Label
    FROM Instance i LEFT JOIN `Type` t ON t.TypeID = i.TypeID
   ORDER BY i.InstanceID;
END$$

CREATE PROCEDURE InsertInstance(IN OntologyID INT, IN Uri VARCHAR(255), IN `Type` VARCHAR(255),
  IN Label VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE typeId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = `Type` ORDER BY t.TypeID LIMIT 1);
  SET ID = (SELECT i.InstanceID FROM Instance i WHERE i.Uri = Uri);
  CALL DeleteInstanceObjectProperties(Uri);
  CALL DeleteInstanceDatatypeProperties(Uri);
  REPLACE INTO Instance (InstanceID, OntologyID, TypeID, Uri, Label) VALUES (ID, OntologyID, typeId, Uri, Label);
  SET ID = IFNULL(ID, LAST_INSERT_ID());
END$$

CREATE PROCEDURE UpdateInstance(IN ID BIGINT, IN Uri VARCHAR(255), IN `Type` VARCHAR(255), IN Label VARCHAR(255))
BEGIN
  DECLARE typeId BIGINT DEFAULT (SELECT t.TypeID FROM `Type` t WHERE t.Uri = `Type` ORDER BY t.TypeID LIMIT 1);
  UPDATE Instance i SET i.Uri = Uri, i.TypeID = typeId, i.Label = Label WHERE i.InstanceID = ID;
END$$

-- Removes the instance with its property values and the object property values that point to it.
CREATE PROCEDURE DeleteInstance(IN Uri VARCHAR(255))
BEGIN
  DECLARE instanceId BIGINT DEFAULT (SELECT i.InstanceID FROM Instance i WHERE i.Uri = Uri ORDER BY i.InstanceID LIMIT 1);
  IF instanceId IS NOT NULL THEN
    DELETE FROM ObjectPropertyReference
     WHERE ObjectPropertyReference.ParentID = instanceId OR ObjectPropertyReference.InstanceID = instanceId;
    DELETE FROM DatatypePropertyReference WHERE DatatypePropertyReference.ParentID = instanceId;
    DELETE FROM Instance WHERE Instance.InstanceID = instanceId;
  END IF;
END$$

-- Property values -----------------------------------------------------------------------------

-- InstanceID, InstanceUri: the referenced instance.
CREATE PROCEDURE SelectInstanceObjectProperties(IN Uri VARCHAR(255))
BEGIN
  SELECT r.ID, r.PropertyID, r.InstanceID, p.Uri AS PropertyUri, t.Uri AS InstanceUri
    FROM ObjectPropertyReference r
    JOIN Instance i ON i.InstanceID = r.ParentID
    JOIN ObjectProperty p ON p.ID = r.PropertyID
    JOIN Instance t ON t.InstanceID = r.InstanceID
   WHERE i.Uri = Uri
   ORDER BY r.ID;
END$$

CREATE PROCEDURE SelectInstanceDatatypeProperties(IN Uri VARCHAR(255))
BEGIN
  SELECT r.ID, r.PropertyID, r.Value, p.Uri AS PropertyUri
    FROM DatatypePropertyReference r
    JOIN Instance i ON i.InstanceID = r.ParentID
    JOIN DatatypeProperty p ON p.ID = r.PropertyID
   WHERE i.Uri = Uri
   ORDER BY r.ID;
END$$

-- Owner, property and referenced instance names, grouped by owner in SelectInstances order.
CREATE PROCEDURE SelectAllInstanceObjectProperties()
BEGIN
  SELECT i.Uri AS ParentUri, p.Uri AS PropertyUri, t.Uri AS InstanceUri
    FROM ObjectPropertyReference r
    JOIN Instance i ON i.InstanceID = r.ParentID
    JOIN ObjectProperty p ON p.ID = r.PropertyID
    JOIN Instance t ON t.InstanceID = r.InstanceID
   ORDER BY i.InstanceID, r.ID;
END$$

CREATE PROCEDURE SelectAllInstanceDatatypeProperties()
BEGIN
  SELECT i.Uri AS ParentUri, p.Uri AS PropertyUri, r.Value
    FROM DatatypePropertyReference r
    JOIN Instance i ON i.InstanceID = r.ParentID
    JOIN DatatypeProperty p ON p.ID = r.PropertyID
   ORDER BY i.InstanceID, r.ID;
END$$

CREATE PROCEDURE InsertObjectPropertyReference(IN ParentUri VARCHAR(255), IN PropertyUri VARCHAR(255),
  IN InstanceUri VARCHAR(255), OUT ID BIGINT)
BEGIN
  DECLARE parentId BIGINT DEFAULT (SELECT i.InstanceID FROM Instance i WHERE i.Uri = ParentUri ORDER BY i.InstanceID LIMIT 1);
  DECLARE propId BIGINT DEFAULT (SELECT p.ID FROM ObjectProperty p WHERE p.Uri = PropertyUri ORDER BY p.ID LIMIT 1);
  DECLARE targetId BIGINT DEFAULT (SELECT i.InstanceID FROM Instance i WHERE i.Uri = InstanceUri ORDER BY i.InstanceID LIMIT 1);
  IF parentId IS NULL OR propId IS NULL OR targetId IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'InsertObjectPropertyReference: instance or property not stored';
  END IF;
  INSERT INTO ObjectPropertyReference (ParentID, PropertyID, InstanceID) VALUES (parentId, propId, targetId);
  SET ID = LAST_INSERT_ID();
END$$

CREATE PROCEDURE InsertDatatypePropertyReference(IN ParentUri VARCHAR(255), IN PropertyUri VARCHAR(255),
  IN Value VARCHAR(2000), OUT ID BIGINT)
BEGIN
  DECLARE parentId BIGINT DEFAULT (SELECT i.InstanceID FROM Instance i WHERE i.Uri = ParentUri ORDER BY i.InstanceID LIMIT 1);
  DECLARE propId BIGINT DEFAULT (SELECT p.ID FROM DatatypeProperty p WHERE p.Uri = PropertyUri ORDER BY p.ID LIMIT 1);
  IF parentId IS NULL OR propId IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'InsertDatatypePropertyReference: instance or property not stored';
  END IF;
  INSERT INTO DatatypePropertyReference (ParentID, PropertyID, Value) VALUES (parentId, propId, IFNULL(Value, ''));
  SET ID = LAST_INSERT_ID();
END$$

CREATE PROCEDURE DeleteInstanceObjectProperties(IN Uri VARCHAR(255))
BEGIN
  DELETE r FROM ObjectPropertyReference r JOIN Instance i ON i.InstanceID = r.ParentID WHERE i.Uri = Uri;
END$$

CREATE PROCEDURE DeleteInstanceDatatypeProperties(IN Uri VARCHAR(255))
BEGIN
  DELETE r FROM DatatypePropertyReference r JOIN Instance i ON i.InstanceID = r.ParentID WHERE i.Uri = Uri;
END$$

-- 1 = Type, 2 = ObjectProperty, 3 = DatatypeProperty, 4 = Instance, -1 = none
CREATE PROCEDURE ResolveFromUri(IN Uri VARCHAR(255))
BEGIN
  DECLARE kind INT DEFAULT -1;
  IF EXISTS (SELECT 1 FROM `Type` t WHERE t.Uri = Uri) THEN SET kind = 1;
  ELSEIF EXISTS (SELECT 1 FROM ObjectProperty p WHERE p.Uri = Uri) THEN SET kind = 2;
  ELSEIF EXISTS (SELECT 1 FROM DatatypeProperty p WHERE p.Uri = Uri) THEN SET kind = 3;
  ELSEIF EXISTS (SELECT 1 FROM Instance i WHERE i.Uri = Uri) THEN SET kind = 4;
  END IF;
  SELECT kind AS Result;
END$$

DELIMITER ;
