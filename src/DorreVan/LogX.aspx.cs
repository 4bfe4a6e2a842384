/*
 * Sets up a log grid page for a validated staff member on first load. The static constructor
 * checks the page's license before the type is used. Page_Load takes the first row of the staff
 * table and compares one of its values with the query string. On a match it shows or hides the
 * login-address button, keeps the staff table and an email value in ViewState, binds page 0 of the
 * log, and fills the pager. The handlers in the other files later read these ViewState entries.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

namespace DorreVan
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.StaffLicenseProvider))]
    public partial class LogX : System.Web.UI.Page
    {
        /// <summary>
        /// Runs once, before the type is first used; LicenseManager.Validate throws a
        /// LicenseException if the provider grants no license.
        /// </summary>
        static LogX()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(LogX));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding happens only on the first request, and postbacks rely on ViewState.
            if (IsPostBack)
            {
                return;
            }

            DataTable dt = new Auth().GetValidatedStaffTable();
            // With no staff table the page renders with nothing bound.
            if (dt == null)
            {
                return;
            }

            // The value must equal the raw query string: for LogX.aspx?abc, ClientQueryString is
            // "abc".
            string level = dt.Rows[0][LookupString(2902)].ToString();
            if (level != ClientQueryString)
            {
                Response.Write(LookupString(264));
                return;
            }
            ButtonSetLoginAddr.Visible = level == LookupString(4926);

            ViewState[LookupString(9750)] = dt;
            ViewState["Email"] = (string)new Data().Inquiry(LookupString(9806)).Tables[0].Rows[0]["cDefine30"];

            int count;
            // The out count from PagingX is used as the page count for the pager.
            GridViewLog.DataSource = PagingX("", 0, out count);
            GridViewLog.DataBind();
            UpdatePager(count, 0);

            // An empty filter string, which the export and paging handlers pass back to PagingX.
            ViewState["getDataTableOfSqlString"] = "";
        }//*Page_Load

        private void UpdatePager(int pageCount, int pageIndex)
        {
            // Without a rendered bottom pager row there are no pager controls to fill.
            if (GridViewLog.BottomPagerRow == null)
            {
                return;
            }

            TableCell pagerRow = GridViewLog.BottomPagerRow.Cells[0];

            DropDownList ddlPageSize = (DropDownList)pagerRow.FindControl("DropDownListPageSize");
            ddlPageSize.SelectedValue = GridViewLog.PageSize.ToString(CultureInfo.InvariantCulture);

            Label labelPageCount = (Label)pagerRow.FindControl("LabelPageCount");
            labelPageCount.Text = pageCount.ToString(CultureInfo.InvariantCulture);

            DropDownList ddlGo = (DropDownList)pagerRow.FindControl("DropDownListGo");
            // Item text is 1-based, so pageCount 3 gives "1","2","3", and pageIndex 2 selects "3".
            for (int i = 0; i < pageCount; i++)
            {
                ddlGo.Items.Add(new ListItem((i + 1).ToString(CultureInfo.InvariantCulture)));
            }
            ddlGo.SelectedIndex = pageIndex;
        }//*UpdatePager

        private static string LookupString(int id)
        {
            return (string)ResourceStrings.StringTable.GetString(id);
        }//*LookupString
    }//*class
}//*namespace
