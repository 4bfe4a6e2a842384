/*
 * After each bind, forces the bottom pager row visible when it exists, so the pager controls that
 * the other handlers read stay on screen.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void GridViewLog_DataBound(object sender, EventArgs e)
        {
            if (GridViewLog.BottomPagerRow != null)
            {
                GridViewLog.BottomPagerRow.Visible = true;
            }
        }
    }//*class
}//*namespace
