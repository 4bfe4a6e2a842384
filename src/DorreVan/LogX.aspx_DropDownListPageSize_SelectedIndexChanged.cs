/*
 * Applies the new page size from the pager list, then rebinds at the current page with the stored
 * filter. A larger page size can shrink the page count, so the selected index is clamped to count
 * - 1; index 5 with a new count of 3 selects index 2.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell pagerRow = GridViewLog.BottomPagerRow.Cells[0];
            GridViewLog.PageSize = Convert.ToInt32((((DropDownList)pagerRow.FindControl("DropDownListPageSize")).SelectedValue));
            DropDownList ddl = (DropDownList)pagerRow.FindControl("DropDownListGo");
            int num = ddl.SelectedIndex;

            int count;
            GridViewLog.DataSource = PagingX((string)ViewState["getDataTableOfSqlString"], num, out count);
            GridViewLog.DataBind();
            UpdatePager(count, (num < count ? num : count - 1));
        }
    }//*class
}//*namespace
