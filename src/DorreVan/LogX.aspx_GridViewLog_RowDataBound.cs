/*
 * Colours cell 7 of each data row red when its text does not contain the Email value from view
 * state; header, footer and pager rows are skipped.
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
        protected void GridViewLog_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }
            if (!e.Row.Cells[7].Text.Contains((string)ViewState["Email"]))
            {
                e.Row.Cells[7].ForeColor = System.Drawing.Color.Red;
            }
        }
    }//*class
}//*namespace
