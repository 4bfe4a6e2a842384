/*
 * Jumps to the last log page. It reads the current index and the page count from the pager
 * controls. It reloads and rebinds only when the grid is not already on the last page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void LinkButtonLast_Click(object sender, EventArgs e)
        {
            TableCell pagerRow = GridViewLog.BottomPagerRow.Cells[0];

            DropDownList ddl = (DropDownList)pagerRow.FindControl("DropDownListGo");

            int pageIndex = ddl.SelectedIndex;
            int pageCount = Convert.ToInt32(((Label)pagerRow.FindControl("LabelPageCount")).Text);

            // With a page count of 5 and index 2, page 4 is loaded, while at index 4 nothing
            // happens.
            if (pageIndex != pageCount - 1)
            {
                int count;
                GridViewLog.DataSource = PagingX((string)ViewState["getDataTableOfSqlString"], pageCount - 1, out count);
                GridViewLog.DataBind();
                UpdatePager(count, count - 1);
            }
        }//*LinkButtonLast_Click
    }//*class
}//*namespace
