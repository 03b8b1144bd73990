-- Coonda database (MariaDB dialect): tables, views, stored procedures and seed rows read by the
-- engine (coonda Authorizator) and the admin data library (sk.dordelix.coonda).
-- Loaded into database `coonda` by stubs/SqlServer/start.sh; SQL Server callers reach it through
-- the TDS stand-in on 127.0.0.1:1433.
--
-- Procedures: the T-SQL parameter names without '@'. Every procedure sets oReturnValue (1 = success)
-- and oReturnMessage (never NULL); inserts give the new key in oIdentity. A parameter the caller
-- does not send arrives as NULL. Passwords are the uppercase hex MD5 of the UTF-8 text
-- (Functions.Hash), stored and compared as sent.

-- Audit columns shared by the tables: LastUpdated, Created, CreatorID, OperatorID.

CREATE TABLE cd_tPipe (
  PipeID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PipeSystemName VARCHAR(255) NOT NULL,
  PipeDescription VARCHAR(2000) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_PipeSystemName (PipeSystemName)
) ENGINE=InnoDB;

CREATE TABLE cd_tModule (
  ModuleID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ModuleSystemName VARCHAR(255) NOT NULL,
  ModuleDescription VARCHAR(2000) NOT NULL DEFAULT '',
  ModuleType VARCHAR(255) NOT NULL DEFAULT '',
  LibraryName VARCHAR(255) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_ModuleSystemName (ModuleSystemName)
) ENGINE=InnoDB;

