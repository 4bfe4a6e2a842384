/*
 * Jumps to the page chosen in the pager list: its zero-based SelectedIndex is passed to PagingX
 * with the stored filter, and the pager is rebuilt from the returned count.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)GridViewLog.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
            int num = ddl.SelectedIndex;
            int count;
            GridViewLog.DataSource = PagingX((string)ViewState["getDataTableOfSqlString"], num, out count);
            GridViewLog.DataBind();
            UpdatePager(count, num);
        }
    }//*class
}//*namespace
