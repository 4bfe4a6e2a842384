/*
 * Shows the signed-in staff member their own wage rows for a chosen wage template, and lets them
 * page through, filter by month range, export, open a row's detail and edit their contact details.
 * Page_Load checks the staff table from Auth against the page's query string and keeps it in
 * ViewState["dtUser"]; every later handler reads row 0 of it. All grid data comes through
 * QueryWagePage, which always adds a filter on that user's IdentityX, and SetupPager then refills
 * the pager controls. ViewState["dtWage"] holds the current date condition so that paging, export
 * and page-size changes re-run the same filter. ViewState["StaffIdentityX"] holds the selected
 * template text that RowCreated uses to reshape the columns.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TrialLicensing;

namespace DorreVan
{
    /// <summary>
    /// Each use of the class is checked against StaffLicenseProvider through the static constructor
    /// below.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
    public class View23 : System.Web.UI.Page
    {
        /// <summary>
        /// Server controls bound from the markup; only the ones driven from code behind need to
        /// match the ids used here and in FindControl calls.
        /// </summary>
        protected HtmlForm form1;
        protected UpdatePanel UpdatePanelMain;
        protected HtmlGenericControl spanIdentityX;
        protected HtmlGenericControl spanUserName;
        protected HtmlGenericControl spanDepartment;
        protected HtmlGenericControl spanTel;
        protected HtmlGenericControl spanMobile;
        protected HtmlGenericControl spanEmail;
        protected Button ButtonModify;
        protected DropDownList DropDownListTemplate;
        /// <summary>
        /// Start and end month inputs; ButtonQuery reads the year from the first four characters
        /// and the month from the two characters at offset 5, so values shaped like yyyy-MM are
        /// expected.
        /// </summary>
        protected HtmlInputText dateTime1;
        protected HtmlInputText dateTime2;
        protected Button ButtonQuery;
        protected Button ButtonExportWisTb;
        /// <summary>
        /// Its pager row holds DropDownListGo, DropDownListPageSize and LabelPageCount, which every
        /// paging handler looks up by id.
        /// </summary>
        protected GridView GridViewWisTb;
        protected Panel PanelEditUserInfoModal;
        protected UpdatePanel UpdatePanelEditUserInfo1;
        protected HtmlGenericControl editUserInfoTable;
        protected HtmlInputText txtIdentityX;
        protected HtmlInputText txtUserName;
        protected HtmlInputText txtDepartment;
        protected HtmlInputText txtTel;
        protected HtmlInputText txtMobile;
        protected HtmlInputText txtEmail;
        protected UpdatePanel UpdatePanelEditUserInfo2;
        protected HtmlGenericControl editUserInfoMessage;
        protected HtmlImage editUserInfoCheck;
        protected HtmlGenericControl editUserInfoTips;
        protected UpdatePanel UpdatePanelEditUserInfo3;
        protected Button ButtonEditUserInfoOk;
        protected Panel PanelDetailWageModal;
        protected UpdatePanel UpdatePanelDetailWage1;
        protected HtmlGenericControl detailWageTable;
        protected UpdatePanel UpdatePanelDetailWage2;

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws LicenseException
        /// when no valid license is granted, so the page cannot be served then.
        /// </summary>
        static View23()
        {
            LicenseManager.Validate(typeof(View23));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // All setup happens only on the first request; postbacks rely on ViewState and the
            // handlers.
            if (this.IsPostBack)
            {
                return;
            }

            DataTable dtUser = new Auth().GetValidatedStaffTable();
            // With no validated staff table the page renders with its controls left empty.
            if (dtUser == null)
            {
                return;
            }

            // The query string stored with the validated staff row must equal the one of this
            // request, otherwise only the error text is written and nothing is loaded.
            string ClientQueryString = dtUser.Rows[0]["ClientQueryString"].ToString();
            if (ClientQueryString != this.ClientQueryString)
            {
                this.Response.Write("授权异常");
                return;
            }
            this.ViewState["dtUser"] = dtUser;

            ShowUserInfo();
            // Must run before the next line and QueryWagePage, since both read the selected
            // template item.
            LoadTemplates();
            this.ViewState["StaffIdentityX"] = DropDownListTemplate.SelectedItem.Text;

            int TotalCount;
            // An empty condition means no date filter; QueryWagePage still limits rows to this
            // user.
            GridViewWisTb.DataSource = QueryWagePage("", 0, out TotalCount);
            GridViewWisTb.DataBind();
            SetupPager(TotalCount, 0);
            // An empty string in ViewState["dtWage"] is the marker for "no date filter" read back
            // by the paging and export handlers.
            this.ViewState["dtWage"] = "";
        }

        /// <summary>
        /// Changing the template switches both the wage table queried and the column layout, so the
        /// date filter is dropped and paging restarts at the first page.
        /// </summary>
        protected void DropDownListTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewState["StaffIdentityX"] = DropDownListTemplate.SelectedItem.Text;
            int TotalCount;
            GridViewWisTb.DataSource = QueryWagePage("", 0, out TotalCount);
            GridViewWisTb.DataBind();
            SetupPager(TotalCount, 0);
            this.ViewState["dtWage"] = "";
        }

        /// <summary>
        /// Fills the edit dialog from the cached user row and hides any message left from a
        /// previous save; the String casts throw if a column holds DBNull.
        /// </summary>
        protected void ButtonModify_Click(object sender, EventArgs e)
        {
            DataRow drInfo = ((DataTable)this.ViewState["dtUser"]).Rows[0];
            txtIdentityX.Value = (String)drInfo["IdentityX"];
            txtUserName.Value = (String)drInfo["UserName"];
            txtDepartment.Value = (String)drInfo["Department"];
            txtTel.Value = (String)drInfo["Tel"];
            txtMobile.Value = (String)drInfo["Mobile"];
            txtEmail.Value = (String)drInfo["Email"];

            editUserInfoTable.Style.Add("display", "");
            editUserInfoMessage.Style.Add("display", "none");
            UpdatePanelEditUserInfo1.Update();
        }

        /// <summary>
        /// Saves user name, phone, mobile and email; department and IdentityX are shown in the
        /// dialog but not written back.
        /// </summary>
        protected void ButtonEditUserInfoOk_Click(object sender, EventArgs e)
        {
            string Tels;
            string Mobiles;
            string Emails;
            string UserName;

            DataRow drInfo = ((DataTable)this.ViewState["dtUser"]).Rows[0];
            string staffKey = drInfo["Id"].ToString();

            Mobiles = txtMobile.Value;
            // Mobile is checked before email; on a clash the check method has already shown the
            // error, so this handler just stops.
            if (CheckMobile(Mobiles, staffKey) == false)
            {
                return;
            }

            Emails = txtEmail.Value;
            if (CheckEmail(Emails, staffKey) == false)
            {
                return;
            }

            UserName = txtUserName.Value;
            Tels = txtTel.Value;

            string[] cmds = new string[10];
            cmds[0] = "update Staff set UserName='";
            cmds[1] = EscapeSql(UserName);
            cmds[2] = "',Tel='";
            cmds[3] = EscapeSql(Tels);
            cmds[4] = "',Mobile='";
            cmds[5] = EscapeSql(Mobiles);
            cmds[6] = "',Email='";
            cmds[7] = EscapeSql(Emails);
            cmds[8] = "' where Id = ";
            cmds[9] = staffKey;

            Data db = new Data();
            // Values are quoted through EscapeSql; the key comes from the cached row's Id.
            db.Edit(string.Concat(cmds));
            // The cached row lives in ViewState, so updating it here makes the next ButtonModify
            // show the saved values without re-reading the database.
            drInfo["UserName"] = UserName;
            drInfo["Tel"] = Tels;
            drInfo["Mobile"] = Mobiles;
            drInfo["Email"] = Emails;

            spanUserName.InnerText = UserName;
            spanTel.InnerText = Tels;
            spanMobile.InnerText = Mobiles;
            spanEmail.InnerText = Emails;

            // Turns the dialog message into a success notice with an empty tip text.
            this.editUserInfoCheck.Src = "Images/Finish.png";
            this.editUserInfoTips.InnerText = "";
            this.editUserInfoMessage.Attributes.Add("class", "alert alert-success");
            this.editUserInfoMessage.Style.Add("display", "");
        }

        /// <summary>
        /// Returns true for an empty entry or when no other staff row (Id differs from staffKey)
        /// holds the same mobile; otherwise shows the danger message and returns false.
        /// </summary>
        bool CheckMobile(string newEntry, string staffKey)
        {
            String mobileExists;
            if (newEntry == "")
            {
                return true;
            }
            mobileExists = "select Mobile from Staff where Mobile = '" + EscapeSql(newEntry) + "' and Id <> " + staffKey;
            Data db = new Data();
            if (db.Inquiry(mobileExists).Tables[0].Rows.Count == 0)
            {
                return true;
            }
            this.editUserInfoCheck.Src = "Images/Check0.png";
            this.editUserInfoTips.InnerText = "该 手机号码 已经存在!";
            this.editUserInfoMessage.Attributes.Add("class", "alert alert-danger");
            this.editUserInfoMessage.Style.Add("display", "");
            return false;
        }

        /// <summary>
        /// Same rule as CheckMobile applied to the Email column: empty passes, a match on any other
        /// staff Id fails and shows the error.
        /// </summary>
        bool CheckEmail(string newEntry, string staffKey)
        {
            string EmailExists;
            if (newEntry == "")
            {
                return true;
            }
            EmailExists = "select Email from Staff where Email = '" + EscapeSql(newEntry) + "' and Id <> " + staffKey;
            Data db = new Data();
            if (db.Inquiry(EmailExists).Tables[0].Rows.Count == 0)
            {
                return true;
            }
            this.editUserInfoCheck.Src = "Images/Check0.png";
            this.editUserInfoTips.InnerText = "该 电子邮箱 已经存在!";
            this.editUserInfoMessage.Attributes.Add("class", "alert alert-danger");
            this.editUserInfoMessage.Style.Add("display", "");
            return false;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. Null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        protected void ButtonQuery_Click(object sender, EventArgs e)
        {
            String year1, month1, year2, month2, condition;
            String[] tmps;

            // Both dates are required; a missing one shows a message box through the main update
            // panel and leaves the grid as it is.
            if (dateTime1.Value == "")
            {
                new Utils().WebMessageBox2(UpdatePanelMain, "请输入 起始日期 !");
                return;
            }

            if (dateTime2.Value == "")
            {
                new Utils().WebMessageBox2(UpdatePanelMain, "请输入 截至日期 !");
                return;
            }

            // Substring throws when a value is shorter than seven characters.
            year1 = EscapeSql(dateTime1.Value.Substring(0, 4));
            month1 = EscapeSql(dateTime1.Value.Substring(5, 2));
            year2 = EscapeSql(dateTime2.Value.Substring(0, 4));
            month2 = EscapeSql(dateTime2.Value.Substring(5, 2));

            // Builds the text (Year > y1 or (Year = y1 and Month >= m1)) and (Year < y2 or (Year =
            // y2 and Month <= m2)), comparing quoted values, so a row passes when its year and
            // month lie between the two bounds inclusive.
            tmps = new string[13];
            tmps[0] = "([Year] > '";
            tmps[1] = year1;
            tmps[2] = "' or ([Year] = '";
            tmps[3] = year1;
            tmps[4] = "' and [Month] >= '";
            tmps[5] = month1;
            tmps[6] = "')) and ([Year] < '";
            tmps[7] = year2;
            tmps[8] = "' or ([Year] = '";
            tmps[9] = year2;
            tmps[10] = "' and [Month] <= '";
            tmps[11] = month2;
            tmps[12] = "'))";

            condition = String.Concat(tmps);

            int TotalCount;
            DataTable dt = QueryWagePage(condition, 0, out TotalCount);

            GridViewWisTb.DataSource = dt;
            GridViewWisTb.DataBind();
            SetupPager(TotalCount, 0);
            // Kept so later paging and export repeat this filter.
            this.ViewState["dtWage"] = condition;
        }

        /// <summary>
        /// Exports the checked rows of the current page; the page is queried again with the saved
        /// condition because the grid's DataSource is not kept across postbacks.
        /// </summary>
        protected void ButtonExportWisTb_Click(object sender, EventArgs e)
        {
            DataTable dtWage;
            DataTable dt2ex;
            int p1;
            CheckBox cb;
            bool flag;

            // No pager row means no bound result, so there is nothing to export.
            if (GridViewWisTb.BottomPagerRow == null)
            {
                new Utils().WebMessageBox2(UpdatePanelMain, "没有任何查询结果 !");
                return;
            }

            flag = false;
            // The selected index of DropDownListGo is the zero-based current page.
            p1 = ((DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl("DropDownListGo")).SelectedIndex;
            int TotalCount;
            dtWage = QueryWagePage((string)this.ViewState["dtWage"], p1, out TotalCount);
            dt2ex = dtWage.Clone();
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                cb = (CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl("CheckBoxSelect");
                if (cb.Checked)
                {
                    flag = true;
                    // Each checked grid row is matched to the re-queried table by its DataKey Id;
                    // Select returns an array and the first match is copied into the export table,
                    // which has the same columns.
                    dt2ex.ImportRow(dtWage.Select("Id = " + GridViewWisTb.DataKeys[i]["Id"])[0]);
                }
            }

            // Rows exist but none are checked, which shows the same message as an empty result.
            if (!flag)
            {
                new Utils().WebMessageBox2(UpdatePanelMain, "没有任何查询结果 !");
                return;
            }

            // Drops the first two columns, removing index 1 before index 0 so index 0 still names
            // the original first column.
            dt2ex.Columns.RemoveAt(1);
            dt2ex.Columns.RemoveAt(0);
            new Data().DataTable2Excel(dt2ex, @"示例单位每月考勤异常汇总表");
        }

        /// <summary>
        /// Copies the header checkbox state onto every row checkbox of the current page.
        /// </summary>
        protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkAll = (CheckBox)GridViewWisTb.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll");
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                ((CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl("CheckBoxSelect")).Checked = chkAll.Checked;
            }
        }

        /// <summary>
        /// The header checkbox ends up checked only when every row checkbox is checked; with no
        /// rows the flag stays true.
        /// </summary>
        protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkAll = (CheckBox)GridViewWisTb.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll");
            CheckBox chk;
            bool flag = true;
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                chk = (CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl("CheckBoxSelect");
                flag = flag && chk.Checked;
            }
            chkAll.Checked = flag;
        }

        /// <summary>
        /// Re-queries page 0 only when the current page is not already the first.
        /// </summary>
        protected void LinkButtonFirst_Click(object sender, EventArgs e)
        {
            int intCurPage;
            DataTable dt;
            DropDownList ddl = (DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
            intCurPage = ddl.SelectedIndex;

            if (intCurPage != 0)
            {
                int TotalCount;
                dt = QueryWagePage((string)this.ViewState["dtWage"], 0, out TotalCount);
                GridViewWisTb.DataSource = dt;
                GridViewWisTb.DataBind();
                SetupPager(TotalCount, 0);
            }
        }

        /// <summary>
        /// Steps back one page; on the first page nothing happens.
        /// </summary>
        protected void LinkButtonPrev_Click(object sender, EventArgs e)
        {
            int intCurPage;
            DataTable dt;
            DropDownList ddl = (DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
            intCurPage = ddl.SelectedIndex;

            if (intCurPage > 0)
            {
                int TotalCount;
                dt = QueryWagePage((string)this.ViewState["dtWage"], --intCurPage, out TotalCount);

                GridViewWisTb.DataSource = dt;
                GridViewWisTb.DataBind();
                SetupPager(TotalCount, intCurPage);
            }
        }

        /// <summary>
        /// The page count is read back from LabelPageCount, which SetupPager filled, and the move
        /// happens only when the current page is not the last.
        /// </summary>
        protected void LinkButtonNext_Click(object sender, EventArgs e)
        {
            TableCell tc = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList ddl = (DropDownList)tc.FindControl("DropDownListGo");
            int intCurPage = ddl.SelectedIndex;
            Label lblPageCount = (Label)tc.FindControl("LabelPageCount");

            int intPageCount = Int32.Parse(lblPageCount.Text);

            if (intCurPage < intPageCount - 1)
            {
                intCurPage++;

                // The query's count output replaces intPageCount so the pager is rebuilt with the
                // latest value.
                DataTable dt = QueryWagePage((string)this.ViewState["dtWage"], intCurPage, out intPageCount);

                GridViewWisTb.DataSource = dt;
                GridViewWisTb.DataBind();
                SetupPager(intPageCount, intCurPage);
            }
        }

        /// <summary>
        /// Jumps to the last page unless already on it; for a count of 5 it queries index 4.
        /// </summary>
        protected void LinkButtonLast_Click(object sender, EventArgs e)
        {
            TableCell tc = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList ddl = (DropDownList)tc.FindControl("DropDownListGo");
            int intCurPage = ddl.SelectedIndex;
            Label lblPageCount = (Label)tc.FindControl("LabelPageCount");

            int intPageCount = Int32.Parse(lblPageCount.Text);

            if (intCurPage != intPageCount - 1)
            {
                // The out argument overwrites intPageCount, so the next lines index from the count
                // returned by this query.
                DataTable dt = QueryWagePage((string)this.ViewState["dtWage"], intPageCount - 1, out intPageCount);

                GridViewWisTb.DataSource = dt;
                GridViewWisTb.DataBind();
                SetupPager(intPageCount, intPageCount - 1);
            }
        }

        protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataTable dt;
            DropDownList ddl = (DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
            int intCurPage = ddl.SelectedIndex;
            int TotalCount;
            dt = QueryWagePage((string)this.ViewState["dtWage"], intCurPage, out TotalCount);

            GridViewWisTb.DataSource = dt;
            GridViewWisTb.DataBind();
            SetupPager(TotalCount, intCurPage);
        }

        /// <summary>
        /// Applies the new page size, then reloads at the same page index using the count computed
        /// for the new size.
        /// </summary>
        protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell tc = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList ddlPageSize = (DropDownList)tc.FindControl("DropDownListPageSize");

            GridViewWisTb.PageSize = int.Parse(ddlPageSize.SelectedValue);

            DropDownList ddl = (DropDownList)tc.FindControl("DropDownListGo");
            int intCurPage = ddl.SelectedIndex;

            int TotalCount;
            DataTable dt = QueryWagePage((string)this.ViewState["dtWage"], intCurPage, out TotalCount);

            GridViewWisTb.DataSource = dt;
            GridViewWisTb.DataBind();
            // Clamps the selected page into the new range; for example index 4 with a new count of
            // 3 selects index 2.
            SetupPager(TotalCount, intCurPage < TotalCount ? intCurPage : TotalCount - 1);
        }

        /// <summary>
        /// Reshapes every non-pager row to the selected template: hidden template columns are
        /// dropped and fixed columns hidden, and the header can be replaced by stored multi-row
        /// HTML.
        /// </summary>
        protected void GridViewWisTb_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.Pager)
            {
                return;
            }

            string template = (string)this.ViewState["StaffIdentityX"];

            // 去掉隐藏字段
            int[] DisplayNoneIndexs = new Utils().GetDisplayNoneIndexArray(template);
            // Walks the index array from its end, so when its indexes ascend each removal leaves
            // the positions of the ones still to remove unchanged; template indexes are offset by
            // 9 grid cells.
            for (int i = DisplayNoneIndexs.Length - 1; i >= 0; i--)
            {
                e.Row.Cells.RemoveAt(DisplayNoneIndexs[i] + 9);
            }

            // Removal happens before hiding, so cells 2 to 5 here are the cells at positions 2, 4,
            // 5 and 6 before the removal.
            e.Row.Cells.RemoveAt(3);
            e.Row.Cells[2].Visible = false;
            e.Row.Cells[3].Visible = false;
            e.Row.Cells[4].Visible = false;
            e.Row.Cells[5].Visible = false;

            if (e.Row.RowType != DataControlRowType.Header)
            {
                return;
            }

            // Rows[0] requires a WageTemplate row for the template; an empty HeaderHtml keeps the
            // ordinary one-line header.
            string sql = "select HeaderHtml from WageTemplate where Template = '" + EscapeSql(template) + "'";
            string headerHtml = new Data().Inquiry(sql).Tables[0].Rows[0][0].ToString();
            if (headerHtml == "")
            {
                return;
            }

            TableCellCollection cells = e.Row.Cells;
            // One grid row plus one per closing tr tag in the stored HTML; HTML with two closing
            // tr tags gives a row span of 3.
            int rowSpan = Regex.Matches(headerHtml, "</tr>").Count + 1;
            // The first seven cells span the whole stacked header, and every cell after them is
            // removed and replaced by one cell carrying the raw header HTML.
            for (int i = 0; i < 7; i++)
            {
                cells[i].RowSpan = rowSpan;
            }

            for (int i = cells.Count - 1; i > 6; i--)
            {
                cells.RemoveAt(i);
            }

            // 多行表头
            cells.Add(new TableHeaderCell());
            cells[7].Text = headerHtml;
            cells[7].RowSpan = rowSpan;
        }

        /// <summary>
        /// Forces the pager row visible whenever one exists, including when there is only a single
        /// page.
        /// </summary>
        protected void GridViewWisTb_DataBound(object sender, EventArgs e)
        {
            if (GridViewWisTb.BottomPagerRow == null)
            {
                return;
            }
            GridViewWisTb.BottomPagerRow.Visible = true;
        }

        /// <summary>
        /// Keeps running sums in ViewState["Sum" + i] for the template's sum columns: reset on the
        /// header row, added to on each data row and written into the footer.
        /// </summary>
        protected void GridViewWisTb_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // The second call, with true, gives the footer positions; both arrays are used with
            // the same index i, so the i-th sum goes to the i-th footer position.
            int[] sumIndexs = new Utils().GetSumIndexArrayInX(DropDownListTemplate.SelectedItem.Text, false);
            int[] footerIndexs = new Utils().GetSumIndexArrayInX(DropDownListTemplate.SelectedItem.Text, true);

            if (e.Row.RowType == DataControlRowType.Header)
            {
                for (int i = 0; i < sumIndexs.Length; i++)
                {
                    this.ViewState["Sum" + i] = 0m;
                }
            }

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // Columns 5 and 6 of the bound row are compared as int with the current year and
                // month; matching rows are shown in red.
                if ((int)drv[5] == DateTime.Now.Year && (int)drv[6] == DateTime.Now.Month)
                {
                    e.Row.ForeColor = ColorTranslator.FromHtml("#FF0000");
                }

                for (int i = 0; i < sumIndexs.Length; i++)
                {
                    // Data values sit 7 columns after the template index; empty values are
                    // skipped.
                    string value = drv[sumIndexs[i] + 7].ToString();
                    if (value == "")
                    {
                        continue;
                    }

                    decimal amount;
                    try
                    {
                        amount = Convert.ToDecimal(value);
                    }
                    catch (Exception)
                    {
                        // A value that is not a decimal turns that sum into "--", and the
                        // is-decimal test below keeps it that way for the rest of the page.
                        this.ViewState["Sum" + i] = "--";
                        continue;
                    }
                    if (this.ViewState["Sum" + i] is decimal)
                    {
                        this.ViewState["Sum" + i] = (decimal)this.ViewState["Sum" + i] + amount;
                    }
                }
            }

            if (e.Row.RowType != DataControlRowType.Footer)
            {
                return;
            }

            // Cell 2 of the footer carries the total label; each sum is placed 8 cells after its
            // footer index.
            e.Row.Cells[2].Font.Bold = true;
            e.Row.Cells[2].Text = "合计";
            for (int i = 0; i < footerIndexs.Length; i++)
            {
                e.Row.Cells[footerIndexs[i] + 8].Text = this.ViewState["Sum" + i].ToString();
            }
        }

        /// <summary>
        /// Before handling a command, an activated license is checked: a past last-check date or a
        /// staff count above the edition limit ends the handler silently.
        /// </summary>
        protected void GridViewWisTb_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (LicenseState.Activated())
            {
                // The minimum DateTime value is the marker for "no last-check date", which skips
                // the expiry test.
                if (LicenseState.LastCheck() != DateTime.Parse("0001-01-01"))
                {
                    TimeSpan remaining = LicenseState.LastCheck() - DateTime.Now;
                    if (remaining.Days < 0)
                    {
                        return;
                    }
                }

                // Every Staff row is counted; Standard allows up to 299 and Professional up to
                // 599, while other editions or a null edition set no limit here.
                int staffCount = new Data().Inquiry("select Id from Staff").Tables[0].Rows.Count;
                string edition = (string)LicenseState.Settings().GetByIndex(5);
                if (edition != null)
                {
                    if (edition == "Standard")
                    {
                        if (staffCount > 299)
                        {
                            return;
                        }
                    }
                    else if (edition == "Professional")
                    {
                        if (staffCount > 599)
                        {
                            return;
                        }
                    }
                }
            }

            // Only AddDetailWage is handled; its argument is the grid row index used to find the
            // row's DataKey Id.
            if (e.CommandName != "AddDetailWage")
            {
                return;
            }

            // 获取选中的行
            DataKey dataKey = GridViewWisTb.DataKeys[int.Parse((string)e.CommandArgument)];
            string table = "Wg" + DropDownListTemplate.SelectedValue;

            int TotalCount;
            // The Id condition is qualified with the Wg table name because QueryWagePage joins
            // Staff, and it still adds the IdentityX filter, so only this user's rows can be
            // opened.
            DataTable dt = QueryWagePage(table + ".Id = " + dataKey["Id"], 0, out TotalCount);
            DataRow drWage = dt.Rows[0];

            detailWageTable.InnerHtml = CreateDetailWageTableInnerHtml(drWage);
            detailWageTable.Style.Add("display", "");
        }

        /// <summary>
        /// Copies the cached user fields into the header spans; a DBNull column makes the String
        /// cast throw.
        /// </summary>
        private void ShowUserInfo()
        {
            DataRow doUser = ((DataTable)this.ViewState["dtUser"]).Rows[0];

            spanIdentityX.InnerText = (String)doUser["IdentityX"];
            spanEmail.InnerText = (String)doUser["Email"];
            spanUserName.InnerText = (String)doUser["UserName"];
            spanTel.InnerText = (String)doUser["Tel"];
            spanMobile.InnerText = (String)doUser["Mobile"];
            spanDepartment.InnerText = (String)doUser["Department"];
        }

        /// <summary>
        /// Fills the template list with the hzrq text and Id value of each Codes row selected by
        /// the Types filter; the text keys template lookups and the value becomes the Wg table
        /// suffix.
        /// </summary>
        private void LoadTemplates()
        {
            DataTable dt = new Data().Inquiry("select Id, hzrq from Codes where Types=27").Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DropDownListTemplate.Items.Add(new ListItem((String)dt.Rows[i]["hzrq"], dt.Rows[i]["Id"].ToString()));
            }
        }

        /// <summary>
        /// Runs one page of the wage query and gives the count used by the pager through
        /// TotalCount, which the callers treat as the number of pages.
        /// </summary>
        private DataTable QueryWagePage(string condition, int curPageIndex, out int TotalCount)
        {
            string DateTable, ym, tables;
            DateTable = "Wg" + DropDownListTemplate.SelectedValue;
            // The Wg table is joined to Staff on StaffX so the IdentityX filter below can apply.
            tables = DateTable + " inner join Staff on " + DateTable + ".StaffX = Staff.StaffX";
            ym = (string)DropDownListTemplate.SelectedItem.Text;

            Data data = new Data();
            DataTable dtc = data.Inquiry("select * from WageTemplateItem where Template = '" + EscapeSql(ym) + "' order by Id").Tables[0];

            // The column list starts with Id and StaffX of the Wg table, then appends one ", <item
            // Id> as [<Caption>]" entry per template item in Id order; an item with Id 12 and
            // caption Base adds ",12 as [Base]".
            string colName = DateTable + ".Id," + DateTable + ".StaffX";
            object[] tmpsss;
            for (int i = 0; i < dtc.Rows.Count; i++)
            {
                tmpsss = new object[6];
                tmpsss[0] = colName;
                tmpsss[1] = ",";
                tmpsss[2] = dtc.Rows[i]["Id"];
                tmpsss[3] = " as [";
                tmpsss[4] = dtc.Rows[i]["Caption"];
                tmpsss[5] = "]";
                colName = String.Concat(tmpsss);
            }

            string identityX = EscapeSql((string)((DataTable)this.ViewState["dtUser"]).Rows[0]["IdentityX"]);
            // The user's IdentityX filter is always added, alone for an empty condition or joined
            // with and to a given one.
            if (condition == "")
            {
                condition = "Staff.IdentityX = '" + identityX + "'";
            }
            else
            {
                condition = condition + " and Staff.IdentityX = '" + identityX + "'";
            }

            string orderBy = DateTable + ".Id";
            // Page size comes from the grid, so DropDownListPageSize must set it before this runs.
            int intPageSize = GridViewWisTb.PageSize;

            return data.PagingX(tables, colName, condition, orderBy, intPageSize, curPageIndex, out TotalCount).Tables[0];
        }

        /// <summary>
        /// Refreshes the pager controls after a bind: page-size selection, page count label and one
        /// DropDownListGo item per page numbered from 1.
        /// </summary>
        private void SetupPager(int TotalCount, int curPageIndex)
        {
            // With no pager row, for example when the grid bound no rows, there is nothing to set.
            if (GridViewWisTb.BottomPagerRow == null)
            {
                return;
            }

            TableCell tc = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList ddlPageSize = (DropDownList)tc.FindControl("DropDownListPageSize");
            ddlPageSize.SelectedValue = GridViewWisTb.PageSize.ToString(CultureInfo.InvariantCulture);

            Label lblPageCount = (Label)tc.FindControl("LabelPageCount");
            lblPageCount.Text = TotalCount.ToString(CultureInfo.InvariantCulture);

            DropDownList ddl = (DropDownList)tc.FindControl("DropDownListGo");
            for (int i = 0; i < TotalCount; i++)
            {
                ListItem li = new ListItem((i + 1).ToString(CultureInfo.InvariantCulture));
                ddl.Items.Add(li);
            }

            // curPageIndex must lie below TotalCount, which the callers ensure when moving between
            // pages.
            ddl.SelectedIndex = curPageIndex;
        }

        /// <summary>
        /// Builds detail HTML with a header row and a value row for each column from index 2 on,
        /// splitting the rows over two tables.
        /// </summary>
        public string CreateDetailWageTableInnerHtml(DataRow drWage)
        {
            string html = "<table>";
            int count = drWage.ItemArray.Length;
            // A row with 10 columns gives trCount 5, so the first table closes after column 5 and
            // columns 6 to 9 go into the second.
            int trCount = (count + 1) / 2;

            for (int i = 2; i < count; i++)
            {
                String[] head = new String[6];
                head[0] = html;
                head[1] = "<tr><th style='text-align: center; white-space: nowrap; border-right-style: solid; border-right-width: 1px'>";
                head[2] = drWage.Table.Columns[i].Caption;
                head[3] = "</th><th style='text-align: center; white-space: nowrap; border-right-style: solid; border-right-width: 1px'>";
                head[4] = drWage.Table.Columns[i].Caption;
                head[5] = "</th></tr>";
                html = String.Concat(head);

                Object[] parm = new Object[6];
                parm[0] = html;
                parm[1] = "<tr><td style='text-align: center; white-space: nowrap; border-right-style: solid; border-right-width: 1px'>";
                parm[2] = drWage.ItemArray[i];
                parm[3] = "</td><td style='text-align: center; white-space: nowrap; border-right-style: solid; border-right-width: 1px'>";
                parm[4] = drWage.ItemArray[i];
                parm[5] = "</td></tr>";
                html = String.Concat(parm);

                // The split happens once, right after column trCount; the closing tag added on
                // return ends whichever table is open.
                if (i == trCount)
                {
                    html = html + "</table><table>";
                }
            }
            return html + "</table>";
        }
    }
}
