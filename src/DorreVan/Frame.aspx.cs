/*
 * On first load, reads the first row of the staff table returned by Auth and builds the frame page
 * from it: the department title, a navbar of links and the page shown in the main iframe. The
 * links and iframe page depend on the Enabled flag and the numeric AuthValue. Enabled users with
 * AuthValue 1, 2 or 3 get different link sets, and any other value is sent to Login.aspx. Disabled
 * users get only a profile link carrying their AuthValue. The reload button clears the session and
 * returns to Login.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace DorreVan
{
    public class Frame : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected HtmlGenericControl title;
        protected HtmlGenericControl admin;
        protected LinkButton LinkButtonReload;
        protected HtmlGenericControl navbarTitle;
        protected HtmlGenericControl ulNavbar;
        protected HtmlGenericControl iframeMain;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; postbacks such as the reload click skip it and
            // keep what view state restores.
            if (!IsPostBack)
            {
                DataTable dt = new Auth().GetValidatedStaffTable();
                if (dt == null)
                {
                    // With no table the handler stops, so the controls keep their markup defaults.
                    return;
                }

                title.InnerText = dt.Rows[0]["Department"].ToString();
                bool enabled = (bool)dt.Rows[0]["Enabled"];
                // The value is parsed from its string form, so a non-integer AuthValue makes
                // int.Parse throw.
                int authValue = int.Parse(dt.Rows[0]["AuthValue"].ToString());

                // Any query string, e.g. Frame.aspx?x=1, skips the navbar and iframe setup and
                // leaves only the department title set.
                if (ClientQueryString == "")
                {
                    if (enabled)
                    {
                        switch (authValue)
                        {
                            case 1:
                                ulNavbar.InnerHtml = "<li role='separator' class='divider'></li>"
                                                   + "<li><a href='report.aspx'>查询报表</a></li>"
                                                   + "<li role = 'separator' class='divider'></li>"
                                                   + "<li><a href='data.aspx'>用户管理</a></li>";
                                // Level 1 hides the admin element and keeps the markup's page
                                // title.
                                admin.Style.Add("display", "none");
                                iframeMain.Attributes.Add("src", "report.aspx");
                                break;
                            case 2:
                                // Level 2 gets only the profile link, while level 3 below gets the
                                // report, user-management and profile links.
                                ulNavbar.InnerHtml = "<li role = 'separator' class='divider'></li>"
                                                   + "<li><a href='user.aspx'>我的资料</a></li>";
                                iframeMain.Attributes.Add("src", "report.aspx");
                                Page.Title = "查询報表系統";
                                navbarTitle.InnerText = "查询報表系統";
                                break;
                            case 3:
                                ulNavbar.InnerHtml = "<li role = 'separator' class='divider'></li>"
                                                   + "<li><a href='report.aspx'>查询报表</a></li>"
                                                   + "<li role = 'separator' class='divider'></li>"
                                                   + "<li><a href='data.aspx'>用户管理</a></li>"
                                                   + "<li role = 'separator' class='divider'></li>"
                                                   + "<li><a href='user.aspx'>我的资料</a></li>";
                                iframeMain.Attributes.Add("src", "report.aspx");
                                Page.Title = "查询報表系統";
                                navbarTitle.InnerText = "查询報表系統";
                                break;
                            default:
                                // An enabled account with a level outside 1 to 3, e.g. 0 or 4,
                                // leaves for the login page.
                                Response.Redirect("Login.aspx");
                                break;
                        }
                    }
                    else
                    {
                        new Utils().WebMessageBox1(this.Page, "登入成功");
                        // Disabled accounts get a message box, and both the link and the iframe
                        // pass the level as the auth query value, e.g. user.aspx?auth=2.
                        ulNavbar.InnerHtml = "<li role = 'separator' class='divider'></li>"
                                           + "<li><a href='user.aspx?auth=" + authValue + "'>我的资料</a></li>";
                        iframeMain.Attributes.Add("src", "user.aspx?auth=" + authValue);
                        Page.Title = "我的资料";
                        navbarTitle.InnerText = "查询報表系統";
                    }
                }
            }
        }

        protected void LinkButtonReload_Click(object sender, EventArgs e)
        {
            // Clearing the session before redirecting drops whatever the login stored there.
            Session.Clear();
            Response.Redirect("Login.aspx");
        }
    }
}
