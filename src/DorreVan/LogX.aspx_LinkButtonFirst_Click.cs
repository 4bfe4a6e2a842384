/*
 * Moves to the first page with the stored filter; when the pager already shows index 0, nothing is
 * re-queried and the grid and pager stay as they are.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void LinkButtonFirst_Click(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)GridViewLog.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
            int num = ddl.SelectedIndex;
            if (num != 0)
            {
                int count;
                GridViewLog.DataSource = PagingX((string)ViewState["getDataTableOfSqlString"], 0, out count);
                GridViewLog.DataBind();
                UpdatePager(count, 0);
            }
        }//*LinkButtonFirst_Click
    }//*class
}//*namespace
