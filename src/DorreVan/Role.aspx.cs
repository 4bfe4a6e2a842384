/*
 * Runs a manager-only page for assigning roles to levels. Page_Load rejects requests when Auth
 * returns no staff row or the row's Manager value is not 1, and binds both grids only on the first
 * request. The left grid (GridViewRole1) lists Role rows for the level selected in TreeViewRole,
 * and the right grid (GridViewRole2) lists TypeId 5 rows that can be added to a level. Each query,
 * paging and page-size handler rebinds a grid through GetLevelRoles or GetAvailableRoles and then
 * calls SetPager1 or SetPager2. Those two methods fill the pager controls that later handlers read
 * the current page and page count back from. Typed filters are kept in ViewState under TextQuery1
 * and TextQuery2, so paging after a search keeps the same filter.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace DorreVan
{
    /// <summary>
    /// Works with the static constructor: LicenseManager.Validate asks StaffLicenseProvider for a
    /// license for this type. If it refuses, the resulting exception makes the type initializer
    /// fail, and no instance of the page can be created.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
    public class Role : System.Web.UI.Page
    {
        /// <summary>
        /// Controls from the markup. The pager rows of both grids hold DropDownListGo1/2,
        /// LabelTotalPages1/2 and DropDownListPageSize1/2, which handlers find by id.
        /// </summary>
        protected HtmlForm form1;
        protected UpdatePanel UpdatePanelMain;
        /// <summary>
        /// SelectedValue of this tree is the TypeId used both to filter the left grid and as the
        /// typeId written by ButtonAddRole_Click.
        /// </summary>
        protected TreeView TreeViewRole;
        /// <summary>
        /// SelectedValue of each query drop-down becomes the column name on the left of the LIKE
        /// filter.
        /// </summary>
        protected DropDownList DropDownListQuery1;
        protected HtmlInputText textQuery1;
        protected Button ButtonQuery1;
        protected Button ButtonDeleteRole;
        protected GridView GridViewRole1;
        protected DropDownList DropDownListQuery2;
        protected HtmlInputText textQuery2;
        protected Button ButtonQuery2;
        protected Button ButtonAddRole;
        protected GridView GridViewRole2;

        /// <summary>
        /// Runs once per application domain, before the first use of Role.
        /// </summary>
        static Role()
        {
            LicenseManager.Validate(typeof(Role));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            int totalPages;
            DataTable dt;
            // A null table ends a postback with Response.End, so no event handler runs. On a first
            // request the method just returns with nothing bound.
            dt = new Auth().GetValidatedStaffTable();
            if (dt == null)
            {
                if (IsPostBack) Response.End();
                return;
            }

            // Only the first row's Manager column is checked, and it must convert to exactly 1.
            int result = Convert.ToInt32(dt.Rows[0]["Manager"]);
            if (result != 1)
            {
                Response.Write("شما به این آدرس دسترسی ندارید!");
                if (IsPostBack) Response.End();
                return;
            }

            // Postbacks rely on the grids' view state. Each handler rebinds what it changes.
            if (!IsPostBack)
            {
                GridViewRole1.DataSource = GetLevelRoles("", 0, out totalPages);
                GridViewRole1.DataBind();
                SetPager1(totalPages, 0);

                GridViewRole2.DataSource = GetAvailableRoles("", 0, out totalPages);
                GridViewRole2.DataBind();
                SetPager2(totalPages, 0);

                // Empty filters make the Get methods add only their fixed conditions when pager
                // handlers pass these values back in.
                ViewState["TextQuery1"] = "";
                ViewState["TextQuery2"] = "";
            }
        }

        /// <summary>
        /// A new level selection drops the old filter and returns to page 0, so a search made for
        /// the previous level is not reapplied.
        /// </summary>
        protected void TreeViewRole_SelectedNodeChanged(object sender, EventArgs e)
        {
            int totalPages;
            GridViewRole1.DataSource = GetLevelRoles("", 0, out totalPages);
            GridViewRole1.DataBind();
            SetPager1(totalPages, 0);
            ViewState["TextQuery1"] = "";
        }

        protected void ButtonQuery1_Click(object sender, EventArgs e)
        {
            // An empty box gives an empty filter. Otherwise single quotes are doubled before
            // wrapping, e.g. column Label and text ab'c give Label LIKE N'%ab''c%'.
            string where;
            where = (textQuery1.Value == "") ?
                "" : DropDownListQuery1.SelectedValue + " LIKE N'%" + textQuery1.Value.Replace("'", "''") + "%'";

            int totalPages;

            GridViewRole1.DataSource = GetLevelRoles(where, 0, out totalPages);
            GridViewRole1.DataBind();

            SetPager1(totalPages, 0);
            // Saved so the paging and page-size handlers reapply the same filter.
            ViewState["TextQuery1"] = where;
        }

        protected void ButtonQuery2_Click(object sender, EventArgs e)
        {
            // Builds the right grid's filter the same way as ButtonQuery1_Click and keeps it under
            // TextQuery2.
            string where;

            where = (textQuery2.Value == "") ?
                "" : DropDownListQuery2.SelectedValue + " LIKE N'%" + textQuery2.Value.Replace("'", "''") + "%'";

            int totalPages;
            GridViewRole2.DataSource = GetAvailableRoles(where, 0, out totalPages);
            GridViewRole2.DataBind();

            SetPager2(totalPages, 0);
            ViewState["TextQuery2"] = where;
        }

        /// <summary>
        /// Sends one DELETE against cms_Role for each checked left-grid row, keyed by that row's
        /// UID data key. It then rebinds both grids.
        /// </summary>
        protected void ButtonDeleteRole_Click(object sender, EventArgs e)
        {
            bool anyChecked = false;
            int i;
            CheckBox cb;
            string uid;

            i = 0;
            while (i < GridViewRole1.Rows.Count)
            {
                cb = (CheckBox)GridViewRole1.Rows[i].Cells[0].FindControl("CheckBoxSelect1");
                if (cb.Checked)
                {
                    anyChecked = true;
                    uid = GridViewRole1.DataKeys[i].Values["UID"].ToString();
                    new Data().Edit("DELETE FROM cms_Role WHERE UID = " + uid);
                }

                i++;
            }

            // With nothing checked, it shows a message through the update panel and returns
            // without rebinding.
            if (!anyChecked)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, @"آیتم درخواستی جهت حذف انتخاب نگردیده است." + "\\n" + @"لطفاً ابتدا سمت های مورد  نظر را از لیست نشان داده شده علامت نمایید.");
                return;
            }

            // Keeps the current page but clamps it, because deletions can shrink the page count.
            // For example, page index 2 of 3 with all its rows deleted leaves 2 pages, so index 1
            // is shown.
            int page1 = ((DropDownList)GridViewRole1.BottomPagerRow.Cells[0].FindControl("DropDownListGo1")).SelectedIndex;
            int totalPages1;
            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, page1, out totalPages1);
            GridViewRole1.DataBind();
            SetPager1(totalPages1, (page1 < totalPages1) ? page1 : totalPages1 - 1);

            // Falls back to page 0 when the right grid has no pager row.
            int page2 = (GridViewRole2.BottomPagerRow != null) ? ((DropDownList)GridViewRole2.BottomPagerRow.Cells[0].FindControl("DropDownListGo2")).SelectedIndex : 0;
            int totalPages2;
            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, page2, out totalPages2);
            GridViewRole2.DataBind();
            SetPager2(totalPages2, page2);
        }

        /// <summary>
        /// A license gate comes first. Then one INSERT into cms_Role is made per checked right-grid
        /// row, and both grids are rebound.
        /// </summary>
        protected void ButtonAddRole_Click(object sender, EventArgs e)
        {
            // The checks run only when the license is activated, and every failing check returns
            // silently with no message.
            if (TrialLicensing.LicenseState.Activated())
            {
                // Unless LastCheck equals the fixed DateTime parsed here, a LastCheck at least a
                // full day in the past stops the add. TimeSpan.Days truncates toward zero, so 10
                // hours ago gives 0 and passes, while 30 hours ago gives -1 and returns.
                if (TrialLicensing.LicenseState.LastCheck() != DateTime.Parse("2000-01-01"))
                {
                    TimeSpan remaining = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
                    if (remaining.Days < 0)
                    {
                        return;
                    }
                }

                // Counts all cms_Role rows by fetching every UID.
                int count = new Data().Inquiry("SELECT UID FROM cms_Role").Tables[0].Rows.Count;
                // The settings entry at index 5 decides the cap. "Lite" stops at 300 or more rows,
                // "Standard" at 600 or more, and a null or any other value has no cap.
                string edition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);
                if (edition != null)
                {
                    if (edition == "Lite")
                    {
                        if (count > 299)
                        {
                            return;
                        }
                    }
                    else if (edition == "Standard")
                    {
                        if (count > 599)
                        {
                            return;
                        }
                    }
                }
            }

            bool anyChecked = false;
            int i;
            CheckBox cb;
            string id;
            string typeId;

            i = 0;
            while (i < GridViewRole2.Rows.Count)
            {
                cb = (CheckBox)GridViewRole2.Rows[i].Cells[0].FindControl("CheckBoxSelect2");
                if (cb.Checked)
                {
                    anyChecked = true;
                    id = GridViewRole2.DataKeys[i].Values["UID"].ToString();
                    // The tree selection is the same for every row. An empty selection is
                    // therefore caught on the first checked row, before any INSERT is made.
                    typeId = TreeViewRole.SelectedValue;
                    if (typeId == "")
                    {
                        new Utils().ResettingTreeView(UpdatePanelMain);
                        new Utils().WebMessageBox2(UpdatePanelMain, @"توجه کنید : " + "\\n" + @"برای افزودن سمت باید قبل از سمت مورد نظر از لیست، سطحی که قرار است سمت مورد نظر به آن اضافه شود را انتخاب نمایید.");
                        return;
                    }

                    // The row's UID is written as itemId, and the selected tree value as typeId.
                    new Data().Edit("INSERT INTO cms_Role (typeId, itemId) VALUES (" + typeId + ", " + id + ")");
                }

                i++;
            }

            // This is reached with nothing checked only when no row was checked at all. It shows a
            // message and skips rebinding.
            if (!anyChecked)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, @"لطفاً ابتدا سمت های مورد  نظر را از لیست نشان داده شده علامت نمایید.");
                return;
            }

            // The left grid may have no pager row, in which case it falls back to page 0.
            int page1 = (GridViewRole1.BottomPagerRow != null) ? ((DropDownList)GridViewRole1.BottomPagerRow.Cells[0].FindControl("DropDownListGo1")).SelectedIndex : 0;
            int totalPages1;
            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, page1, out totalPages1);
            GridViewRole1.DataBind();
            SetPager1(totalPages1, page1);

            // The page index is clamped in case the right grid's page count dropped after the
            // insert.
            int page2 = ((DropDownList)GridViewRole2.BottomPagerRow.Cells[0].FindControl("DropDownListGo2")).SelectedIndex;
            int totalPages2;
            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, page2, out totalPages2);
            GridViewRole2.DataBind();
            SetPager2(totalPages2, (page2 < totalPages2) ? page2 : totalPages2 - 1);
        }

        /// <summary>
        /// Copies the header checkbox state to every row checkbox of the left grid, on the server.
        /// </summary>
        protected void CheckBoxSelectAll1_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cbSelectAll;
            cbSelectAll = (CheckBox)GridViewRole1.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll1");
            int j = 0;
            while (j < GridViewRole1.Rows.Count)
            {
                CheckBox cb = (CheckBox)GridViewRole1.Rows[j].Cells[0].FindControl("CheckBoxSelect1");
                if (cbSelectAll.Checked)
                {
                    cb.Checked = true;
                }
                else
                {
                    cb.Checked = false;
                }

                j++;
            }
        }

        /// <summary>
        /// Same as CheckBoxSelectAll1_CheckedChanged for the right grid.
        /// </summary>
        protected void CheckBoxSelectAll2_CheckedChanged(object sender, EventArgs e)
        {
            int i;
            CheckBox cbSelectAll;
            cbSelectAll = (CheckBox)GridViewRole2.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll2");
            i = 0;
            while (i <= GridViewRole2.Rows.Count - 1)
            {
                CheckBox cb = (CheckBox)GridViewRole2.Rows[i].Cells[0].FindControl("CheckBoxSelect2");
                if (cbSelectAll.Checked)
                {
                    cb.Checked = true;
                }
                else
                {
                    cb.Checked = false;
                }

                i++;
            }
        }

        /// <summary>
        /// The header is checked only if every row checkbox is checked. Once one is unchecked,
        /// allChecked stays false. With zero rows the loop never runs, so the header ends up
        /// checked.
        /// </summary>
        protected void CheckBoxSelect1_CheckedChanged(object sender, EventArgs e)
        {
            bool allChecked = true;
            CheckBox cbSelectAll;
            int i = 0;
            while (i <= GridViewRole1.Rows.Count - 1)
            {
                CheckBox cb = (CheckBox)GridViewRole1.Rows[i].Cells[0].FindControl("CheckBoxSelect1");
                allChecked = (allChecked) ? cb.Checked : false;
                i++;
            }

            cbSelectAll = (CheckBox)GridViewRole1.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll1");
            cbSelectAll.Checked = (allChecked) ? true : false;
        }

        /// <summary>
        /// Same header recomputation for the right grid.
        /// </summary>
        protected void CheckBoxSelect2_CheckedChanged(object sender, EventArgs e)
        {
            bool allChecked = true;
            CheckBox cbSelectAll;
            int i = 0;
            while (i <= GridViewRole2.Rows.Count - 1)
            {
                CheckBox cb = (CheckBox)GridViewRole2.Rows[i].Cells[0].FindControl("CheckBoxSelect2");
                allChecked = (allChecked) ? cb.Checked : false;
                i++;
            }

            cbSelectAll = (CheckBox)GridViewRole2.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll2");
            cbSelectAll.Checked = (allChecked) ? true : false;
        }

        /// <summary>
        /// The pager drop-down's SelectedIndex is the zero-based current page, kept in step by
        /// SetPager1. Nothing is done when already on page 0.
        /// </summary>
        protected void LinkButtonFirst1_Click(object sender, EventArgs e)
        {
            int page;
            int totalPages;
            page = ((DropDownList)GridViewRole1.BottomPagerRow.Cells[0].FindControl("DropDownListGo1")).SelectedIndex;
            if (page == 0)
            {
                return;
            }

            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, 0, out totalPages);
            GridViewRole1.DataBind();
            SetPager1(totalPages, 0);
        }

        /// <summary>
        /// Moves back one page. It stops at page 0.
        /// </summary>
        protected void LinkButtonPrev1_Click(object sender, EventArgs e)
        {
            int page;
            int totalPages;

            page = ((DropDownList)GridViewRole1.BottomPagerRow.Cells[0].FindControl("DropDownListGo1")).SelectedIndex;
            if (page <= 0)
            {
                return;
            }

            page--;

            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, page, out totalPages);
            GridViewRole1.DataBind();

            SetPager1(totalPages, page);
        }

        /// <summary>
        /// The page count comes from LabelTotalPages1 as written by SetPager1. With 4 pages, index
        /// 3 returns, and index 2 moves to 3.
        /// </summary>
        protected void LinkButtonNext1_Click(object sender, EventArgs e)
        {
            int page;
            int total;
            TableCell cell = GridViewRole1.BottomPagerRow.Cells[0];
            page = ((DropDownList)cell.FindControl("DropDownListGo1")).SelectedIndex;
            Label lblTotal = (Label)cell.FindControl("LabelTotalPages1");
            total = Convert.ToInt32(lblTotal.Text);
            if (page >= total - 1)
            {
                return;
            }

            page++;

            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, page, out total);
            GridViewRole1.DataBind();

            SetPager1(total, page);
        }

        /// <summary>
        /// Asks for the last page by the label's count, then overwrites total with the fresh count
        /// from the query. SetPager1 uses that new value.
        /// </summary>
        protected void LinkButtonLast1_Click(object sender, EventArgs e)
        {
            int page;
            Label lblTotal;
            int total;
            TableCell cell = GridViewRole1.BottomPagerRow.Cells[0];
            page = ((DropDownList)cell.FindControl("DropDownListGo1")).SelectedIndex;
            lblTotal = (Label)cell.FindControl("LabelTotalPages1");
            total = Convert.ToInt32(lblTotal.Text);
            if (page == total - 1)
            {
                return;
            }

            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, total - 1, out total);
            GridViewRole1.DataBind();

            SetPager1(total, total - 1);
        }

        /// <summary>
        /// Jumps straight to the page picked in the drop-down.
        /// </summary>
        protected void DropDownListGo1_SelectedIndexChanged(object sender, EventArgs e)
        {
            int page;
            int totalPages;
            page = ((DropDownList)GridViewRole1.BottomPagerRow.Cells[0].FindControl("DropDownListGo1")).SelectedIndex;

            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, page, out totalPages);
            GridViewRole1.DataBind();

            SetPager1(totalPages, page);
        }

        /// <summary>
        /// PageSize is set before the query because GetLevelRoles reads it. For example, 45 rows at
        /// size 10 on index 4 switched to size 25 give 2 pages, so index 1 is shown.
        /// </summary>
        protected void DropDownListPageSize1_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell cell;
            DropDownList ddl;
            int totalPages;
            int page;
            cell = GridViewRole1.BottomPagerRow.Cells[0];
            ddl = (DropDownList)cell.FindControl("DropDownListPageSize1");
            GridViewRole1.PageSize = Convert.ToInt32(ddl.SelectedValue);
            page = ((DropDownList)cell.FindControl("DropDownListGo1")).SelectedIndex;
            GridViewRole1.DataSource = GetLevelRoles(ViewState["TextQuery1"] as string, page, out totalPages);
            GridViewRole1.DataBind();
            SetPager1(totalPages, (page < totalPages) ? page : totalPages - 1);
        }

        /// <summary>
        /// Right-grid counterpart of LinkButtonFirst1_Click, using DropDownListGo2.
        /// </summary>
        protected void LinkButtonFirst2_Click(object sender, EventArgs e)
        {
            int page = ((DropDownList)GridViewRole2.BottomPagerRow.Cells[0].FindControl("DropDownListGo2")).SelectedIndex;
            if (page == 0)
            {
                return;
            }

            int totalPages;
            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, 0, out totalPages);
            GridViewRole2.DataBind();

            SetPager2(totalPages, 0);
        }

        /// <summary>
        /// Moves the right grid back one page. It stops at page 0.
        /// </summary>
        protected void LinkButtonPrev2_Click(object sender, EventArgs e)
        {
            int page;
            page = ((DropDownList)GridViewRole2.BottomPagerRow.Cells[0].FindControl("DropDownListGo2")).SelectedIndex;
            if (page <= 0)
            {
                return;
            }

            page--;

            int totalPages;

            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, page, out totalPages);
            GridViewRole2.DataBind();

            SetPager2(totalPages, page);
        }

        /// <summary>
        /// Reads the page count from LabelTotalPages2 and stops on the last index.
        /// </summary>
        protected void LinkButtonNext2_Click(object sender, EventArgs e)
        {
            Label lblTotal;
            int total;
            int page;
            TableCell cell = GridViewRole2.BottomPagerRow.Cells[0];
            page = ((DropDownList)cell.FindControl("DropDownListGo2")).SelectedIndex;
            lblTotal = (Label)cell.FindControl("LabelTotalPages2");
            total = Convert.ToInt32(lblTotal.Text);
            if (page >= total - 1) return;

            page++;

            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, page, out total);
            GridViewRole2.DataBind();
            SetPager2(total, page);
        }

        /// <summary>
        /// Requests the last page using the label's count, then uses the fresh count returned by
        /// GetAvailableRoles.
        /// </summary>
        protected void LinkButtonLast2_Click(object sender, EventArgs e)
        {
            Label lblTotal;
            int page;
            int total;
            TableCell cell = GridViewRole2.BottomPagerRow.Cells[0];
            page = ((DropDownList)cell.FindControl("DropDownListGo2")).SelectedIndex;
            lblTotal = (Label)cell.FindControl("LabelTotalPages2");
            total = Convert.ToInt32(lblTotal.Text);
            if (page == total - 1) return;

            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, total - 1, out total);
            GridViewRole2.DataBind();
            SetPager2(total, total - 1);
        }

        /// <summary>
        /// Jumps the right grid to the chosen page.
        /// </summary>
        protected void DropDownListGo2_SelectedIndexChanged(object sender, EventArgs e)
        {
            int page;
            page = ((DropDownList)GridViewRole2.BottomPagerRow.Cells[0].FindControl("DropDownListGo2")).SelectedIndex;
            int totalPages;

            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, page, out totalPages);
            GridViewRole2.DataBind();
            SetPager2(totalPages, page);
        }

        /// <summary>
        /// Applies the new page size to the right grid before querying, then clamps the page index
        /// to the new count.
        /// </summary>
        protected void DropDownListPageSize2_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell cell;
            DropDownList ddl;
            int totalPages;
            int page;
            cell = GridViewRole2.BottomPagerRow.Cells[0];
            ddl = (DropDownList)cell.FindControl("DropDownListPageSize2");
            GridViewRole2.PageSize = Convert.ToInt32(ddl.SelectedValue);
            page = ((DropDownList)cell.FindControl("DropDownListGo2")).SelectedIndex;
            GridViewRole2.DataSource = GetAvailableRoles(ViewState["TextQuery2"] as string, page, out totalPages);
            GridViewRole2.DataBind();

            SetPager2(totalPages, (page < totalPages) ? page : totalPages - 1);
        }

        /// <summary>
        /// Whenever the grid created a pager row, it is forced visible. The pager controls read by
        /// the handlers and SetPager1 then always render with the grid.
        /// </summary>
        protected void GridViewRole1_DataBound(object sender, EventArgs e)
        {
            if (GridViewRole1.BottomPagerRow == null)
            {
                return;
            }

            GridViewRole1.BottomPagerRow.Visible = true;
        }

        /// <summary>
        /// Same for the right grid's pager row.
        /// </summary>
        protected void GridViewRole2_DataBound(object sender, EventArgs e)
        {
            if (GridViewRole2.BottomPagerRow == null)
            {
                return;
            }

            GridViewRole2.BottomPagerRow.Visible = true;
        }

        /// <summary>
        /// The caller's filter comes first, and every added condition starts with AND. For example,
        /// filter Label LIKE N'%x%' with tree value 3 becomes that filter AND (the fixed UID and
        /// Label exclusions) AND Role.TypeId = 3. An empty filter leaves the string starting with
        /// AND.
        /// </summary>
        private DataTable GetLevelRoles(string where, int page, out int totalPages)
        {
            where = (where == "") ?
                "   AND   ( Role.UID <> 6   AND   Role.UID <> 51   AND   Role.UID <> 56   AND   Role.UID <> 62   AND   Role.UID <> 92   AND   Role.UID <> 108   AND   Role.Label <> N'ندارد' )" :
                where + "   AND   ( Role.UID <> 6   AND   Role.UID <> 51   AND   Role.UID <> 56   AND   Role.UID <> 62   AND   Role.UID <> 92   AND   Role.UID <> 108   AND   Role.Label <> N'ندارد'  )";

            // With no level selected, every TypeId except 5 is listed. Otherwise only the selected
            // TypeId is listed.
            if (TreeViewRole.SelectedValue == "")
            {
                where = where + "   AND   ( Role.TypeId <> 5 )";
            }
            else
            {
                where = where + "   AND   Role.TypeId = " + TreeViewRole.SelectedValue;
            }

            // Rows per page follow the grid's PageSize, which the page-size handler changes.
            int pageSize = GridViewRole1.PageSize;

            // PagingX takes the select, from, filter and order-by parts, plus the page size and
            // index, and sets totalPages. Rows are ordered by UID range bucket, then Label, e.g.
            // UID 50 falls in bucket 1 and UID 100 in bucket 5.
            return new Data().PagingX(
                @"SELECT UID, Label, TypeId, ItemId",
                @"FROM  Role",
                where,
                @"CASE WHEN UID <= 6 THEN 0 WHEN UID <= 51 THEN 1 WHEN UID <= 56 THEN 2 WHEN UID <= 62 THEN 3 WHEN UID <= 92 THEN 4 ELSE 5 END, Label",
                pageSize, page, out totalPages).Tables[0];
        }

        /// <summary>
        /// Only TypeId 5 rows are listed, minus four fixed ItemIds. The typed filter is again
        /// placed first, followed by the same UID bucket ordering as GetLevelRoles.
        /// </summary>
        private DataTable GetAvailableRoles(string where, int page, out int totalPages)
        {
            where = (where == "") ?
            "   AND   (Role.TypeId = 5)   AND   Role.ItemId Not IN (1000016, 1004, 1003, 1005)" :
            where + "   AND   (Role.TypeId = 5)    AND   Role.ItemId Not IN (1000016, 1004, 1003, 1005)";

            int pageSize = GridViewRole2.PageSize;

            return new Data().PagingX(
                @"SELECT UID, Label, TypeId, ItemId",
                @"FROM  Role",
                where,
                @"CASE WHEN UID <= 6 THEN 0 WHEN UID <= 51 THEN 1 WHEN UID <= 56 THEN 2 WHEN UID <= 62 THEN 3 WHEN UID <= 92 THEN 4 ELSE 5 END, Label",
                pageSize, page, out totalPages).Tables[0];
        }

        /// <summary>
        /// Does nothing without a pager row. Otherwise it writes the page count, adds items 1 to
        /// totalPages to DropDownListGo1, selects pageIndex, and shows the current PageSize.
        /// </summary>
        private void SetPager1(int totalPages, int pageIndex)
        {
            Label lblTotal;
            TableCell topCell;
            DropDownList ddl;
            DropDownList ddl2;
            int i;
            int k;
            if (GridViewRole1.BottomPagerRow == null) return;
            topCell = GridViewRole1.BottomPagerRow.Cells[0];
            lblTotal = (Label)topCell.FindControl("LabelTotalPages1");
            // Written with the invariant culture, because the Next and Last handlers read it back
            // with Convert.ToInt32.
            lblTotal.Text = totalPages.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            ddl = (DropDownList)topCell.FindControl("DropDownListGo1");
            i = 0;
            while (i < totalPages)
            {
                k = i + 1;
                ddl.Items.Add(new ListItem(k.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)));
                i++;
            }

            // The item order makes SelectedIndex equal the zero-based page index that the paging
            // handlers read back.
            ddl.SelectedIndex = pageIndex;
            ddl2 = (DropDownList)topCell.FindControl("DropDownListPageSize1");
            // The current PageSize as text must match one of DropDownListPageSize1's item values.
            ddl2.SelectedValue = GridViewRole1.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Right-grid counterpart of SetPager1, using LabelTotalPages2, DropDownListGo2 and
        /// DropDownListPageSize2.
        /// </summary>
        private void SetPager2(int totalPages, int pageIndex)
        {
            Label lblTotal;
            TableCell topCell;
            DropDownList ddl;
            DropDownList ddl2;
            int i;
            int k;
            if (GridViewRole2.BottomPagerRow == null) return;
            topCell = GridViewRole2.BottomPagerRow.Cells[0];
            lblTotal = (Label)topCell.FindControl("LabelTotalPages2");
            lblTotal.Text = totalPages.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            ddl = (DropDownList)topCell.FindControl("DropDownListGo2");
            i = 0;
            while (i < totalPages)
            {
                k = i + 1;
                ddl.Items.Add(new ListItem(k.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)));
                i++;
            }

            ddl.SelectedIndex = pageIndex;
            ddl2 = (DropDownList)topCell.FindControl("DropDownListPageSize2");
            ddl2.SelectedValue = GridViewRole2.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }
    }
}
