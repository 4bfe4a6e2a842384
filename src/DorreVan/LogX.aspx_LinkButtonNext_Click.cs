/*
 * Advances one page with the stored filter while the selected index is below the label's page
 * count minus one. With 3 pages, index 1 loads and selects index 2, and at index 2 a click does
 * nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void LinkButtonNext_Click(object sender, EventArgs e)
        {
            TableCell pagerRow = GridViewLog.BottomPagerRow.Cells[0];
            DropDownList ddl = (DropDownList)pagerRow.FindControl("DropDownListGo");

            int num = ddl.SelectedIndex;

            if (num < (Convert.ToInt32(((Label)pagerRow.FindControl("LabelPageCount")).Text) - 1))
            {
                num++;

                int count;
                GridViewLog.DataSource = PagingX((string)ViewState["getDataTableOfSqlString"], num, out count);
                GridViewLog.DataBind();
                UpdatePager(count, num);
            }
        }//*LinkButtonNext_Click
    }//*class
}//*namespace