CREATE TABLE cd_tPipeModule (
  PipeID INT NOT NULL,
  ModuleID INT NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (PipeID, ModuleID),
  FOREIGN KEY (PipeID) REFERENCES cd_tPipe (PipeID) ON DELETE CASCADE,
  FOREIGN KEY (ModuleID) REFERENCES cd_tModule (ModuleID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE cd_tModuleParam (
  ModuleID INT NOT NULL,
  ParamSystemName VARCHAR(255) NOT NULL,
  ParamValue TEXT NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ModuleID, ParamSystemName),
  FOREIGN KEY (ModuleID) REFERENCES cd_tModule (ModuleID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE cd_tConfig (
  ConfigID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ConfigSystemName VARCHAR(255) NOT NULL,
  ConfigDescription VARCHAR(2000) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_ConfigSystemName (ConfigSystemName)
) ENGINE=InnoDB;

CREATE TABLE cd_tConfigParam (
  ConfigID INT NOT NULL,
  ParamSystemName VARCHAR(255) NOT NULL,
  ParamValue TEXT NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ConfigID, ParamSystemName),
  FOREIGN KEY (ConfigID) REFERENCES cd_tConfig (ConfigID) ON DELETE CASCADE
) ENGINE=InnoDB;

-- A configuration is attached to a module that sits on a pipe.
CREATE TABLE cd_tPipeModuleConfig (
  PipeID INT NOT NULL,
  ModuleID INT NOT NULL,
  ConfigID INT NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (PipeID, ModuleID, ConfigID),
  FOREIGN KEY (PipeID, ModuleID) REFERENCES cd_tPipeModule (PipeID, ModuleID) ON DELETE CASCADE,
  FOREIGN KEY (ConfigID) REFERENCES cd_tConfig (ConfigID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE cd_tLayout (
  LayoutID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  LayoutSystemName VARCHAR(255) NOT NULL,
  LayoutDescription VARCHAR(2000) NOT NULL DEFAULT '',
  LayoutType VARCHAR(255) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_LayoutSystemName (LayoutSystemName)
) ENGINE=InnoDB;

-- A layout still used by a page cannot be deleted.
CREATE TABLE cd_tPage (
  PageID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  LayoutID INT NOT NULL,
  PageSystemName VARCHAR(255) NOT NULL,
  PageDescription VARCHAR(2000) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_PageSystemName (PageSystemName),
  FOREIGN KEY (LayoutID) REFERENCES cd_tLayout (LayoutID)
) ENGINE=InnoDB;

CREATE TABLE cd_tPagePipe (
  PagePipeID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PageID INT NOT NULL,
  PipeID INT NOT NULL,
  PlaceHolderSystemName VARCHAR(255) NOT NULL,
  RecordOrder INT NOT NULL DEFAULT 0,
  Title VARCHAR(255) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  FOREIGN KEY (PageID) REFERENCES cd_tPage (PageID) ON DELETE CASCADE,
  FOREIGN KEY (PipeID) REFERENCES cd_tPipe (PipeID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE cd_tMenu (
  MenuID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  MenuTitle VARCHAR(255) NOT NULL,
  MenuLink VARCHAR(1000) NOT NULL DEFAULT '',
  MenuDescription VARCHAR(2000) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0
) ENGINE=InnoDB;

CREATE TABLE us_tUser (
  UserID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  FirstName VARCHAR(255) NOT NULL DEFAULT '',
  LastName VARCHAR(255) NOT NULL DEFAULT '',
  Login VARCHAR(255) NOT NULL,
  Password VARCHAR(32) NOT NULL DEFAULT '',
  Email VARCHAR(255) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_Login (Login)
) ENGINE=InnoDB;

-- GroupType 'user' marks groups outside the list of GroupData.GetUserActiveGroups.
CREATE TABLE us_tGroup (
  GroupID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  GroupTitle VARCHAR(255) NOT NULL,
  GroupDescription VARCHAR(2000) NOT NULL DEFAULT '',
  GroupType VARCHAR(50) NOT NULL DEFAULT '',
  Status VARCHAR(50) NOT NULL DEFAULT '',
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  UNIQUE KEY uq_GroupTitle (GroupTitle)
) ENGINE=InnoDB;

CREATE TABLE cd_tMenuGroup (
  MenuID INT NOT NULL,
  GroupID INT NOT NULL,
  PRIMARY KEY (MenuID, GroupID),
  FOREIGN KEY (MenuID) REFERENCES cd_tMenu (MenuID) ON DELETE CASCADE,
  FOREIGN KEY (GroupID) REFERENCES us_tGroup (GroupID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE us_tUserGroup (
  UserID INT NOT NULL,
  GroupID INT NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (UserID, GroupID),
  FOREIGN KEY (UserID) REFERENCES us_tUser (UserID) ON DELETE CASCADE,
  FOREIGN KEY (GroupID) REFERENCES us_tGroup (GroupID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE us_tGroupPipe (
  GroupID INT NOT NULL,
  PipeID INT NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (GroupID, PipeID),
  FOREIGN KEY (GroupID) REFERENCES us_tGroup (GroupID) ON DELETE CASCADE,
  FOREIGN KEY (PipeID) REFERENCES cd_tPipe (PipeID) ON DELETE CASCADE
) ENGINE=InnoDB;

CREATE TABLE us_tGroupPipePosition (
  GroupID INT NOT NULL,
  PipeID INT NOT NULL,
  Position VARCHAR(255) NOT NULL,
  LastUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CreatorID INT NOT NULL DEFAULT 0,
  OperatorID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (GroupID, PipeID, Position),
  FOREIGN KEY (GroupID) REFERENCES us_tGroup (GroupID) ON DELETE CASCADE,
  FOREIGN KEY (PipeID) REFERENCES cd_tPipe (PipeID) ON DELETE CASCADE
) ENGINE=InnoDB;

-- Views

CREATE VIEW cd_vPipe AS
  SELECT PipeID, PipeSystemName, PipeDescription, Status, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tPipe;

CREATE VIEW cd_vModule AS
  SELECT ModuleID, ModuleSystemName, ModuleDescription, ModuleType, LibraryName, Status,
         LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tModule;

CREATE VIEW cd_vPipeModule AS
  SELECT pm.ModuleID, pm.PipeID, m.ModuleSystemName, m.ModuleDescription, m.ModuleType, m.LibraryName,
         m.Status AS ModuleStatus, p.PipeSystemName, p.PipeDescription, p.Status AS PipeStatus,
         pm.LastUpdated, pm.Created, pm.CreatorID, pm.OperatorID
  FROM cd_tPipeModule pm
  JOIN cd_tModule m ON m.ModuleID = pm.ModuleID
  JOIN cd_tPipe p ON p.PipeID = pm.PipeID;

CREATE VIEW cd_vPipeModuleConfig AS
  SELECT pmc.PipeID, pmc.ModuleID, pmc.ConfigID, p.PipeSystemName, m.ModuleSystemName, c.ConfigSystemName,
         c.ConfigDescription, pmc.LastUpdated, pmc.Created, pmc.CreatorID, pmc.OperatorID
  FROM cd_tPipeModuleConfig pmc
  JOIN cd_tPipe p ON p.PipeID = pmc.PipeID
  JOIN cd_tModule m ON m.ModuleID = pmc.ModuleID
  JOIN cd_tConfig c ON c.ConfigID = pmc.ConfigID;

CREATE VIEW cd_vConfig AS
  SELECT ConfigID, ConfigSystemName, ConfigDescription, Status, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tConfig;

CREATE VIEW cd_vConfigParam AS
  SELECT ParamSystemName, ConfigID, ParamValue, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tConfigParam;

CREATE VIEW cd_vModuleParam AS
  SELECT ParamSystemName, ModuleID, ParamValue, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tModuleParam;

CREATE VIEW cd_vLayout AS
  SELECT LayoutID, LayoutSystemName, LayoutDescription, LayoutType, Status, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tLayout;

CREATE VIEW cd_vPage AS
  SELECT PageID, LayoutID, PageSystemName, PageDescription, Status, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tPage;

CREATE VIEW cd_vPagePipe AS
  SELECT pp.PagePipeID, pp.PageID, pp.PipeID, pp.PlaceHolderSystemName, pp.RecordOrder, pp.Title,
         pg.PageSystemName, p.PipeSystemName, pp.LastUpdated, pp.Created, pp.CreatorID, pp.OperatorID
  FROM cd_tPagePipe pp
  JOIN cd_tPage pg ON pg.PageID = pp.PageID
  JOIN cd_tPipe p ON p.PipeID = pp.PipeID;

CREATE VIEW cd_vMenu AS
  SELECT MenuID, MenuTitle, MenuLink, MenuDescription, LastUpdated, Created, CreatorID, OperatorID
  FROM cd_tMenu;

CREATE VIEW cd_vGroupMenu AS
  SELECT mg.GroupID, m.MenuID, m.MenuTitle, m.MenuLink, m.MenuDescription
  FROM cd_tMenuGroup mg
  JOIN cd_tMenu m ON m.MenuID = mg.MenuID;

CREATE VIEW us_vUser AS
  SELECT UserID, FirstName, LastName, Login, Status, Email, LastUpdated, Created, CreatorID, OperatorID
  FROM us_tUser;

CREATE VIEW us_vGroup AS
  SELECT GroupID, GroupTitle, GroupDescription, GroupType, Status, LastUpdated, Created, CreatorID, OperatorID
  FROM us_tGroup;

CREATE VIEW us_vUserGroup AS
  SELECT ug.GroupID, ug.UserID, ug.LastUpdated, ug.Created, ug.CreatorID, ug.OperatorID
  FROM us_tUserGroup ug;

CREATE VIEW us_vGroupPipe AS
  SELECT gp.GroupID, g.GroupTitle, gp.PipeID, gp.LastUpdated, gp.Created, gp.CreatorID, gp.OperatorID
  FROM us_tGroupPipe gp
  JOIN us_tGroup g ON g.GroupID = gp.GroupID;

CREATE VIEW us_vGroupPipePosition AS
  SELECT gpp.GroupID, g.GroupTitle, gpp.PipeID, gpp.Position, gpp.LastUpdated, gpp.Created, gpp.CreatorID, gpp.OperatorID
  FROM us_tGroupPipePosition gpp
  JOIN us_tGroup g ON g.GroupID = gpp.GroupID;

-- Procedures. Any SQL error (duplicate name, missing reference, NULL for a required value) ends the
-- procedure with oReturnValue 0 and the server's message.

DELIMITER $$

-- Pipes

CREATE PROCEDURE cd_spPipeInsert(IN iPipeSystemName VARCHAR(255), IN iPipeDescription VARCHAR(2000),
  IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tPipe (PipeSystemName, PipeDescription, Status, CreatorID, OperatorID)
    VALUES (iPipeSystemName, iPipeDescription, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spPipeUpdate(IN iPipeID INT, IN iPipeSystemName VARCHAR(255), IN iPipeDescription VARCHAR(2000),
  IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tPipe WHERE PipeID = iPipeID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Pipe not found';
  ELSE
    UPDATE cd_tPipe SET PipeSystemName = iPipeSystemName, PipeDescription = iPipeDescription,
      Status = iStatus, OperatorID = iOperatorID WHERE PipeID = iPipeID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPipeDelete(IN iPipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tPipe WHERE PipeID = iPipeID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Pipe not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPipeModuleUpdate(IN iModuleID INT, IN iPipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tPipeModule (PipeID, ModuleID, CreatorID, OperatorID)
    VALUES (iPipeID, iModuleID, iOperatorID, iOperatorID)
    ON DUPLICATE KEY UPDATE OperatorID = iOperatorID;
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spPipeModuleDelete(IN iModuleID INT, IN iPipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tPipeModule WHERE PipeID = iPipeID AND ModuleID = iModuleID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Module is not on this pipe';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Modules and module parameters

CREATE PROCEDURE cd_spModuleInsert(IN iModuleSystemName VARCHAR(255), IN iModuleDescription VARCHAR(2000),
  IN iModuleType VARCHAR(255), IN iLibraryName VARCHAR(255), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tModule (ModuleSystemName, ModuleDescription, ModuleType, LibraryName, Status, CreatorID, OperatorID)
    VALUES (iModuleSystemName, iModuleDescription, iModuleType, iLibraryName, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spModuleUpdate(IN iModuleID INT, IN iModuleSystemName VARCHAR(255), IN iModuleDescription VARCHAR(2000),
  IN iModuleType VARCHAR(255), IN iLibraryName VARCHAR(255), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tModule WHERE ModuleID = iModuleID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Module not found';
  ELSE
    UPDATE cd_tModule SET ModuleSystemName = iModuleSystemName, ModuleDescription = iModuleDescription,
      ModuleType = iModuleType, LibraryName = iLibraryName, Status = iStatus, OperatorID = iOperatorID
      WHERE ModuleID = iModuleID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spModuleDelete(IN iModuleID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tModule WHERE ModuleID = iModuleID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Module not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spModuleParamUpdate(IN iModuleID INT, IN iParamSystemName VARCHAR(255), IN iParamValue TEXT,
  IN iOperatorID INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tModuleParam (ModuleID, ParamSystemName, ParamValue, CreatorID, OperatorID)
    VALUES (iModuleID, iParamSystemName, iParamValue, iOperatorID, iOperatorID)
    ON DUPLICATE KEY UPDATE ParamValue = iParamValue, OperatorID = iOperatorID;
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spModuleParamDelete(IN iModuleID INT, IN iParamSystemName VARCHAR(255), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tModuleParam WHERE ModuleID = iModuleID AND ParamSystemName = iParamSystemName;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Module parameter not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Configurations, configuration parameters, configurations of a module on a pipe

CREATE PROCEDURE cd_spConfigInsert(IN iConfigSystemName VARCHAR(255), IN iConfigDescription VARCHAR(2000),
  IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tConfig (ConfigSystemName, ConfigDescription, Status, CreatorID, OperatorID)
    VALUES (iConfigSystemName, iConfigDescription, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spConfigUpdate(IN iConfigID INT, IN iConfigSystemName VARCHAR(255), IN iConfigDescription VARCHAR(2000),
  IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tConfig WHERE ConfigID = iConfigID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Configuration not found';
  ELSE
    UPDATE cd_tConfig SET ConfigSystemName = iConfigSystemName, ConfigDescription = iConfigDescription,
      Status = iStatus, OperatorID = iOperatorID WHERE ConfigID = iConfigID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spConfigDelete(IN iConfigID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tConfig WHERE ConfigID = iConfigID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Configuration not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spConfigParamUpdate(IN iConfigID INT, IN iParamSystemName VARCHAR(255), IN iParamValue TEXT,
  IN iOperatorID INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tConfigParam (ConfigID, ParamSystemName, ParamValue, CreatorID, OperatorID)
    VALUES (iConfigID, iParamSystemName, iParamValue, iOperatorID, iOperatorID)
    ON DUPLICATE KEY UPDATE ParamValue = iParamValue, OperatorID = iOperatorID;
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spConfigParamDelete(IN iConfigID INT, IN iParamSystemName VARCHAR(255), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tConfigParam WHERE ConfigID = iConfigID AND ParamSystemName = iParamSystemName;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Configuration parameter not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPipeModuleConfigUpdate(IN iModuleID INT, IN iConfigID INT, IN iPipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tPipeModuleConfig (PipeID, ModuleID, ConfigID, CreatorID, OperatorID)
    VALUES (iPipeID, iModuleID, iConfigID, iOperatorID, iOperatorID)
    ON DUPLICATE KEY UPDATE OperatorID = iOperatorID;
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spPipeModuleConfigDelete(IN iModuleID INT, IN iConfigID INT, IN iPipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tPipeModuleConfig WHERE PipeID = iPipeID AND ModuleID = iModuleID AND ConfigID = iConfigID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Configuration is not attached to this module on this pipe';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Layouts, pages, pipes placed on pages

CREATE PROCEDURE cd_spLayoutInsert(IN iLayoutSystemName VARCHAR(255), IN iLayoutType VARCHAR(255),
  IN iLayoutDescription VARCHAR(2000), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tLayout (LayoutSystemName, LayoutType, LayoutDescription, Status, CreatorID, OperatorID)
    VALUES (iLayoutSystemName, iLayoutType, iLayoutDescription, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spLayoutUpdate(IN iLayoutID INT, IN iLayoutSystemName VARCHAR(255), IN iLayoutType VARCHAR(255),
  IN iLayoutDescription VARCHAR(2000), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tLayout WHERE LayoutID = iLayoutID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Layout not found';
  ELSE
    UPDATE cd_tLayout SET LayoutSystemName = iLayoutSystemName, LayoutType = iLayoutType,
      LayoutDescription = iLayoutDescription, Status = iStatus, OperatorID = iOperatorID
      WHERE LayoutID = iLayoutID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spLayoutDelete(IN iLayoutID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tLayout WHERE LayoutID = iLayoutID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Layout not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPageInsert(IN iLayoutID INT, IN iPageSystemName VARCHAR(255), IN iPageDescription VARCHAR(2000),
  IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tPage (LayoutID, PageSystemName, PageDescription, Status, CreatorID, OperatorID)
    VALUES (iLayoutID, iPageSystemName, iPageDescription, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spPageUpdate(IN iPageID INT, IN iLayoutID INT, IN iPageSystemName VARCHAR(255),
  IN iPageDescription VARCHAR(2000), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tPage WHERE PageID = iPageID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Page not found';
  ELSE
    UPDATE cd_tPage SET LayoutID = iLayoutID, PageSystemName = iPageSystemName,
      PageDescription = iPageDescription, Status = iStatus, OperatorID = iOperatorID
      WHERE PageID = iPageID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPageDelete(IN iPageID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tPage WHERE PageID = iPageID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Page not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPagePipeInsert(IN iPageID INT, IN iPipeID INT, IN iPlaceHolderSystemName VARCHAR(255),
  IN iRecordOrder INT, IN iTitle VARCHAR(255), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tPagePipe (PageID, PipeID, PlaceHolderSystemName, RecordOrder, Title, CreatorID, OperatorID)
    VALUES (iPageID, iPipeID, iPlaceHolderSystemName, iRecordOrder, iTitle, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spPagePipeUpdate(IN iPagePipeID INT, IN iPageID INT, IN iPipeID INT,
  IN iPlaceHolderSystemName VARCHAR(255), IN iRecordOrder INT, IN iTitle VARCHAR(255), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tPagePipe WHERE PagePipeID = iPagePipeID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Pipe placement not found';
  ELSE
    UPDATE cd_tPagePipe SET PageID = iPageID, PipeID = iPipeID, PlaceHolderSystemName = iPlaceHolderSystemName,
      RecordOrder = iRecordOrder, Title = iTitle, OperatorID = iOperatorID
      WHERE PagePipeID = iPagePipeID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spPagePipeDelete(IN iPagePipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tPagePipe WHERE PagePipeID = iPagePipeID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Pipe placement not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Menus and menus per group

CREATE PROCEDURE cd_spMenuInsert(IN iTitle VARCHAR(255), IN iLink VARCHAR(1000), IN iDescription VARCHAR(2000),
  IN iOperatorID INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO cd_tMenu (MenuTitle, MenuLink, MenuDescription, CreatorID, OperatorID)
    VALUES (iTitle, iLink, iDescription, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE cd_spMenuUpdate(IN iMenuID INT, IN iTitle VARCHAR(255), IN iLink VARCHAR(1000),
  IN iDescription VARCHAR(2000), IN iOperatorID INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM cd_tMenu WHERE MenuID = iMenuID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Menu not found';
  ELSE
    UPDATE cd_tMenu SET MenuTitle = iTitle, MenuLink = iLink, MenuDescription = iDescription,
      OperatorID = iOperatorID WHERE MenuID = iMenuID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spMenuDelete(IN iMenuID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM cd_tMenu WHERE MenuID = iMenuID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Menu not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE cd_spMenuGroupInsert(IN iMenuID INT, IN iGroupID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT IGNORE INTO cd_tMenuGroup (MenuID, GroupID) VALUES (iMenuID, iGroupID);
  IF NOT EXISTS (SELECT 1 FROM cd_tMenuGroup WHERE MenuID = iMenuID AND GroupID = iGroupID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Menu or group not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Removes all menu links of the group (the caller then inserts the ones it keeps).
CREATE PROCEDURE cd_spMenuGroupDelete(IN iGroupID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM us_tGroup WHERE GroupID = iGroupID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Group not found';
  ELSE
    DELETE FROM cd_tMenuGroup WHERE GroupID = iGroupID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Users

CREATE PROCEDURE us_spUserInsert(IN iFirstName VARCHAR(255), IN iLastName VARCHAR(255), IN iEmail VARCHAR(255),
  IN iLogin VARCHAR(255), IN iPassword VARCHAR(32), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO us_tUser (FirstName, LastName, Email, Login, Password, Status, CreatorID, OperatorID)
    VALUES (iFirstName, iLastName, iEmail, iLogin, iPassword, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

-- A password not sent (NULL) keeps the stored one.
CREATE PROCEDURE us_spUserUpdate(IN iUserID INT, IN iFirstName VARCHAR(255), IN iLastName VARCHAR(255),
  IN iEmail VARCHAR(255), IN iLogin VARCHAR(255), IN iPassword VARCHAR(32), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM us_tUser WHERE UserID = iUserID) THEN
    SET oReturnValue = 0, oReturnMessage = 'User not found';
  ELSE
    UPDATE us_tUser SET FirstName = iFirstName, LastName = iLastName, Email = iEmail, Login = iLogin,
      Password = IFNULL(iPassword, Password), Status = iStatus, OperatorID = iOperatorID
      WHERE UserID = iUserID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE us_spUserDelete(IN iUserID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM us_tUser WHERE UserID = iUserID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'User not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- iPassword is the uppercase MD5 hex of the password; oGenericValue gives the UserID (0 if refused).
CREATE PROCEDURE us_spAuthentificate(IN iLogin VARCHAR(255), IN iPassword VARCHAR(32),
  OUT oGenericValue INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE vUserID INT DEFAULT NULL;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0, oGenericValue = 0; END;
  SELECT UserID INTO vUserID FROM us_tUser WHERE Login = iLogin AND Password = iPassword LIMIT 1;
  IF vUserID IS NULL THEN
    SET oGenericValue = 0, oReturnValue = 0, oReturnMessage = 'Wrong login or password';
  ELSE
    SET oGenericValue = vUserID, oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE us_spUserGroupInsert(IN iGroupID INT, IN iUserID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO us_tUserGroup (UserID, GroupID, CreatorID, OperatorID)
    VALUES (iUserID, iGroupID, iOperatorID, iOperatorID)
    ON DUPLICATE KEY UPDATE OperatorID = iOperatorID;
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE us_spUserGroupDelete(IN iGroupID INT, IN iUserID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM us_tUserGroup WHERE UserID = iUserID AND GroupID = iGroupID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'User is not in this group';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- Groups, group rights on pipes, group positions on pipes

CREATE PROCEDURE us_spGroupInsert(IN iGroupTitle VARCHAR(255), IN iGroupDescription VARCHAR(2000),
  IN iGroupType VARCHAR(50), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  INSERT INTO us_tGroup (GroupTitle, GroupDescription, GroupType, Status, CreatorID, OperatorID)
    VALUES (iGroupTitle, iGroupDescription, iGroupType, iStatus, iOperatorID, iOperatorID);
  SET oIdentity = LAST_INSERT_ID(), oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE us_spGroupUpdate(IN iGroupID INT, IN iGroupTitle VARCHAR(255), IN iGroupDescription VARCHAR(2000),
  IN iGroupType VARCHAR(50), IN iStatus VARCHAR(50), IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM us_tGroup WHERE GroupID = iGroupID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Group not found';
  ELSE
    UPDATE us_tGroup SET GroupTitle = iGroupTitle, GroupDescription = iGroupDescription,
      GroupType = iGroupType, Status = iStatus, OperatorID = iOperatorID WHERE GroupID = iGroupID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

CREATE PROCEDURE us_spGroupDelete(IN iGroupID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM us_tGroup WHERE GroupID = iGroupID;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Group not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- The right has no key of its own, so oIdentity stays NULL.
CREATE PROCEDURE us_spGroupPipeInsert(IN iGroupID INT, IN iPipeID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  SET oIdentity = NULL;
  INSERT INTO us_tGroupPipe (GroupID, PipeID, CreatorID, OperatorID)
    VALUES (iGroupID, iPipeID, iOperatorID, iOperatorID)
    ON DUPLICATE KEY UPDATE OperatorID = iOperatorID;
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

-- Removes all rights of the group (the caller then inserts the ones it keeps).
CREATE PROCEDURE us_spGroupPipeDelete(IN iGroupID INT, IN iOperatorID INT,
  OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  IF NOT EXISTS (SELECT 1 FROM us_tGroup WHERE GroupID = iGroupID) THEN
    SET oReturnValue = 0, oReturnMessage = 'Group not found';
  ELSE
    DELETE FROM us_tGroupPipe WHERE GroupID = iGroupID;
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

-- The position has no key of its own, so oIdentity stays NULL.
CREATE PROCEDURE us_spGroupPipePositionInsert(IN iGroupID INT, IN iPipeID INT, IN iPosition VARCHAR(255),
  IN iOperatorID INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000), OUT oIdentity INT)
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  SET oIdentity = NULL;
  INSERT INTO us_tGroupPipePosition (GroupID, PipeID, Position, CreatorID, OperatorID)
    VALUES (iGroupID, iPipeID, iPosition, iOperatorID, iOperatorID);
  SET oReturnValue = 1, oReturnMessage = 'OK';
END$$

CREATE PROCEDURE us_spGroupPipePositionDelete(IN iGroupID INT, IN iPipeID INT, IN iPosition VARCHAR(255),
  IN iOperatorID INT, OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000))
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN GET DIAGNOSTICS CONDITION 1 oReturnMessage = MESSAGE_TEXT; SET oReturnValue = 0; END;
  DELETE FROM us_tGroupPipePosition WHERE GroupID = iGroupID AND PipeID = iPipeID AND Position = iPosition;
  IF ROW_COUNT() = 0 THEN
    SET oReturnValue = 0, oReturnMessage = 'Position not found';
  ELSE
    SET oReturnValue = 1, oReturnMessage = 'OK';
  END IF;
END$$

DELIMITER ;

-- Seed rows: the demo user (password "demo"), its group with the right on the private pipe.

INSERT INTO us_tUser (UserID, FirstName, LastName, Login, Password, Email, Status, CreatorID, OperatorID)
  VALUES (1, 'Demo', 'User', 'demo', UPPER(MD5('demo')), 'demo@example.org', 'active', 1, 1);
INSERT INTO us_tGroup (GroupID, GroupTitle, GroupDescription, GroupType, Status, CreatorID, OperatorID)
  VALUES (1, 'editors', 'Editors', 'user', 'active', 1, 1);
INSERT INTO us_tUserGroup (UserID, GroupID, CreatorID, OperatorID) VALUES (1, 1, 1, 1);
INSERT INTO cd_tPipe (PipeID, PipeSystemName, PipeDescription, Status, CreatorID, OperatorID)
  VALUES (1, 'privatepipe', 'Private pipe', 'active', 1, 1);
INSERT INTO us_tGroupPipe (GroupID, PipeID, CreatorID, OperatorID) VALUES (1, 1, 1, 1);
