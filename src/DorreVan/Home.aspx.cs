/*
 * On first load, reads AuthValue from the first row of Auth's staff table and writes a fixed text
 * to the response for every level except 1, so level 1 sees only the page markup.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace DorreVan
{
    public class Home : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                DataTable dt = new Auth().GetValidatedStaffTable();
                if (dt == null)
                {
                    // A null table ends the handler with nothing written.
                    return;
                }

                int authValue = int.Parse(dt.Rows[0]["AuthValue"].ToString());

                if (authValue != 1)
                {
                    Response.Write("管理人员首页");
                }
            }
        }
    }
}
