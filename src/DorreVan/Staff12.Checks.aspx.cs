using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace DorreVan
{
    public partial class Staff12 : System.Web.UI.Page
    {
        #region Load Method
        private void PopulateRowDropDowns(int pageCount, int pageIndex)
        {
            GridViewRow pagerRow = GridViewStaff.BottomPagerRow;
            if (pagerRow == null) return;

            TableCell pagerCell = pagerRow.Cells[0];

            DropDownList ddlPageSize = (DropDownList)pagerCell.FindControl(GetLocalizedText(3982));
            ddlPageSize.SelectedValue = GridViewStaff.PageSize.ToString(CultureInfo.InvariantCulture);

            Label lblPageCount = (Label)pagerCell.FindControl(GetLocalizedText(10252));
            lblPageCount.Text = pageCount.ToString(CultureInfo.InvariantCulture);

            DropDownList ddlPage = (DropDownList)pagerCell.FindControl(GetLocalizedText(3950));

            for (int i = 0; i < pageCount; i++)
            {
                int numberI = i + 1;

                ListItem TheList = new ListItem(numberI.ToString(CultureInfo.InvariantCulture));

                ddlPage.Items.Add(TheList);
            }

            ddlPage.SelectedIndex = pageIndex;
        }

        private Boolean CheckRootNodeExists(string Val)
        {
            if (Val == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15970));
                return false;
            }

            string SQL = GetLocalizedText(14358) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15990));
                return false;
            }

            return true;
        }

        private Boolean CheckChildNodeExists(string Val)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16026) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16104));
                return false;
            }

            return true;
        }

        private Boolean CheckEditNodeExists(string Val)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16138) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16214));
                return false;
            }

            return true;
        }

        private Boolean ValidateNodeRename(string Val, string CN)
        {
            if (Val == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15970));
                return false;
            }

            string SQL = GetLocalizedText(14358) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16282));
                return false;
            }

            return true;
        }

        private Boolean ValidateNodeMove(string Val, string CN)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16026) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16322));
                return false;
            }

            return true;
        }

        private Boolean ValidateNodeInsert(string Val, string CN)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16138) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16358));
                return false;
            }

            return true;
        }

        private Boolean UpdateAddNodeFeedback(string Val)
        {
            if (Val == "")
            {
                addRootNodeCheck.Src = GetLocalizedText(16406);
                addRootNodeTips.InnerText = GetLocalizedText(16442);
                addRootNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addRootNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));

                addChildNodeCheck.Src = GetLocalizedText(16406);
                addChildNodeTips.InnerText = GetLocalizedText(16442);
                addChildNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addChildNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            string SQL = GetLocalizedText(14232) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                addRootNodeCheck.Src = GetLocalizedText(16406);
                addRootNodeTips.InnerText = GetLocalizedText(16504);
                addRootNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addRootNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));

                addChildNodeCheck.Src = GetLocalizedText(16406);
                addChildNodeTips.InnerText = GetLocalizedText(16504);
                addChildNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addChildNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            return true;
        }

        private Boolean UpdateEditNodeFeedback(string Val, string CN)
        {
            if (Val == "")
            {
                editNodeCheck.Src = GetLocalizedText(16406);
                editNodeTips.InnerText = GetLocalizedText(16442);
                editNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                editNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            string SQL = GetLocalizedText(14232) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                editNodeCheck.Src = GetLocalizedText(16406);
                editNodeTips.InnerText = GetLocalizedText(16542);
                editNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                editNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            return true;
        }

        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region Helpers
        internal static string GetLocalizedText(int id)
        {
            return (string)ResourceStrings.StringTable.GetString(id);
        }

        internal static bool IsTimeAvailable()
        {
            return TrialLicensing.LicenseState.Activated();
        }

        internal static DateTime GetProviderDate()
        {
            return TrialLicensing.LicenseState.LastCheck();
        }

        internal static object GetProviderValue()
        {
            return TrialLicensing.LicenseState.Settings();
        }

        internal static object GetSortedListByIndex(object list, int index)
        {
            return ((System.Collections.SortedList)list).GetByIndex(index);
        }

        internal static bool AreDatesDifferent(DateTime left, DateTime right)
        {
            return left != right;
        }

        internal static TimeSpan GetDateDifference(DateTime left, DateTime right)
        {
            return left - right;
        }

        internal static DateTime ParseDateTime(object text)
        {
            return DateTime.Parse((string)text);
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }
        #endregion
    }
}
