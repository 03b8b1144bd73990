/*
 * Exercises the library's persistent objects end to end against the Coonda database. Most tests
 * build rows through Pipe, Module, Config, Layout, Page, Menu, User, Group and the other Objects
 * classes, and read them back through new instances constructed with true or through the static
 * Data classes. They then delete the rows and check that lookups come back empty. The Request
 * field opens the connection and sets up HttpContext and CoondaApplication before any test body
 * runs, and its Dispose removes leftover rows whose names start with its Tag. Procedure results
 * arrive as SPReturn and are checked by Ok, while a failing procedure surfaces as an exception
 * from Save or Delete.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using sk.dordelix.coonda;
using sk.dordelix.coonda.Application;
using sk.dordelix.coonda.Data.Coonda;
using sk.dordelix.coonda.Data.UserSystem;
using sk.dordelix.coonda.Objects.Coonda;
using sk.dordelix.coonda.Objects.UserSystem;
using Xunit;

namespace Admin.Tests
{
	/// <summary>
	/// The library's jobs through its Objects and Data classes, against the Coonda database behind the
	/// SQL Server stand-in.
	/// </summary>
	public class AdminTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance of the class for each test, so each test gets its own Request
		/// with a fresh Tag, connection and context, and Dispose releases it afterwards.
		/// </summary>
		readonly Request r = new Request();

		public void Dispose()
		{
			r.Dispose();
		}

		/// <summary>
		/// Passes only when the procedure reported ReturnValue 1. Otherwise the procedure's
		/// ReturnMessage becomes the assertion message, so a failing test shows the database's
		/// reason.
		/// </summary>
		static void Ok(SPReturn ret)
		{
			Assert.True(ret.ReturnValue == 1, ret.ReturnMessage);
		}

		/// <summary>
		/// Narrows a table that holds rows of many owners to those whose integer column equals
		/// value, keeping the table's order. The cast to int throws if that column holds DBNull.
		/// </summary>
		static DataRow[] Rows(DataTable t, string column, int value)
		{
			return t.Rows.Cast<DataRow>().Where(row => (int)row[column] == value).ToArray();
		}

		/// <summary>
		/// Creating with ID 0 and false gives an unsaved object, and Save fills PipeID, as the test
		/// below asserts. The Tag prefix on the system name lets Request.Dispose delete the row by
		/// pattern.
		/// </summary>
		Pipe NewPipe(string name)
		{
			Pipe pipe = new Pipe(0, false);
			pipe.PipeSystemName = r.Tag + name;
			pipe.PipeDescription = "pipe " + name;
			pipe.Status = "active";
			pipe.Save();
			return pipe;
		}

		/// <summary>
		/// Follows the same pattern as NewPipe for a generator module. The Tag prefix on
		/// ModuleSystemName is what Dispose matches in cd_tModule.
		/// </summary>
		Module NewModule(string name)
		{
			Module module = new Module(0, false);
			module.ModuleSystemName = r.Tag + name;
			module.ModuleDescription = "module " + name;
			module.ModuleType = "generator";
			module.LibraryName = "TextFileGenerator.dll";
			module.Status = "active";
			module.Save();
			return module;
		}

		/// <summary>
		/// The caller picks the group type: "user" in the menu test and "editor" elsewhere.
		/// GroupTitle carries the Tag prefix that Dispose matches in us_tGroup.
		/// </summary>
		Group NewGroup(string name, string type)
		{
			Group group = new Group(0, false);
			group.GroupTitle = r.Tag + name;
			group.GroupDescription = "group " + name;
			group.GroupType = type;
			group.Status = "active";
			group.Save();
			return group;
		}

		[Fact]
		public void PipeIsCreatedLoadedUpdatedCoupledWithAModuleAndDeleted()
		{
			Pipe pipe = NewPipe("pipe");
			Assert.True(pipe.PipeID > 0);
			// Passing true loads the stored row. The expected OperatorID of 1 is the UserID of the
			// seed user that Request puts into CoondaApplication.Current.User.
			Pipe loaded = new Pipe(pipe.PipeID, true);
			Assert.Equal(pipe.PipeSystemName, loaded.PipeSystemName);
			Assert.Equal(1, loaded.OperatorID);
			loaded.PipeDescription = "changed";
			loaded.Save();
			Assert.Equal("changed", new Pipe(pipe.PipeID, true).PipeDescription);

			Module module = NewModule("module");
			// Coupling goes through PipeData directly and returns the procedure's SPReturn.
			// GetPipeModule then lists the pipe's modules, and GetModulePipe returns the link row
			// with Status active.
			Ok(PipeData.CoupleWithModule(module.ModuleID, pipe.PipeID));
			DataRow row = (DataRow)Assert.Single(PipeData.GetPipeModule(pipe.PipeID).Rows);
			Assert.Equal(module.ModuleSystemName, (string)row["ModuleSystemName"]);
			Assert.Equal("active", (string)ModuleData.GetModulePipe(module.ModuleID, pipe.PipeID).Rows[0]["Status"]);
			Ok(PipeData.UncoupleWithModule(module.ModuleID, pipe.PipeID));
			Assert.Empty(PipeData.GetPipeModule(pipe.PipeID).Rows);

			// After Delete, the lookup by ID yields an empty table rather than throwing.
			pipe.Delete();
			Assert.Empty(PipeData.GetEntityFromDB(pipe.PipeID).Rows);
		}

		[Fact]
		public void ModuleAndItsParametersAreSavedUpsertedAndDeleted()
		{
			Module module = NewModule("module");
			Module loaded = new Module(module.ModuleID, true);
			Assert.Equal("TextFileGenerator.dll", loaded.LibraryName);
			loaded.ModuleDescription = "changed";
			loaded.Save();
			Assert.Equal("changed", new Module(module.ModuleID, true).ModuleDescription);

			// A Param is keyed by module ID and system name, and an empty name with false gives a
			// new, unloaded one. The second Save on the same object must update rather than
			// insert, as the single row in GetEntityList shows.
			Param param = new Param(module.ModuleID, "", false);
			param.ParamSystemName = "colour";
			param.ParamValue = "red";
			param.Save();
			param.ParamValue = "blue";
			param.Save();
			Assert.Equal("blue", new Param(module.ModuleID, "colour", true).ParamValue);
			Assert.Single(ParamData.GetEntityList(module.ModuleID).Rows);
			param.Delete();
			Assert.Empty(ParamData.GetEntityList(module.ModuleID).Rows);

			module.Delete();
			Assert.Empty(ModuleData.GetEntityFromDB(module.ModuleID).Rows);
		}

		[Fact]
		public void ConfigurationWithParametersIsAttachedToAModuleOnAPipeAndDetached()
		{
			Config config = new Config(0, false);
			config.ConfigSystemName = r.Tag + "config";
			config.ConfigDescription = "config";
			config.Status = "active";
			config.Save();
			Config loaded = new Config(config.ConfigID, true);
			loaded.ConfigDescription = "changed";
			loaded.Save();
			Assert.Equal("changed", new Config(config.ConfigID, true).ConfigDescription);

			// Unlike Param, the first write goes through ConfigParamData.Insert so that its
			// SPReturn can be checked. The later Save on the same object then changes the value in
			// place.
			ConfigParam param = new ConfigParam(config.ConfigID, "", false);
			param.ParamSystemName = "size";
			param.ParamValue = "1";
			Ok(ConfigParamData.Insert(param));
			param.ParamValue = "2";
			param.Save();
			Assert.Equal("2", new ConfigParam(config.ConfigID, "size", true).ParamValue);
			param.Delete();
			Assert.Empty(ConfigParamData.GetEntityList(config.ConfigID).Rows);

			Pipe pipe = NewPipe("pipe");
			Module module = NewModule("module");
			Ok(PipeData.CoupleWithModule(module.ModuleID, pipe.PipeID));
			// The module is coupled to the pipe before the config is attached to that
			// module-and-pipe pair. The attachment is then read from the ConfigData side and from
			// the PipeData side.
			Ok(ConfigData.CoupleWithPipe(config.ConfigID, module.ModuleID, pipe.PipeID));
			Assert.Single(ConfigData.GetEntityConfigList(module.ModuleID, 0, pipe.PipeID).Rows);
			DataRow row = (DataRow)Assert.Single(PipeData.GetEntityConfigList(0, pipe.PipeID, module.ModuleID).Rows);
			Assert.Equal(config.ConfigID, (int)row["ConfigID"]);
			Ok(ConfigData.UncoupleWithPipe(config.ConfigID, module.ModuleID, pipe.PipeID));
			Assert.Empty(PipeData.GetEntityConfigList(config.ConfigID, pipe.PipeID, module.ModuleID).Rows);

			config.Delete();
			Assert.Empty(ConfigData.GetEntityFromDB(config.ConfigID).Rows);
		}

		/// <summary>
		/// Places a pipe in the page's "content" placeholder with a given RecordOrder and title.
		/// The layout test places one pipe twice, varying only order and title.
		/// </summary>
		PagePipe Place(Page page, Pipe pipe, int order, string title)
		{
			PagePipe placed = new PagePipe(0, false);
			placed.PageID = page.PageID;
			placed.PipeID = pipe.PipeID;
			placed.PlaceHolderSystemName = "content";
			placed.RecordOrder = order;
			placed.Title = title;
			placed.Save();
			return placed;
		}

		[Fact]
		public void LayoutPageAndPipesPlacedOnThePageInRecordOrder()
		{
			// LayoutType starts as ctp and is changed to xslt to show that the type round-trips
			// through Save and load.
			Layout layout = new Layout(0, false);
			layout.LayoutSystemName = r.Tag + "layout";
			layout.LayoutType = "ctp";
			layout.LayoutDescription = "layout";
			layout.Status = "active";
			layout.Save();
			Layout loadedLayout = new Layout(layout.LayoutID, true);
			loadedLayout.LayoutType = "xslt";
			loadedLayout.Save();
			Assert.Equal("xslt", new Layout(layout.LayoutID, true).LayoutType);

			Page page = new Page(0, false);
			page.LayoutID = layout.LayoutID;
			page.PageSystemName = r.Tag + "page";
			page.PageDescription = "page";
			page.Status = "active";
			page.Save();
			Page loadedPage = new Page(page.PageID, true);
			Assert.Equal(layout.LayoutID, loadedPage.LayoutID);
			loadedPage.PageDescription = "changed";
			loadedPage.Save();
			Assert.Equal("changed", new Page(page.PageID, true).PageDescription);

			Pipe pipe = NewPipe("pipe");
			// The second placement is saved first, so the assertion on titles expects the list
			// ordered by RecordOrder, not by insertion: first!, then second.
			PagePipe second = Place(page, pipe, 2, "second");
			PagePipe first = Place(page, pipe, 1, "first");
			PagePipe loaded = new PagePipe(first.PagePipeID, true);
			Assert.Equal(1, loaded.RecordOrder);
			loaded.Title = "first!";
			loaded.Save();
			// GetEntityList returns the placements of every page, so Rows keeps only this page's
			// rows.
			DataRow[] rows = Rows(PagePipeData.GetEntityList(), "PageID", page.PageID);
			Assert.Equal(new[] { "first!", "second" }, rows.Select(row => (string)row["Title"]));
			// Both placements appear in the page's position list, even though they use the same
			// pipe and placeholder.
			Assert.Equal(2, PageData.GetPagePipePositionList(page.PageID).Rows.Count);
			second.Delete();
			Assert.Empty(PagePipeData.GetEntityFromDB(second.PagePipeID).Rows);

			page.Delete();
			Assert.Empty(PageData.GetEntityFromDB(page.PageID).Rows);
			layout.Delete();
			Assert.Empty(LayoutData.GetEntityFromDB(layout.LayoutID).Rows);
		}

		[Fact]
		public void MenuIsSavedAndShownToAGroup()
		{
			Menu menu = new Menu(0, false);
			menu.MenuTitle = r.Tag + "menu";
			menu.MenuLink = "/index.aspx";
			menu.MenuDescription = "menu";
			menu.Save();
			Menu loaded = new Menu(menu.MenuID, true);
			loaded.MenuLink = "/other.aspx";
			loaded.Save();
			Assert.Equal("/other.aspx", new Menu(menu.MenuID, true).MenuLink);

			Group group = NewGroup("group", "user");
			// InsertMenuGroup links the menu to the group, and GetEntityForGroup then returns
			// exactly that menu. DeleteMenuGroup takes only the group ID, and afterwards the group
			// has no menus.
			Ok(MenuData.InsertMenuGroup(menu.MenuID, group.GroupID));
			DataRow row = (DataRow)Assert.Single(MenuData.GetEntityForGroup(group.GroupID).Rows);
			Assert.Equal(menu.MenuTitle, (string)row["MenuTitle"]);
			Ok(MenuData.DeleteMenuGroup(group.GroupID));
			Assert.Empty(MenuData.GetEntityForGroup(group.GroupID).Rows);

			menu.Delete();
			Assert.Empty(MenuData.GetEntityFromDB(menu.MenuID).Rows);
		}

		[Fact]
		public void UserIsSavedAuthenticatedJoinsAndLeavesAGroupAndIsDeleted()
		{
			User user = new User(0, false);
			user.FirstName = "Test";
			user.LastName = "User";
			user.Email = "test@example.org";
			user.Login = r.Tag + "user";
			// The password is stored as Functions.Hash output, the form Authenticate compares, so
			// the login attempts below hash their passwords too.
			user.Password = Functions.Hash("secret");
			user.Status = "active";
			user.Save();
			Assert.True(user.UserID > 0);

			// Loaded users hold no password: saving one keeps the stored password.
			User loaded = new User(user.UserID, true);
			loaded.Email = "new@example.org";
			loaded.Save();
			Assert.Equal("new@example.org", (string)UserData.GetEntityByLogin(user.Login).Rows[0]["Email"]);

			// A bare User with only Login and Password set is enough for Authenticate. A wrong
			// hash gives any ReturnValue but 1, and the right one gives 1 with the user's ID in
			// GenericValue.
			User login = new User();
			login.Login = user.Login;
			login.Password = Functions.Hash("wrong");
			Assert.NotEqual(1, login.Authenticate().ReturnValue);
			login.Password = Functions.Hash("secret");
			SPReturn ret = login.Authenticate();
			Ok(ret);
			Assert.Equal(user.UserID, ret.GenericValue);
			// isLogged is expected to be true once Current.User holds the authenticated user
			// loaded by that ID.
			CoondaApplication.Current.User = new User(ret.GenericValue, true);
			Assert.True(CoondaApplication.Current.isLogged());

			Group group = NewGroup("group", "editor");
			// GetUserActiveGroups lists groups with a UserID column. After DeleteUserGroup the
			// group is still listed, but its UserID is DBNull, so the row is located by GroupID
			// rather than by UserID.
			loaded.SetUserGroup(group.GroupID);
			DataRow row = Rows(GroupData.GetUserActiveGroups(user.UserID), "GroupID", group.GroupID).Single();
			Assert.Equal(user.UserID, (int)row["UserID"]);
			loaded.DeleteUserGroup(group.GroupID);
			row = Rows(GroupData.GetUserActiveGroups(user.UserID), "GroupID", group.GroupID).Single();
			Assert.Equal(DBNull.Value, row["UserID"]);

			user.Delete();
			Assert.Empty(UserData.GetEntityFromDB(user.UserID).Rows);
		}

		[Fact]
		public void GroupWithRightsAndPositionsOnPipes()
		{
			Group group = NewGroup("group", "editor");
			Group loaded = new Group(group.GroupID, true);
			loaded.GroupDescription = "changed";
			loaded.Save();
			Assert.Equal("changed", new Group(group.GroupID, true).GroupDescription);

			Pipe pipe = NewPipe("pipe");
			Pipe other = NewPipe("other");
			// Two rights rows are inserted so the later Delete can show that it removes both, not
			// just the loaded one.
			Ok(RightsData.Insert(group.GroupID, pipe.PipeID));
			Ok(RightsData.Insert(group.GroupID, other.PipeID));
			Assert.Equal(2, RightsData.GetRightsForGroup(group.GroupID).Rows.Count);
			// Rights are loaded by group ID plus the pipe ID as a string. A pipe ID with no rights
			// row makes the constructor throw an Exception whose message is Copy Error.
			Rights rights = new Rights(group.GroupID, pipe.PipeID.ToString(), true);
			Assert.Equal(group.GroupTitle, rights.GroupTitle);
			Assert.Equal(pipe.PipeID, rights.PipeID);
			Assert.Equal("Copy Error", Assert.Throws<Exception>(() => new Rights(group.GroupID, "0", true)).Message);
			// RightsData.Delete takes the group alone: all its rights go.
			rights.Delete();
			Assert.Empty(RightsData.GetRightsForGroup(group.GroupID).Rows);

			// A Position is keyed by group, pipe and position name. This one is created with 0,
			// empty strings and false, and its keys are set before Save.
			Position position = new Position(0, "", "", false);
			position.GroupID = group.GroupID;
			position.PipeID = pipe.PipeID;
			position.PositionID = "left";
			position.Save();
			Position stored = new Position(group.GroupID, pipe.PipeID.ToString(), "left", true);
			Assert.Equal(new object[] { group.GroupTitle, pipe.PipeID, "left" }, new object[] { stored.GroupTitle, stored.PipeID, stored.PositionID });
			// Looking up the same group and pipe under another position name throws the same way
			// the Rights lookup does.
			Assert.Equal("Copy Error", Assert.Throws<Exception>(() => new Position(group.GroupID, pipe.PipeID.ToString(), "right", true)).Message);
			// The group's position rows carry both the Position name and the pipe's
			// PipeSystemName.
			DataRow row = (DataRow)Assert.Single(PositionData.GetEntityListForGroup(group.GroupID).Rows);
			Assert.Equal("left", (string)row["Position"]);
			Assert.Equal(pipe.PipeSystemName, (string)row["PipeSystemName"]);
			position.Delete();
			Assert.Empty(PositionData.GetEntityListForGroup(group.GroupID).Rows);

			group.Delete();
			Assert.Empty(GroupData.GetEntityFromDB(group.GroupID).Rows);
		}

		[Fact]
		public void FailedProcedureMakesSaveAndDeleteThrowItsMessage()
		{
			Pipe pipe = NewPipe("pipe");
			// A second unsaved pipe with the same system name makes the procedure fail. Save turns
			// that failure into an Exception whose message contains Duplicate.
			Pipe twin = new Pipe(0, false);
			twin.PipeSystemName = pipe.PipeSystemName;
			twin.PipeDescription = "twin";
			twin.Status = "active";
			Exception ex = Assert.Throws<Exception>(() => twin.Save());
			Assert.Contains("Duplicate", ex.Message);

			pipe.Delete();
			// Deleting an already deleted pipe also fails, with the message Pipe not found.
			ex = Assert.Throws<Exception>(() => pipe.Delete());
			Assert.Equal("Pipe not found", ex.Message);
		}

		[Fact]
		public void ProcedureLeavingItsMessageNullGivesAnEmptyMessage()
		{
			// The random Tag keeps the procedure name distinct for each test instance.
			string name = r.Tag + "_spNoMessage";
			// The procedure sets only oReturnValue and leaves oReturnMessage null. The finally
			// block below drops it even when an assertion fails.
			new SqlCommand("CREATE PROCEDURE " + name + "(OUT oReturnValue INT, OUT oReturnMessage VARCHAR(8000)) SET oReturnValue = 1", r.DB).ExecuteNonQuery();
			try
			{
				// The output parameters match the names and order the procedure declares, and no
				// input parameters are passed.
				ArrayList outParams = new ArrayList { new SqlParameter("@oReturnValue", SqlDbType.Int), new SqlParameter("@oReturnMessage", SqlDbType.VarChar, 8000) };
				SPReturn ret = CoondaApplication.ExecuteProcedure(name, new ArrayList(), outParams);
				// A null message is expected to come back as an empty string rather than null.
				Assert.Equal(new object[] { 1, "" }, new object[] { ret.ReturnValue, ret.ReturnMessage });
			}
			finally
			{
				new SqlCommand("DROP PROCEDURE " + name, r.DB).ExecuteNonQuery();
			}
		}

		[Fact]
		public void HashIsThePasswordTheEngineLoginCompares()
		{
			// the seed user's stored password is the hash of "demo"
			SqlCommand stored = new SqlCommand("SELECT Password FROM us_tUser WHERE Login = 'demo'", r.DB);
			// The stored seed password must equal Functions.Hash("demo") exactly, so Hash produces
			// the same form the database holds.
			Assert.Equal((string)stored.ExecuteScalar(), Functions.Hash("demo"));
		}
	}
}
