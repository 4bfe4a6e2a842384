/*
 * Builds a date-range filter from the two date inputs and shows its first page; the filter is
 * saved in view state so the paging handlers and the export reapply it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void ButtonQuery_Click(object sender, EventArgs e)
        {
            // An empty start or end date stops the query with a message and leaves the previous
            // filter in place.
            if (dateTime1.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, "请指定开始日期！");
                return;
            }

            if (dateTime2.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, "请指定结束日期！");
                return;
            }

            string[] sql = new string[5];
            sql[0] = LookupString(9910);
            // Quotes are doubled in both dates before they are joined between the looked-up
            // fragments into one condition string.
            sql[1] = dateTime1.Value.Replace("'", "''");
            sql[2] = LookupString(9944);
            sql[3] = dateTime2.Value.Replace("'", "''");
            sql[4] = LookupString(228);

            string getDataTableOfSqlString = string.Concat(sql);

            int count;
            GridViewLog.DataSource = PagingX(getDataTableOfSqlString, 0, out count);
            GridViewLog.DataBind();
            UpdatePager(count, 0);

            // Saved after the bind, so later page changes keep this date range.
            ViewState["getDataTableOfSqlString"] = getDataTableOfSqlString;
        }//*ButtonQuery_Click
    }//*class
}//*namespace
