/*
 * Saves the value typed in textLoginAddr, then refreshes the grid at the current page and updates
 * the dialog's icon and tip. When the trial license is activated, license checks run first and can
 * stop the handler before anything is saved. It returns if the last check time differs from the
 * looked-up date and lies at least a whole day in the past. It also returns if the row count from
 * a query exceeds the limit for the edition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void ButtonSetLoginAddrOk_Click(object sender, EventArgs e)
        {
            if (TrialLicensing.LicenseState.Activated())
            {
                if (TrialLicensing.LicenseState.LastCheck() != DateTime.Parse(LookupString(2960)))
                {
                    TimeSpan remaining = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
                    // TimeSpan.Days truncates toward zero, so a last check 36 hours ago gives -1
                    // and stops here, while 12 hours ago gives 0 and passes.
                    if (remaining.Days < 0)
                    {
                        return;
                    }
                }

                int rowCount = ((DataSet)new Data().Inquiry(LookupString(3000))).Tables[0].Rows.Count;
                string edition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);

                // The edition at settings index 5 picks the limit: over 299 rows stops one edition
                // and over 599 the other; other editions have no limit here.
                if (edition == LookupString(3044))
                {
                    if (rowCount > 299)
                    {
                        return;
                    }
                }
                else if (edition == LookupString(3058))
                {
                    if (rowCount > 599)
                    {
                        return;
                    }
                }
            }

            //更新工号
            new Data().Edit(LookupString(10000) + textLoginAddr.Value.Replace("'", "''") + LookupString(10068));

            // Updating Email before the rebind makes RowDataBound mark cells against the new
            // value.
            ViewState["Email"] = textLoginAddr.Value;

            int pageIndex = 0;
            if (GridViewLog.BottomPagerRow != null)
            {
                pageIndex = ((DropDownList)GridViewLog.BottomPagerRow.Cells[0].FindControl("DropDownListGo")).SelectedIndex;
            }

            int count;
            GridViewLog.DataSource = PagingX((string)ViewState["getDataTableOfSqlString"], pageIndex, out count);

            //刷新表格
            GridViewLog.DataBind();

            // The page index is clamped to count - 1 when it is not below count, so index 4 with 3
            // pages selects index 2.
            UpdatePager(count, pageIndex < count ? pageIndex : count - 1);

            // Dialog feedback after saving: icon source, tip text, an attribute and the message
            // colour.
            setLoginAddrCheck.Src = LookupString(5816);
            setLoginAddrTips.InnerText = LookupString(10100);
            setLoginAddrMessage.Attributes.Add(LookupString(10126), LookupString(10140));
            setLoginAddrMessage.Style.Add("color", "#7F9FBF");
        }//*ButtonSetLoginAddrOk_Click
    }//*class
}//*namespace
