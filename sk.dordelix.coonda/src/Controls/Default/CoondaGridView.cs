/*
 * A GridView subclass with a fixed look. LoadDefaults fills the footer, row, pager, header and
 * alternating-row styles and sets the page size. It runs once from the constructor and again from
 * the Init handler that the constructor wires up, so each instance starts with these values and
 * gets them again when Init fires.
 */
using System;

namespace sk.dordelix.coonda.Controls.Default
{
  public class CoondaGridView: System.Web.UI.WebControls.GridView
  {
    public CoondaGridView()
    {
      // The handler is attached to this instance's own Init event, so no hosting page has to wire
      // it up.
      this.Init += new EventHandler(CoondaGridView_Init);
      LoadDefaults();
    }

    void CoondaGridView_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
    {
      
    }

    void CoondaGridView_Init(object sender, EventArgs e)
    {
      // Applies the same values again at Init, so any of these style properties set on the
      // instance between construction and Init are replaced.
      LoadDefaults();
    }

    void LoadDefaults()
    {
      FooterStyle.BackColor = System.Drawing.Color.FromName("#5D7B9D");
      FooterStyle.ForeColor = System.Drawing.Color.FromName("White");
      FooterStyle.Font.Bold = true;
      RowStyle.BackColor = System.Drawing.Color.FromName("#F7F6F3");
      RowStyle.ForeColor = System.Drawing.Color.FromName("#333333");
      RowStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
      PagerStyle.BackColor = System.Drawing.Color.FromName("#284775");
      PagerStyle.ForeColor = System.Drawing.Color.FromName("White");
      PagerStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;

      FooterStyle.BackColor = System.Drawing.Color.FromName("#E2DED6");
      FooterStyle.ForeColor = System.Drawing.Color.FromName("#333333");
      FooterStyle.Font.Bold = true;
      HeaderStyle.BackColor = System.Drawing.Color.FromName("#5D7B9D");
      HeaderStyle.ForeColor = System.Drawing.Color.FromName("White");
      HeaderStyle.Font.Bold = true;
      HeaderStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
      AlternatingRowStyle.BackColor = System.Drawing.Color.FromName("White");
      AlternatingRowStyle.ForeColor = System.Drawing.Color.FromName("#284775");
      AlternatingRowStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
      
      // Each page shows up to 500 rows. PageSize only matters when AllowPaging is true.
      PageSize = 500;

      
    }
  }
}
