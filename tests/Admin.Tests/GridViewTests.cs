/*
 * Checks CoondaGridView's paging and style defaults right after construction. It then sets
 * PageSize to 10, attaches a Page and calls OnInit through reflection, and expects PageSize to be
 * back at 500.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using sk.dordelix.coonda.Controls.Default;
using Xunit;

namespace Admin.Tests
{
	public class GridViewTests
	{
		[Fact]
		public void GridViewAppliesItsDefaultsAtConstructionAndInit()
		{
			CoondaGridView grid = new CoondaGridView();
			Assert.Equal(500, grid.PageSize);
			Assert.Equal("#E2DED6", grid.FooterStyle.BackColor.Name);
			Assert.True(grid.HeaderStyle.Font.Bold);
			Assert.Equal(HorizontalAlign.Center, grid.RowStyle.HorizontalAlign);
			grid.Page = new Page();
			grid.PageSize = 10;
			typeof(Control).GetMethod("OnInit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { EventArgs.Empty });
			Assert.Equal(500, grid.PageSize);
		}
	}
}
