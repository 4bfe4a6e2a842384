/*
 * Changing the tree node reloads the first page with no date filter, since PagingX reads
 * TreeViewLog.SelectedValue, and clears the stored filter so later paging also runs without dates.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void TreeViewLog_SelectedNodeChanged(object sender, EventArgs e)
        {
            int count;

            DataTable showDataTable = PagingX("", 0, out count);

            GridViewLog.DataSource = showDataTable;
            GridViewLog.DataBind();

            UpdatePager(count, 0);

            ViewState["getDataTableOfSqlString"] = "";
        }//*TreeViewLog_SelectedNodeChanged
    }//*class
}//*namespace
