/*
 * Serves a paged, filterable grid of wage records for the category picked in a tree view, with
 * modal dialogs to add and edit records and buttons to delete and export the checked rows.
 * Page_Load checks the signed-in staff, builds the category tree and binds page 0. After that,
 * every search, pager and edit handler fetches data through QueryWisTb and then rebuilds the pager
 * through SetPager. ViewState carries four things between postbacks: the staff row, the selected
 * category text, the last filter condition and an empty copy of the result schema. The other
 * handlers read these, so Page_Load must have stored them first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DorreVan
{
    [LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
    public class InquiryPage : System.Web.UI.Page
    {
        /// <summary>
        /// Controls bound from the page markup; the add and edit modals each have a table
        /// container, a message block with an icon and tip text, and an OK button.
        /// </summary>
        protected HtmlForm form1;
        protected UpdatePanel UpdatePanelMain;
        protected TreeView TreeViewTemplate;
        protected DropDownList DropDownListQuery;
        protected HtmlInputText textQuery;
        protected Button ButtonQuery1;
        protected HtmlInputText dateTime1;
        protected HtmlInputText dateTime2;
        protected Button ButtonQuery2;
        protected Button ButtonQuery3;
        protected Button ButtonAddWage;
        protected Button ButtonDelete;
        protected Button ButtonExportWisTb;
        protected GridView GridViewWisTb;
        protected Panel PanelAddWageModal;
        protected UpdatePanel UpdatePanelAddWage1;
        protected HtmlGenericControl addWageTable;
        protected UpdatePanel UpdatePanelAddWage2;
        protected HtmlGenericControl addWageMessage;
        protected HtmlImage addWageCheck;
        protected HtmlGenericControl addWageTips;
        protected UpdatePanel UpdatePanelAddWage3;
        protected Button ButtonAddWageOk;
        protected Panel PanelEditWageModal;
        protected UpdatePanel UpdatePanelEditWage1;
        protected HtmlInputHidden editWageId;
        protected HtmlGenericControl editWageTable;
        protected UpdatePanel UpdatePanelEditWage2;
        protected HtmlGenericControl editWageMessage;
        protected HtmlImage editWageCheck;
        protected HtmlGenericControl editWageTips;
        protected UpdatePanel UpdatePanelEditWage3;
        protected Button ButtonEditWageOk;

        /// <summary>
        /// LicenseManager.Validate throws a LicenseException when the provider refuses, so a
        /// refusal makes the type initializer fail and the page cannot be created.
        /// </summary>
        static InquiryPage()
        {
            LicenseManager.Validate(typeof(InquiryPage));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; postbacks depend on what it stores in
            // ViewState.
            if (IsPostBack) return;

            DataTable validatedStaffTable = new Auth().GetValidatedStaffTable();
            // A null table ends the request with an empty grid and nothing stored in ViewState.
            if (validatedStaffTable == null) return;

            // The staff row's field is compared with the raw query string; on a mismatch a message
            // is written and the page stops before any state is stored.
            string staffLevel = validatedStaffTable.Rows[0][LookupText(2902)].ToString();
            if (staffLevel != ClientQueryString)
            {
                Response.Write(LookupText(264));
                return;
            }
            // Stored for QueryWisTb and the add and edit permission checks, which all read Rows[0]
            // of this table.
            ViewState[LookupText(9750)] = validatedStaffTable;

            // Root nodes are the rows whose parent id is 0; BuildCategoryTree recurses from there.
            BuildCategoryTree(0, null, new Data().Inquiry(LookupText(17012)).Tables[0]);
            // The root itself cannot be selected, and its first child becomes the selection, so
            // the category table must give the first root at least one child.
            TreeViewTemplate.Nodes[0].SelectAction = TreeNodeSelectAction.None;
            TreeViewTemplate.Nodes[0].ChildNodes[0].Select();
            // The category text is kept in ViewState because GridViewWisTb_RowCreated reads it
            // when the grid rows are recreated.
            ViewState[LookupText(13306)] = TreeViewTemplate.SelectedNode.Text;

            int totalPage;
            // An empty condition means no filter other than the editor category restriction that
            // QueryWisTb adds.
            GridViewWisTb.DataSource = QueryWisTb("", 0, out totalPage); // fetch all wis_tb from the 1st page
            GridViewWisTb.DataBind();
            SetPager(totalPage, 0);
            ViewState[LookupText(9890)] = "";
            // Clone copies the columns without the rows; ButtonAddWage_Click later builds a blank
            // row from this schema.
            ViewState[LookupText(21144)] = ((DataTable)GridViewWisTb.DataSource).Clone();
        } // protected void Page_Load(object sender

        protected void TreeViewTemplate_SelectedNodeChanged(object sender, EventArgs e)
        {
            // A new category has its own table and columns, so the filter is cleared, page 0 is
            // loaded and the schema copy is refreshed.
            ViewState[LookupText(13306)] = TreeViewTemplate.SelectedNode.Text;

            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb("", 0, out totalPage); // fetch all wis_tb from the 1st page
            GridViewWisTb.DataBind();
            SetPager(totalPage, 0);
            ViewState[LookupText(9890)] = "";
            ViewState[LookupText(21144)] = ((DataTable)GridViewWisTb.DataSource).Clone();
        }

        protected void ButtonQuery1_Click(object sender, EventArgs e)
        {
            // The dropdown value, a fixed text, the input with its single quotes doubled and a
            // closing fixed text are joined into one condition; an empty input gives an empty
            // condition, which clears the filter.
            string cond = textQuery.Value != "" ? DropDownListQuery.SelectedValue + LookupText(10690) + EscapeSql(textQuery.Value) + LookupText(228) : "";
            int totalPageNumber;
            GridViewWisTb.DataSource = QueryWisTb(cond, 0, out totalPageNumber); // fetch all wis_tb from the 1st page
            GridViewWisTb.DataBind();
            SetPager(totalPageNumber, 0);
            // The condition is saved so the pager, delete and edit handlers can re-run the same
            // query.
            ViewState[LookupText(9890)] = cond;
        }

        protected void ButtonQuery2_Click(object sender, EventArgs e)
        {
            // Both month boxes are required; a missing one calls ResettingTreeView, shows a
            // message box and stops without querying.
            if (dateTime1.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(3724));
                return;
            }
            if (dateTime2.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(3746));
                return;
            }

            // The slices expect a value like "2024-03": characters 0 to 3 give "2024" and
            // characters 5 and 6 give "03". A value shorter than 7 characters makes Substring
            // throw.
            string leftYear = EscapeSql(dateTime1.Value.Substring(0, 4));
            string leftMonth = EscapeSql(dateTime1.Value.Substring(5, 2));
            string rightYear = EscapeSql(dateTime2.Value.Substring(0, 4));
            string rightMonth = EscapeSql(dateTime2.Value.Substring(5, 2));

            // Fixed texts are interleaved with the parts in this order: left year twice, then left
            // month, then right year twice, then right month. Each value must stay in its slot.
            string[] condParts = { LookupText(21174), leftYear, LookupText(21196), leftYear,
                                   LookupText(21226), leftMonth, LookupText(21260), rightYear,
                                   LookupText(21196), rightYear, LookupText(21296), rightMonth,
                                   LookupText(21330)
                                 };
            string cond = string.Concat(condParts);

            int totalPageNumber;
            GridViewWisTb.DataSource = QueryWisTb(cond, 0, out totalPageNumber); // fetch all wis_tb from the 1st page
            GridViewWisTb.DataBind();
            SetPager(totalPageNumber, 0);
            ViewState[LookupText(9890)] = cond;
        } // End protected void ButtonQuery2_Click

        protected void ButtonQuery3_Click(object sender, EventArgs e)
        {
            // This search needs the keyword and both months; it joins the keyword condition of
            // ButtonQuery1 with the month range of ButtonQuery2.
            if (textQuery.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(21338));
                return;
            }
            if (dateTime1.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(3724));
                return;
            }
            if (dateTime2.Value == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(3746));
                return;
            }

            string leftYear = EscapeSql(dateTime1.Value.Substring(0, 4));
            string leftMonth = EscapeSql(dateTime1.Value.Substring(5, 2));
            string rightYear = EscapeSql(dateTime2.Value.Substring(0, 4));
            string rightMonth = EscapeSql(dateTime2.Value.Substring(5, 2));

            // Same layout as the month-range condition of ButtonQuery2, with the keyword
            // comparison in front and a different joining text after it.
            string[] condParts = { DropDownListQuery.SelectedValue, LookupText(10690), EscapeSql(textQuery.Value), LookupText(21370),
                                   leftYear, LookupText(21196), leftYear, LookupText(21226),
                                   leftMonth, LookupText(21260), rightYear, LookupText(21196),
                                   rightYear, LookupText(21296), rightMonth, LookupText(21330)
                                 };
            string cond = string.Concat(condParts);

            int totalPageNumber;
            GridViewWisTb.DataSource = QueryWisTb(cond, 0, out totalPageNumber); // fetch all wis_tb from the 1st page
            GridViewWisTb.DataBind();
            SetPager(totalPageNumber, 0);
            ViewState[LookupText(9890)] = cond;
        } // End protected void ButtonQuery3_Click

        protected void ButtonAddWage_Click(object sender, EventArgs e)
        {
            // NewRow creates a detached row with the category's columns. Columns 5 and 6 are
            // prefilled with the current year and month, and every other field is left at its
            // default.
            DataRow editRow = ((DataTable)ViewState[LookupText(21144)]).NewRow();
            editRow.BeginEdit();
            editRow[5] = DateTime.Now.Year;
            editRow[6] = DateTime.Now.Month;
            editRow.EndEdit();

            // Inputs are named with the add prefix, so ButtonAddWageOk_Click reads only this
            // dialog's fields.
            addWageTable.InnerHtml = BuildEditTableHtml(editRow, LookupText(21404));
            addWageTable.Style.Add(LookupText(5846), LookupText(10182));
            addWageMessage.Style.Add(LookupText(5846), LookupText(9988));
            // Only the dialog's table panel is refreshed; the grid is left as it is.
            UpdatePanelAddWage1.Update();
        }

        protected void ButtonAddWageOk_Click(object sender, EventArgs e)
        {
            // The table name is a fixed prefix plus the selected node's value, which is the
            // category id set in BuildCategoryTree.
            string tableName = LookupText(19762) + TreeViewTemplate.SelectedValue;
            string category = TreeViewTemplate.SelectedNode.Text;
            Data data = new Data();
            DataTable maxIdTable = data.Inquiry(LookupText(19776) + tableName).Tables[0];
            // The new id is the current maximum plus one, or 1 when the maximum comes back empty
            // (DBNull renders as ""); for example, a maximum of 41 gives 42.
            int newId = maxIdTable.Rows[0][0].ToString() == "" ? 1 : (int)maxIdTable.Rows[0][0] + 1;

            // The checks run in order, because CheckStaffName and CheckStaffCategory read Rows[0]
            // and rely on CheckStaffExists having found exactly one staff row.
            string staffUid = EscapeSql(Request.Form[LookupText(21430)]);
            if (!CheckStaffExists(staffUid)) return;
            string staffName = Request.Form[LookupText(21458)];
            if (!CheckStaffName(staffName, staffUid)) return;
            string staffCategory = Request.Form[LookupText(21486)];
            if (!CheckStaffCategory(staffCategory, staffUid)) return;

            DataRow editor = ((DataTable)ViewState[LookupText(9750)]).Rows[0];
            string editorCategory = (string)editor[LookupText(4902)];
            int editorLevel = (int)editor[LookupText(2902)];
            DataTable categoryTable = data.Inquiry(LookupText(10392)).Tables[0];
            // Editors at level 2 skip this check; anyone else may only add records for staff whose
            // category lies within their own category, as CategoryIsInEditorCategory judges it
            // from the category table.
            if (editorLevel != 2 && !new Utils().CategoryIsInEditorCategory(staffCategory, editorCategory, categoryTable))
            {
                addWageCheck.Src = LookupText(16406);
                addWageTips.InnerText = LookupText(14334) + staffCategory + LookupText(21514);
                addWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
                addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
                return;
            }

            int year;
            // int.Parse throws on a null, non-numeric or out-of-range value; the exception text is
            // shown in the dialog.
            try { year = int.Parse(Request.Form[LookupText(21532)]); }
            catch (Exception ex)
            {
                addWageCheck.Src = LookupText(16406);
                addWageTips.InnerText = LookupText(20194) + ex.Message;
                addWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
                addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
                return;
            }
            int month;
            try { month = int.Parse(Request.Form[LookupText(21560)]); }
            catch (Exception ex)
            {
                addWageCheck.Src = LookupText(16406);
                addWageTips.InnerText = LookupText(20204) + ex.Message;
                addWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
                addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
                return;
            }

            // The per-category column list drives both the column names and the value list below,
            // in the same row order, so the two lists always have the same length.
            DataTable columnTable = data.Inquiry(LookupText(20214) + category + LookupText(20338)).Tables[0];
            // Column names go first: the fixed columns, then one entry per row of the column list.
            string sql = LookupText(20384) + tableName + LookupText(20412);
            for (int i = 0; i < columnTable.Rows.Count; i++)
            {
                sql = sql + LookupText(20476) + columnTable.Rows[i][LookupText(2214)] + LookupText(17694);
            }
            // The values follow in the same order as the columns: new id, staff uid, year, month,
            // then one value per configured column.
            sql = sql + LookupText(20486) + newId;
            sql = sql + LookupText(5660) + staffUid;
            sql = sql + LookupText(5682) + year;
            sql = sql + LookupText(11138) + month;
            for (int i = 0; i < columnTable.Rows.Count; i++)
            {
                // Form field i+6 holds table column i+7, because BuildEditTableHtml names each
                // input by its column index minus one; for example, column 7 is read from the
                // prefix plus "6".
                sql = sql + LookupText(5660) + EscapeSql(Request.Form[LookupText(21404) + (i + 6)]) + LookupText(228);
            }
            sql += LookupText(5692);
            data.Edit(sql);

            int totalPage;
            // After the insert, the grid goes back to page 0 using the saved filter condition.
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], 0, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, 0);

            addWageCheck.Src = LookupText(5816);
            addWageTips.InnerText = LookupText(21588);
            addWageMessage.Attributes.Add(LookupText(10126), LookupText(10140));
            addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
        }

        protected void ButtonDelete_Click(object sender, EventArgs e)
        {
            // A separate delete statement is sent for each checked row on the visible page, using
            // that row's id from DataKeys.
            string tableName = LookupText(19762) + TreeViewTemplate.SelectedValue;
            bool hasDelete = false;
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                CheckBox checkBoxSelect = (CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl(LookupText(3894));
                if (checkBoxSelect.Checked)
                {
                    hasDelete = true;
                    new Data().Edit(string.Concat(new object[] { LookupText(21610), tableName, LookupText(12742), GridViewWisTb.DataKeys[i][LookupText(2214)] }));
                }
            } // for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            if (!hasDelete)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(3926));
                return;
            }

            // The current page is read from the pager's page list. Deleting can reduce the page
            // count, so the selection is clamped; for example, index 3 with 3 pages left becomes
            // 2.
            int sel = ((DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl(LookupText(3950))).SelectedIndex;
            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], sel, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, sel < totalPage ? sel : totalPage - 1);
        }

        protected void ButtonExportWisTb_Click(object sender, EventArgs e)
        {
            // A missing pager row means nothing is bound, so there is nothing to export.
            if (GridViewWisTb.BottomPagerRow == null)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(10196));
                return;
            }

            bool hasSelectedLine = false;
            int sel = ((DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl(LookupText(3950))).SelectedIndex;
            int totalPage;
            // The current page is fetched again so each checked grid row can be matched to its
            // data row by id.
            DataTable dataTableWisTb = QueryWisTb((string)ViewState[LookupText(9890)], sel, out totalPage);

            DataTable dataTableExport = dataTableWisTb.Clone();
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                CheckBox checkBoxSelect = (CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl(LookupText(3894));
                if (checkBoxSelect.Checked)
                {
                    hasSelectedLine = true;
                    // Select filters by the row id, and only the first match is imported.
                    DataRow[] drArray = dataTableWisTb.Select(LookupText(10220) + GridViewWisTb.DataKeys[i][LookupText(2214)]);
                    dataTableExport.ImportRow(drArray[0]);
                }
            } // for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            if (!hasSelectedLine)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupText(10196));
                return;
            }

            // Column 1 is removed before column 0; the other order would shift the second column
            // to index 0 and remove the wrong one.
            dataTableExport.Columns.RemoveAt(1);
            dataTableExport.Columns.RemoveAt(0);
            // DataTable2Excel receives only the checked rows, without the first two columns.
            new Data().DataTable2Excel(dataTableExport, LookupText(21638));
        } // End protected void ButtonExportWisTb_Click

        protected void GridViewWisTb_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Any other command name is ignored.
            if (e.CommandName != LookupText(21660)) return;

            // The command argument is the row index as a string, used to find that row's DataKey.
            DataKey dataKey = GridViewWisTb.DataKeys[int.Parse((string)e.CommandArgument)];
            editWageId.Value = dataKey[LookupText(2214)].ToString();
            // The id goes into ViewState because ButtonEditWageOk_Click reads it from there, so an
            // edit needs a prior edit command on this page.
            ViewState["EditWageId"] = editWageId.Value;

            string tableName = LookupText(19762) + TreeViewTemplate.SelectedValue;
            int totalPage;
            // A condition on this table's id returns just the edited record on page 0; QueryWisTb
            // still adds the editor category restriction.
            DataTable dataTableWisTb = QueryWisTb(string.Concat(tableName, LookupText(21684), dataKey[LookupText(2214)]), 0, out totalPage);
            DataRow editRow = dataTableWisTb.Rows[0];

            // Inputs are named with the edit prefix, which ButtonEditWageOk_Click reads back as
            // that prefix plus the column index minus one.
            editWageTable.InnerHtml = BuildEditTableHtml(editRow, LookupText(21700));
            editWageTable.Style.Add(LookupText(5846), LookupText(10182));
            editWageMessage.Style.Add(LookupText(5846), LookupText(9988));
            UpdatePanelEditWage1.Update();
        }

        protected void ButtonEditWageOk_Click(object sender, EventArgs e)
        {
            // When the license state reports activation, the save returns without a message in two
            // cases. The first is when the last-check date is not the fixed date and lies in the
            // past. The second is when the row count from a fixed query goes over the limit for
            // the edition stored at index 5 of the settings: more than 299 rows for one edition,
            // more than 599 for the other.
            if (TrialLicensing.LicenseState.Activated())
            {
                if (TrialLicensing.LicenseState.LastCheck() != DateTime.Parse(LookupText(2960)))
                {
                    TimeSpan remaining = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
                    // TimeSpan.Days truncates toward zero, so a date half a day in the past gives
                    // 0 and passes; only a full day or more gives a negative value.
                    if (remaining.Days < 0) return;
                }
                int rowCount = new Data().Inquiry(LookupText(3000)).Tables[0].Rows.Count;
                string edition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);
                if (edition != null)
                {
                    if (edition == LookupText(3044))
                    {
                        if (rowCount > 299) return;
                    }
                    else if (edition == LookupText(3058))
                    {
                        if (rowCount > 599) return;
                    }
                }
            }

            string tableName = LookupText(19762) + TreeViewTemplate.SelectedValue;
            string category = TreeViewTemplate.SelectedNode.Text;
            string wageId = (string)ViewState["EditWageId"];

            // Same staff checks as in ButtonAddWageOk_Click, reading the edit dialog's fields.
            string staffUid = EscapeSql(Request.Form[LookupText(21728)]);
            if (!CheckStaffExists(staffUid)) return;
            string staffName = Request.Form[LookupText(21758)];
            if (!CheckStaffName(staffName, staffUid)) return;
            string staffCategory = Request.Form[LookupText(21788)];
            if (!CheckStaffCategory(staffCategory, staffUid)) return;

            DataRow editor = ((DataTable)ViewState[LookupText(9750)]).Rows[0];
            string editorCategory = (string)editor[LookupText(4902)];
            int editorLevel = (int)editor[LookupText(2902)];
            Data data = new Data();
            DataTable categoryTable = data.Inquiry(LookupText(10392)).Tables[0];
            if (editorLevel != 2 && !new Utils().CategoryIsInEditorCategory(staffCategory, editorCategory, categoryTable))
            {
                editWageCheck.Src = LookupText(16406);
                editWageTips.InnerText = LookupText(14334) + staffCategory + LookupText(21514);
                editWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
                editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
                return;
            }

            int year;
            try { year = int.Parse(Request.Form[LookupText(21818)]); }
            catch (Exception ex)
            {
                editWageCheck.Src = LookupText(16406);
                editWageTips.InnerText = LookupText(20194) + ex.Message;
                editWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
                editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
                return;
            }
            int month;
            try { month = int.Parse(Request.Form[LookupText(21848)]); }
            catch (Exception ex)
            {
                editWageCheck.Src = LookupText(16406);
                editWageTips.InnerText = LookupText(20204) + ex.Message;
                editWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
                editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
                return;
            }

            DataTable columnTable = data.Inquiry(LookupText(20214) + category + LookupText(20338)).Tables[0];
            // The update sets the staff uid, year and month first, then one assignment per
            // configured column. Each value comes from form field i+6 under the edit prefix, with
            // its quotes doubled.
            string sql = string.Concat(new object[] { LookupText(21878), tableName, LookupText(21896), staffUid,
                                                      LookupText(21936), year, LookupText(21962), month });
            for (int i = 0; i < columnTable.Rows.Count; i++)
            {
                sql = string.Concat(new object[] { sql, LookupText(20476), columnTable.Rows[i][LookupText(2214)], LookupText(21988),
                                                   EscapeSql(Request.Form[LookupText(21700) + (i + 6)]), LookupText(228) });
            }
            // wageId comes from ViewState, set when the edit command was handled.
            sql = sql + LookupText(12742) + wageId;
            data.Edit(sql);

            // Unlike adding, editing keeps the user on the current page.
            int sel = ((DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl(LookupText(3950))).SelectedIndex;
            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], sel, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, sel);

            editWageCheck.Src = LookupText(5816);
            editWageTips.InnerText = LookupText(22002);
            editWageMessage.Attributes.Add(LookupText(10126), LookupText(10140));
            editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
        }

        protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // The header checkbox copies its state to the checkbox of every row on the page.
            CheckBox checkBoxSelectAll = (CheckBox)GridViewWisTb.HeaderRow.Cells[0].FindControl(LookupText(4026));
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                CheckBox isSelected = (CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl(LookupText(3894));
                isSelected.Checked = checkBoxSelectAll.Checked;
            }
        }

        /// <summary>
        /// The header box ends up checked only when every row box is checked; with no rows it stays
        /// checked because the loop never clears the flag.
        /// </summary>
        protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBoxSelectAll = (CheckBox)GridViewWisTb.HeaderRow.Cells[0].FindControl(LookupText(4026));
            bool isAllSelected = true;
            for (int i = 0; i < GridViewWisTb.Rows.Count; i++)
            {
                CheckBox isSelected = (CheckBox)GridViewWisTb.Rows[i].Cells[0].FindControl(LookupText(3894));
                isAllSelected = isAllSelected && isSelected.Checked;
            }
            checkBoxSelectAll.Checked = isAllSelected;
        }

        protected void LinkButtonFirst_Click(object sender, EventArgs e)
        {
            // The current page is read from the pager's page list; nothing happens if it is
            // already page 0.
            DropDownList select_field = (DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl(LookupText(3950));
            int pageIndex = select_field.SelectedIndex;
            if (pageIndex == 0) return;
            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], 0, out totalPage); // fetch all wis_tb from the 1st page
            GridViewWisTb.DataBind();
            SetPager(totalPage, 0);
        }

        protected void LinkButtonPrev_Click(object sender, EventArgs e)
        {
            // Moves back one page; at page 0 or with no selection (-1) nothing happens.
            DropDownList select_field = (DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl(LookupText(3950));
            int pageIndex = select_field.SelectedIndex;
            if (pageIndex <= 0)
                return;
            pageIndex--;

            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], pageIndex, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, pageIndex);
        }

        protected void LinkButtonNext_Click(object sender, EventArgs e)
        {
            TableCell tb = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList select_field = (DropDownList)tb.FindControl(LookupText(3950));
            int pageIndex = select_field.SelectedIndex;
            // The page count comes from the label that SetPager fills, not from a new query.
            Label labelPageCount = (Label)tb.FindControl(LookupText(10252));
            int totalPage = int.Parse(labelPageCount.Text);

            // On the last page nothing happens; for example, with 5 pages, index 4 stops here.
            if (pageIndex >= totalPage - 1) return;
            pageIndex++;

            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], pageIndex, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, pageIndex); // Set pageindex and select DropDownListGo.SelectedIndex
        }

        protected void LinkButtonLast_Click(object sender, EventArgs e)
        {
            TableCell tb = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList select_field = (DropDownList)tb.FindControl(LookupText(3950));
            int pageIndex = select_field.SelectedIndex;
            Label labelPageCount = (Label)tb.FindControl(LookupText(10252));
            int totalPage = int.Parse(labelPageCount.Text);
            if (pageIndex == totalPage - 1)
                return;

            // totalPage - 1 is computed as an argument before the out parameter overwrites
            // totalPage, so the last page as known before the call is requested.
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], totalPage - 1, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, totalPage - 1); // Set pageindex and select DropDownListGo.SelectedIndex
        }

        protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Jumps straight to the page picked in the page list.
            DropDownList select_field = (DropDownList)GridViewWisTb.BottomPagerRow.Cells[0].FindControl(LookupText(3950));
            int pageIndex = select_field.SelectedIndex;
            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], pageIndex, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, pageIndex);
        }

        protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell tb = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList pageSizeList = (DropDownList)tb.FindControl(LookupText(3982));
            // A new page size changes the page count, so the old index is clamped afterwards. For
            // example, index 4 of 45 rows at size 10 becomes 1 page at size 50, giving index 0.
            GridViewWisTb.PageSize = int.Parse(pageSizeList.SelectedValue);
            DropDownList select_field = (DropDownList)tb.FindControl(LookupText(3950));
            int pageIndex = select_field.SelectedIndex;
            int totalPage;
            GridViewWisTb.DataSource = QueryWisTb((string)ViewState[LookupText(9890)], pageIndex, out totalPage);
            GridViewWisTb.DataBind();
            SetPager(totalPage, pageIndex < totalPage ? pageIndex : totalPage - 1); // Set pageindex and select DropDownListGo.SelectedIndex
        }

        protected void GridViewWisTb_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Pager rows keep all their cells.
            if (e.Row.RowType == DataControlRowType.Pager) return;

            string category = (string)ViewState[LookupText(13306)];
            int[] noArray = new Utils().GetDisplayNoneIndexArray(category);
            // Columns the category marks as hidden are removed from the highest index down, so
            // earlier removals do not shift the positions still waiting to be removed. This
            // assumes the array is in ascending order; cell position is the column index plus 9.
            for (int i = noArray.Length - 1; i >= 0; i--)
            {
                e.Row.Cells.RemoveAt(noArray[i] + 9);
            }
            // Cell 3 is removed from every header, data and footer row.
            e.Row.Cells.RemoveAt(3);

            if (e.Row.RowType != DataControlRowType.Header) return;

            // A header markup string may be configured for the category; when it is empty, the
            // plain header row stays.
            string headerHtml = new Data().Inquiry(LookupText(17724) + category + LookupText(228)).Tables[0].Rows[0][0].ToString();
            if (headerHtml == "") return;

            TableCellCollection cells = e.Row.Cells;
            // The row span is the number of pattern matches in the markup plus one; for example, 2
            // matches give a span of 3 rows.
            int rowSpan = Regex.Matches(headerHtml, LookupText(1210)).Count + 1;
            // The first 7 header cells span the full height; all cells after them are replaced by
            // a single cell that holds the configured markup.
            for (int i = 0; i < 7; i++)
            {
                cells[i].RowSpan = rowSpan;
            }
            for (int i = cells.Count - 1; i > 6; i--)
            {
                cells.RemoveAt(i);
            }
            cells.Add(new TableHeaderCell());
            cells[7].Text = headerHtml;
            cells[7].RowSpan = rowSpan;
        }

        protected void GridViewWisTb_DataBound(object sender, EventArgs e)
        {
            if (GridViewWisTb.BottomPagerRow == null) return;
            // The pager row is forced visible so the pager handlers can always find its controls.
            GridViewWisTb.BottomPagerRow.Visible = true;
        }

        protected void GridViewWisTb_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Two index lists are read for the category. The sum with index i is both filled from
            // sumArray[i] and written to footerArray[i], so the two lists must match in length and
            // order.
            int[] sumArray = new Utils().GetSumIndexArrayInX(TreeViewTemplate.SelectedNode.Text, false);
            int[] footerArray = new Utils().GetSumIndexArrayInX(TreeViewTemplate.SelectedNode.Text, true);

            if (e.Row.RowType == DataControlRowType.Header)
            {
                for (int i = 0; i < sumArray.Length; i++)
                {
                    // The header row is bound before any data row, so the running sums are reset
                    // to 0 for each bind.
                    ViewState[LookupText(22024) + i] = new decimal(0);
                }
            }

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drView = (DataRowView)e.Row.DataItem;
                for (int i = 0; i < sumArray.Length; i++)
                {
                    // The data item holds all columns, so the offset here (7) differs from the
                    // cell offset used in the footer (8).
                    string cellText = drView[sumArray[i] + 7].ToString();
                    if (cellText == "") continue;
                    decimal value;
                    try
                    {
                        value = Convert.ToDecimal(cellText);
                    }
                    catch (Exception)
                    {
                        // A value that is not a number replaces the sum with a fixed text; the "is
                        // decimal" test below then stops any more adding for that column.
                        ViewState[LookupText(22024) + i] = LookupText(22042);
                        continue;
                    }
                    object sum = ViewState[LookupText(22024) + i];
                    if (sum is decimal)
                    {
                        ViewState[LookupText(22024) + i] = (decimal)sum + value;
                    }
                }
            }

            if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[2].Font.Bold = true;
                e.Row.Cells[2].Text = LookupText(22050);
                for (int i = 0; i < footerArray.Length; i++)
                {
                    // Each total, or the fixed text if a value could not be read, is written into
                    // the footer cell at its index plus 8.
                    e.Row.Cells[footerArray[i] + 8].Text = ViewState[LookupText(22024) + i].ToString();
                }
            }
        }

        /// <summary>
        /// Adds one node per row whose parent id matches, then recurses with that row's id. Each
        /// node shows the name column and carries the id as its value. The parent links must form a
        /// tree; a cycle would recurse without end.
        /// </summary>
        private void BuildCategoryTree(int parentId, TreeNode parentNode, DataTable categoryTable)
        {
            DataView view = new DataView(categoryTable);
            view.RowFilter = LookupText(2222) + parentId;

            foreach (DataRowView dr in view)
            {
                TreeNode tnode = new TreeNode();
                tnode.Text = (string)dr[LookupText(15832)];
                tnode.Value = dr[LookupText(2214)].ToString();
                if (parentNode != null)
                {
                    parentNode.ChildNodes.Add(tnode);
                }
                else
                {
                    TreeViewTemplate.Nodes.Add(tnode);
                }

                BuildCategoryTree((int)dr[LookupText(2214)], tnode, categoryTable);
            }
        }

        /// <summary>
        /// Builds the join, the column list, the condition and the sort order for the selected
        /// category's table. PagingX returns one page of rows and reports the total page count
        /// through totalPageNumber.
        /// </summary>
        private DataTable QueryWisTb(string cond, int pageIndex, out int totalPageNumber)
        {
            string tableName = LookupText(19762) + TreeViewTemplate.SelectedValue;
            string joinPart = tableName + LookupText(22058) + tableName + LookupText(22102);
            string category = TreeViewTemplate.SelectedNode.Text;
            Data data = new Data();
            DataTable columnTable = data.Inquiry(LookupText(20214) + category + LookupText(20338)).Tables[0];

            // Each configured column is added with its alias, so grid headers show the caption
            // column instead of the stored name.
            string selectPart = tableName + LookupText(22162) + tableName + LookupText(22176);
            for (int i = 0; i < columnTable.Rows.Count; i++)
            {
                selectPart = string.Concat(new object[] { selectPart, LookupText(20476), columnTable.Rows[i][LookupText(2214)], LookupText(22332),
                                                          columnTable.Rows[i][LookupText(2402)], LookupText(17694) });
            }

            DataRow editor = ((DataTable)ViewState[LookupText(9750)]).Rows[0];
            int editorLevel = (int)editor[LookupText(2902)];
            // Editors below level 2 only see staff in their own category list. The list is
            // appended after the caller's condition, or used alone when that condition is empty.
            if (editorLevel != 2)
            {
                string editorCategory = (string)editor[LookupText(4902)];
                DataTable categoryTable = data.Inquiry(LookupText(10392)).Tables[0];
                List<string> categories = new Utils().GetCategoryList(editorCategory, categoryTable);
                cond = cond == "" ? LookupText(10484) : cond + LookupText(15924);
                // The categories are joined with a separator, and the last one closes the list. An
                // empty list would make Count - 1 negative and the indexer would throw.
                for (int i = 0; i < categories.Count - 1; i++)
                {
                    cond = cond + categories[i] + LookupText(5670);
                }
                cond = cond + categories[categories.Count - 1] + LookupText(1782);
            }

            string sortPart = tableName + LookupText(22348);
            int pageSize = GridViewWisTb.PageSize;
            // The page size comes from the grid itself, which
            // DropDownListPageSize_SelectedIndexChanged may have changed.
            return data.PagingX(joinPart, selectPart, cond, sortPart, pageSize, pageIndex, out totalPageNumber).Tables[0];
        }

        private void SetPager(int totalPageNumber, int pageIndex)
        {
            // With no pager row there are no controls to update.
            if (GridViewWisTb.BottomPagerRow == null) return;

            TableCell tb = GridViewWisTb.BottomPagerRow.Cells[0];
            DropDownList pageSizeList = (DropDownList)tb.FindControl(LookupText(3982));
            // The page-size list is set to match GridViewWisTb.PageSize.
            pageSizeList.SelectedValue = GridViewWisTb.PageSize.ToString(CultureInfo.InvariantCulture);

            Label labelPageCount = (Label)tb.FindControl(LookupText(10252));
            labelPageCount.Text = totalPageNumber.ToString(CultureInfo.InvariantCulture);

            DropDownList select_field = (DropDownList)tb.FindControl(LookupText(3950));
            // One entry is added per page, numbered from 1; for example, 3 pages give "1", "2" and
            // "3". Callers that clamp pass -1 when there are no pages, which leaves nothing
            // selected.
            for (int i = 0; i < totalPageNumber; i++)
            {
                ListItem li = new ListItem((i + 1).ToString(CultureInfo.InvariantCulture));
                select_field.Items.Add(li);
            }
            select_field.SelectedIndex = pageIndex;
        }

        /// <summary>
        /// Builds a two-part HTML form for a record, skipping columns 0 and 1. Each column becomes
        /// a label from its caption and an input named inputPrefix plus the column index minus one.
        /// The values are HTML-encoded.
        /// </summary>
        private static string BuildEditTableHtml(DataRow record, string inputPrefix)
        {
            string html = LookupText(22368);
            int columnCount = record.ItemArray.Length;
            // With 11 columns, half is 6, so columns 2 to 6 form the first group and columns 7 to
            // 10 follow the break fragment.
            int half = (columnCount + 1) / 2;
            for (int i = 2; i < columnCount; i++)
            {
                string[] labelParts = { html, LookupText(22472), record.Table.Columns[i].Caption, LookupText(22506),
                                        record.Table.Columns[i].Caption, LookupText(1236) };
                html = string.Concat(labelParts);
                object[] inputParts = { html, LookupText(22556), inputPrefix, i - 1, LookupText(22638),
                                        System.Web.HttpUtility.HtmlEncode(record.ItemArray[i].ToString()), LookupText(22730) };
                html = string.Concat(inputParts);
                if (i == half)
                {
                    html = html + LookupText(22762);
                }
            }
            return html + LookupText(1330);
        }

        private bool CheckStaffExists(string staffUid)
        {
            // Passes only when exactly one staff row matches the uid.
            if (new Data().Inquiry(LookupText(14358) + staffUid + LookupText(228)).Tables[0].Rows.Count == 1)
            {
                return true;
            }

            // The failure is written to both dialogs, so the message appears in whichever one is
            // open.
            addWageCheck.Src = LookupText(16406);
            addWageTips.InnerText = LookupText(22910);
            addWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
            addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
            editWageCheck.Src = LookupText(16406);
            editWageTips.InnerText = LookupText(22910);
            editWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
            editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
            return false;
        }

        private bool CheckStaffName(string staffName, string staffUid)
        {
            // Reads Rows[0] directly, so CheckStaffExists must have passed first. The message
            // shows the stored name.
            string storedValue = (string)new Data().Inquiry(LookupText(20948) + staffUid + LookupText(228)).Tables[0].Rows[0][LookupText(2068)];
            if (staffName == storedValue)
            {
                return true;
            }

            addWageCheck.Src = LookupText(16406);
            addWageTips.InnerText = LookupText(22928) + storedValue + LookupText(22942);
            addWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
            addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
            editWageCheck.Src = LookupText(16406);
            editWageTips.InnerText = LookupText(22928) + storedValue + LookupText(22942);
            editWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
            editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
            return false;
        }

        private bool CheckStaffCategory(string staffCategory, string staffUid)
        {
            // Reads Rows[0] directly, like CheckStaffName. The submitted category must equal the
            // stored one exactly.
            string storedCategory = (string)new Data().Inquiry(LookupText(21044) + staffUid + LookupText(228)).Tables[0].Rows[0][LookupText(4902)];
            if (staffCategory == storedCategory)
            {
                return true;
            }

            addWageCheck.Src = LookupText(16406);
            addWageTips.InnerText = LookupText(22948) + storedCategory + LookupText(22942);
            addWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
            addWageMessage.Style.Add(LookupText(5846), LookupText(10182));
            editWageCheck.Src = LookupText(16406);
            editWageTips.InnerText = LookupText(22948) + storedCategory + LookupText(22942);
            editWageMessage.Attributes.Add(LookupText(10126), LookupText(16464));
            editWageMessage.Style.Add(LookupText(5846), LookupText(10182));
            return false;
        }

        /// <summary>
        /// Resolves an id to a string from the shared ResourceStrings table; this includes every
        /// SQL fragment, control id and message on this page.
        /// </summary>
        private static string LookupText(int id)
        {
            return (string)ResourceStrings.StringTable.GetString(id);
        }

        /// <summary>
        /// Doubles each single quote, so "O'Neil" becomes "O''Neil"; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
