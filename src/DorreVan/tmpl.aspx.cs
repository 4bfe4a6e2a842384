/*
 * Manages templates shown as a tree and, for the selected template, a paged grid of editable field
 * rows. Every grid refresh goes through QueryWisField and then FillPager. QueryWisField adds a
 * condition on the selected node's text to any user filter kept in ViewState, and FillPager
 * rebuilds the pager's page list and page-count label. Most handlers read the current page back
 * from the pager dropdown before rebinding, so that dropdown carries the page position between
 * postbacks. Tree and field changes are written as SQL built from resource strings via Str, with
 * typed text passed through SqlText, and the tree or grid is then updated to match.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DorreVan
{
    /// <summary>
    /// The static constructor's LicenseManager.Validate call uses the provider named here to decide
    /// whether this page type may be used.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
    public class TemplatePage : System.Web.UI.Page
    {
        /// <summary>
        /// Controls declared in the page markup; ASP.NET assigns each field from the control whose
        /// ID matches its name.
        /// </summary>
        protected HtmlForm form1;
        protected UpdatePanel UpdatePanelMain;
        protected TreeView TreeViewTemplate;
        protected LinkButton LinkButtonAddTemplate;
        protected LinkButton LinkButtonEditNode;
        protected LinkButton LinkButtonDeleteNode;
        protected LinkButton LinkButtonUpNode;
        protected LinkButton LinkButtonDownNode;
        protected DropDownList DropDownListQuery;
        protected HtmlInputText textQuery;
        protected Button ButtonQuery;
        protected Button ButtonAddWisField;
        protected Button ButtonDelete;
        protected Button ButtonDownloadTemplate;
        protected Button ButtonSetHeader;
        protected GridView GridViewWisField;
        /// <summary>
        /// Add-template dialog: textAddNode holds the new name, and the message, check image and
        /// tips elements show the result set by ButtonAddNodeOk_Click or ValidateNewNodeName.
        /// </summary>
        protected Panel PanelAddNodeModal;
        protected UpdatePanel UpdatePanelAddNode1;
        protected HtmlInputText textAddNode;
        protected HtmlGenericControl addNodeMessage;
        protected HtmlImage addNodeCheck;
        protected HtmlGenericControl addNodeTips;
        protected UpdatePanel UpdatePanelAddNode2;
        protected Button ButtonAddNodeOk;
        /// <summary>
        /// Rename dialog, with the same feedback pattern as the add dialog, filled and read by
        /// LinkButtonEditNode_Click and ButtonEditNodeOk_Click.
        /// </summary>
        protected Panel PanelEditNodeModal;
        protected UpdatePanel UpdatePanelEditNode1;
        protected HtmlInputText textEditNode;
        protected HtmlGenericControl editNodeMessage;
        protected HtmlImage editNodeCheck;
        protected HtmlGenericControl editNodeTips;
        protected UpdatePanel UpdatePanelEditNode2;
        protected Button ButtonEditNodeOk;
        /// <summary>
        /// Header dialog whose text area is loaded by ButtonSetHeader_Click and saved by
        /// ButtonSetHeaderOk_Click.
        /// </summary>
        protected Panel PanelSetHeader;
        protected UpdatePanel UpdatePanelSetHeader1;
        protected HtmlTextArea textAreaHeader;
        protected HtmlGenericControl setHeaderMessage;
        protected HtmlImage setHeaderCheck;
        protected HtmlGenericControl setHeaderTips;
        protected UpdatePanel UpdatePanelSetHeader2;
        protected Button ButtonSetHeaderOk;

        /// <summary>
        /// Runs once, before the type is first used; LicenseManager.Validate throws a
        /// LicenseException if the provider refuses, so no page of this type can then be served.
        /// </summary>
        static TemplatePage()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(TemplatePage));
        }

        /// <summary>
        /// Only the first request builds the tree and grid; later postbacks rely on view state for
        /// the tree, the grid and the stored filter.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) {
                // A null staff table ends loading here, so neither the tree nor the grid is bound.
                DataTable d = new Auth().GetValidatedStaffTable();
                if (d == null) return;
                // When the flag column in the first staff row is not 1, a resource message is
                // written into the response, but loading still continues.
                if ((int)d.Rows[0][Str(2902)] != 1)
                    Response.Write(Str(264));
                // Parent id 0 makes the rows whose parent column is 0 the top-level nodes.
                BuildTree(0, null, new Data().Inquiry(Str(17012)).Tables[0]);
                // The root is made unselectable and its first child selected; this must happen
                // before QueryWisField, which reads SelectedNode.Text.
                TreeViewTemplate.Nodes[0].SelectAction = TreeNodeSelectAction.None;
                TreeViewTemplate.Nodes[0].ChildNodes[0].Select();
                int pagecount;
                GridViewWisField.DataSource = QueryWisField("", 0, out pagecount);
                GridViewWisField.DataBind(); // 填充一遍,方便分页初始化
                // FillPager needs BottomPagerRow, which exists only after DataBind has run.
                FillPager(pagecount, 0);
                // An empty stored filter tells QueryWisField to use only the template condition.
                ViewState[Str(9890)] = "";
            }
        }

        /// <summary>
        /// Switching template clears the filter and returns to page 0.
        /// </summary>
        protected void TreeViewTemplate_SelectedNodeChanged(object sender, EventArgs e)
        {
            int pagecount;
            GridViewWisField.DataSource = QueryWisField("", 0, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, 0);
            ViewState[Str(9890)] = "";
        }

        /// <summary>
        /// Builds a filter fragment from the chosen column, resource text and the escaped query
        /// text; empty query text clears the filter. The fragment is kept in ViewState so paging
        /// and editing handlers reapply it.
        /// </summary>
        protected void ButtonQuery_Click(object sender, EventArgs e)
        {
            string s;
            if (textQuery.Value == "")
                s = "";
            else
                s = DropDownListQuery.SelectedValue + Str(10690) + SqlText(textQuery.Value) + Str(228);

            int pagecount;
            GridViewWisField.DataSource = QueryWisField(s, 0, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, 0);
            ViewState[Str(9890)] = s;
        }

        /// <summary>
        /// When the license state is activated, adding can be refused silently. If the last check
        /// equals the date parsed from the resource string, a negative day difference from now
        /// returns. The settings entry at index 5 then caps the number of rows returned by the
        /// count query: with the first named edition a count of 300 or more returns, and with the
        /// second a count of 600 or more. Any other or null edition has no cap, and an unactivated
        /// state skips every check.
        /// </summary>
        protected void ButtonAddWisField_Click(object sender, EventArgs e)
        {
            if (TrialLicensing.LicenseState.Activated()) {
                if (TrialLicensing.LicenseState.LastCheck() == DateTime.Parse(Str(2960))) {
                    TimeSpan left = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
                    if (left.Days < 0) return;
                }
                int count = new Data().Inquiry(Str(3000)).Tables[0].Rows.Count;
                string edition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);
                if (edition != null) {
                    if (edition == Str(3044)) {
                        if (count > 299) return;
                    }
                    else if (edition == Str(3058)) {
                        if (count > 599) return;
                    }
                }
            }

            // FillPager writes the page count into this label, so page is the 1-based last page;
            // with 3 pages the last page index 2 is queried. Without a pager row the first page is
            // used.
            int page;
            if (GridViewWisField.BottomPagerRow != null) {
                Label l = (Label)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(10252));
                page = int.Parse(l.Text);
            }
            else
                page = 1;

            int pagecount;
            DataTable dt = QueryWisField((string)ViewState[Str(9890)], page - 1, out pagecount);
            // A full last page is emptied so the new row starts a fresh page. With page size 10
            // and 20 rows, pagecount 2 becomes 3 and the row appears alone on index 2. An empty
            // result likewise adds one page.
            if (dt.Rows.Count == GridViewWisField.PageSize)
                dt.Clear();
            if (dt.Rows.Count == 0)
                pagecount++;

            // Next sequence is the maximum plus one; an empty maximum comes back as DBNull, whose
            // ToString is "", so numbering starts at 1.
            DataTable seq = new Data().Inquiry(Str(17100)).Tables[0];
            int sequence;
            if (seq.Rows[0][0].ToString() == "") sequence = 1;
            else sequence = (int)seq.Rows[0][0] + 1;

            // The row lives only in this in-memory table; nothing is stored until
            // LinkButtonAddOk_Click runs.
            DataRow newRow = dt.NewRow();
            newRow.BeginEdit();
            newRow[Str(2888)] = 1;
            newRow[Str(2608)] = 1;
            newRow[Str(17168)] = sequence;
            newRow.EndEdit();
            dt.Rows.Add(newRow);

            // The appended row is the last one, so its index becomes the edit index and the pager
            // moves to the last page.
            int i = dt.Rows.Count - 1;
            GridViewWisField.EditIndex = i;
            GridViewWisField.DataSource = dt;
            GridViewWisField.DataBind();
            FillPager(pagecount, pagecount - 1);

            // In the command cell of this pending row, two controls are hidden and two others
            // shown, so the unsaved row shows a different control set from a normally edited row.
            TableCell tc = GridViewWisField.Rows[i].Cells[6];
            tc.FindControl(Str(13434)).Visible = false;
            tc.FindControl(Str(13470)).Visible = false;
            tc.FindControl(Str(13506)).Visible = true;
            tc.FindControl(Str(13540)).Visible = true;
        }

        /// <summary>
        /// Stores the pending row: the new id is the maximum plus one, the edited cells are read
        /// and validated, a field row is inserted, and a second statement joins the template id to
        /// that new id. The grid then leaves edit mode on the page shown in the pager.
        /// </summary>
        protected void LinkButtonAddOk_Click(object sender, EventArgs e)
        {
            Data data = new Data();
            DataTable dt = data.Inquiry(Str(17184)).Tables[0];
            int id;
            if (dt.Rows[0][0].ToString() == "") id = 1;
            else id = (int)dt.Rows[0][0] + 1;

            string tmplname = TreeViewTemplate.SelectedNode.Text;
            string tmplid = TreeViewTemplate.SelectedValue;
            // Relies on EditIndex surviving the postback from ButtonAddWisField_Click, so it still
            // points at the pending row.
            int i = GridViewWisField.EditIndex;
            TableCellCollection cells = GridViewWisField.Rows[i].Cells;
            // In edit mode a bound column's first control is its TextBox.
            string field = ((TextBox)cells[2].Controls[0]).Text;
            if (!ValidateNewField(field, tmplname)) return;

            int isfirst;
            if (((CheckBox)cells[3].FindControl(Str(17244))).Checked)
                isfirst = 1;
            else
                isfirst = 0;
            int saveformat;
            if (((CheckBox)cells[4].FindControl(Str(17274))).Checked)
                saveformat = 1;
            else
                saveformat = 0;
            // int.Parse throws on empty text, non-digits or values beyond the int range; the
            // exception message is shown after a resource prefix and nothing is saved.
            int colwidth;
            try {
                colwidth = int.Parse(((TextBox)cells[5].Controls[0]).Text);
            }
            catch (Exception exe) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(17312) + exe.Message);
                return;
            }

            // string.Concat over objects formats the int values with ToString, so they appear as
            // plain numbers in the SQL.
            string str = string.Concat(new object[] {
                Str(17326) + id,
                Str(5660), SqlText(tmplname),
                Str(5670), SqlText(field),
                Str(5682), isfirst,
                Str(11138), saveformat,
                Str(11138), colwidth,
                Str(5692) });
            data.Edit(str);
            data.Edit(string.Concat(new object[] { Str(17506), tmplid, Str(17544), id, Str(17560) }));

            // SelectedIndex of the page dropdown is the 0-based page currently shown, which after
            // an add is the page holding the new row.
            int page = ((DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950))).SelectedIndex;
            GridViewWisField.EditIndex = -1;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], page, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, page);
        }

        /// <summary>
        /// The pending row was never stored, so rebinding drops it. The page is clamped because the
        /// extra page made for it may vanish: with real pages 0–1 and the row on index 2, the query
        /// returns 2 pages and index 1 is shown.
        /// </summary>
        protected void LinkButtonAddCancel_Click(object sender, EventArgs e)
        {
            int page = ((DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950))).SelectedIndex;
            GridViewWisField.EditIndex = -1;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], page, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, page < pagecount ? page : pagecount - 1);
        }

        /// <summary>
        /// For each checked row two delete statements run, one by field id and one joining the
        /// template id to it. Rows whose key is empty, such as an unsaved pending row, are skipped
        /// but still count as a selection.
        /// </summary>
        protected void ButtonDelete_Click(object sender, EventArgs e)
        {
            string tmplid = TreeViewTemplate.SelectedValue;
            bool selected = false;
            for (int count = 0; count < GridViewWisField.Rows.Count; count++) {
                CheckBox cbi = (CheckBox)GridViewWisField.Rows[count].Cells[0].FindControl(Str(3894));
                if (!cbi.Checked) continue;
                selected = true;
                string si = GridViewWisField.DataKeys[count][Str(2214)].ToString();
                if (si == "") continue;
                Data data = new Data();
                data.Edit(Str(17594) + si);
                data.Edit(string.Concat(new string[] { Str(17506), tmplid, Str(17662), si, Str(17694) }));
            }

            if (selected) {
                // Clamping handles a deletion that empties the last page: index 2 of 3 with every
                // row removed returns 2 pages, so index 1 is shown.
                int page = ((DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950))).SelectedIndex;
                int pagecount;
                GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], page, out pagecount);
                GridViewWisField.DataBind();
                FillPager(pagecount, page < pagecount ? page : pagecount - 1);
            }
            else {
                // With nothing checked, a message is shown and no statement runs.
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(3926));
            }
        }

        /// <summary>
        /// Exports the field table of the selected template, looked up by its name, through
        /// Data.WisField2Excel.
        /// </summary>
        protected void ButtonDownloadTemplate_Click(object sender, EventArgs e)
        {
            string nodename = TreeViewTemplate.SelectedNode.Text;
            new Data().WisField2Excel(new Utils().GetDownloadTemplateTable(nodename), Str(17700));
        }

        /// <summary>
        /// Resets the dialog's message style, then loads the first column of the first row matched
        /// by the selected template's name.
        /// </summary>
        protected void ButtonSetHeader_Click(object sender, EventArgs e)
        {
            setHeaderMessage.Style.Add(Str(5846), Str(9988));
            textAreaHeader.Value = (string)new Data().Inquiry(Str(17724) + SqlText(TreeViewTemplate.SelectedNode.Text) + Str(228)).Tables[0].Rows[0][0];
        }

        /// <summary>
        /// Reads the header straight from the posted form under the resource key rather than from
        /// textAreaHeader.Value, escapes it and updates the row matched by template name, then
        /// shows the success feedback.
        /// </summary>
        protected void ButtonSetHeaderOk_Click(object sender, EventArgs e)
        {
            string[] s = new string[5];
            s[0] = Str(17820);
            s[1] = SqlText(Request.Form[Str(17884)]);
            s[2] = Str(17916);
            s[3] = SqlText(TreeViewTemplate.SelectedNode.Text);
            s[4] = Str(228);
            new Data().Edit(string.Concat(s));

            setHeaderCheck.Src = Str(5816);
            setHeaderTips.InnerText = Str(17960);
            setHeaderMessage.Attributes.Add(Str(10126), Str(10140));
            setHeaderMessage.Style.Add(Str(5846), Str(10182));
        }

        /// <summary>
        /// The grid is bound by hand, so entering edit mode needs an explicit EditIndex change and
        /// rebind of the current page.
        /// </summary>
        protected void GridViewWisField_RowEditing(object sender, GridViewEditEventArgs e)
        {
            int page = ((DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950))).SelectedIndex;
            GridViewWisField.EditIndex = e.NewEditIndex;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], page, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, page);
        }

        /// <summary>
        /// Saves an existing row in place. The duplicate check is keyed by the row's template id
        /// and excludes the row's own id, so keeping the same field name passes.
        /// </summary>
        protected void GridViewWisField_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The template key is cast to string, so this data key must come back as a string
            // value.
            string tmplid = (string)GridViewWisField.DataKeys[e.RowIndex][Str(17984)];
            string id = GridViewWisField.DataKeys[e.RowIndex][Str(2214)].ToString();
            TableCellCollection cells = GridViewWisField.Rows[e.RowIndex].Cells;
            string field = ((TextBox)cells[2].Controls[0]).Text;
            if (!ValidateFieldUpdate(field, tmplid, id)) return;

            int isfirst;
            if (((CheckBox)cells[3].FindControl(Str(17244))).Checked)
                isfirst = 1;
            else
                isfirst = 0;
            int saveformat;
            if (((CheckBox)cells[4].FindControl(Str(17274))).Checked)
                saveformat = 1;
            else
                saveformat = 0;
            int colwidth;
            try {
                colwidth = int.Parse(((TextBox)cells[5].Controls[0]).Text);
            }
            catch (Exception exe) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(17312) + exe.Message);
                return;
            }

            object[] s = new object[10];
            s[0] = Str(18012);
            s[1] = SqlText(field);
            s[2] = Str(18088);
            s[3] = isfirst;
            s[4] = Str(18114);
            s[5] = saveformat;
            s[6] = Str(18146);
            s[7] = colwidth;
            s[8] = Str(12742);
            s[9] = id;
            new Data().Edit(string.Concat(s));

            int page = ((DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950))).SelectedIndex;
            GridViewWisField.EditIndex = -1;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], page, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, page);
        }

        /// <summary>
        /// Leaves edit mode and rebinds the same page, discarding the typed values.
        /// </summary>
        protected void GridViewWisField_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            int page = ((DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950))).SelectedIndex;
            GridViewWisField.EditIndex = -1;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], page, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, page);
        }

        /// <summary>
        /// Copies the header checkbox state to every row's checkbox on the current page.
        /// </summary>
        protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBoxAll = (CheckBox)GridViewWisField.HeaderRow.Cells[0].FindControl(Str(4026));
            for (int count = 0; count < GridViewWisField.Rows.Count; count++) {
                CheckBox cb = (CheckBox)GridViewWisField.Rows[count].Cells[0].FindControl(Str(3894));
                cb.Checked = checkBoxAll.Checked;
            }
        }

        /// <summary>
        /// The header box ends up checked only when every row is checked; with no rows the loop
        /// never runs and it becomes checked.
        /// </summary>
        protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBoxAll = (CheckBox)GridViewWisField.HeaderRow.Cells[0].FindControl(Str(4026));
            bool allChecked = true; // 选中标志
            for (int count = 0; count < GridViewWisField.Rows.Count; count++) {
                CheckBox cb = (CheckBox)GridViewWisField.Rows[count].Cells[0].FindControl(Str(3894));
                allChecked = allChecked && cb.Checked;
            }
            checkBoxAll.Checked = allChecked;
        }

        /// <summary>
        /// Does nothing when already on the first page, avoiding a needless query.
        /// </summary>
        protected void LinkButtonFirst_Click(object sender, EventArgs e)
        {
            DropDownList ddlp = (DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950));
            if (ddlp.SelectedIndex != 0) {
                int pagecount;
                GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], 0, out pagecount);
                GridViewWisField.DataBind();
                FillPager(pagecount, 0);
            }
        }

        /// <summary>
        /// Moves back one page only when the current index is above 0.
        /// </summary>
        protected void LinkButtonPrev_Click(object sender, EventArgs e)
        {
            DropDownList ddlp = (DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950));
            int index = ddlp.SelectedIndex;
            if (index > 0) {
                index--;
                int pagecount;
                GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], index, out pagecount);
                GridViewWisField.DataBind();
                FillPager(pagecount, index);
            }
        }

        /// <summary>
        /// The page count comes from the label FillPager wrote; with a count of 3, index 2 is the
        /// last page and the click does nothing.
        /// </summary>
        protected void LinkButtonNext_Click(object sender, EventArgs e)
        {
            TableCell tc = GridViewWisField.BottomPagerRow.Cells[0];
            DropDownList ddlp = (DropDownList)tc.FindControl(Str(3950));
            int index = ddlp.SelectedIndex;
            int pagecount = int.Parse(((Label)tc.FindControl(Str(10252))).Text);
            if (index < pagecount - 1) {
                index++;
                GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], index, out pagecount);
                GridViewWisField.DataBind();
                FillPager(pagecount, index);
            }
        }

        /// <summary>
        /// The out parameter overwrites pagecount with the fresh count, so FillPager selects the
        /// last page of the current data even if the count changed.
        /// </summary>
        protected void LinkButtonLast_Click(object sender, EventArgs e)
        {
            TableCell tc = GridViewWisField.BottomPagerRow.Cells[0];
            DropDownList ddlp = (DropDownList)tc.FindControl(Str(3950));
            int index = ddlp.SelectedIndex;
            int pagecount = int.Parse(((Label)tc.FindControl(Str(10252))).Text);
            if (index != pagecount - 1) {
                GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], pagecount - 1, out pagecount);
                GridViewWisField.DataBind();
                FillPager(pagecount, pagecount - 1);
            }
        }

        /// <summary>
        /// The dropdown's selected index is used directly as the 0-based page to load.
        /// </summary>
        protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)GridViewWisField.BottomPagerRow.Cells[0].FindControl(Str(3950));
            int index = ddl.SelectedIndex;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], index, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, index);
        }

        /// <summary>
        /// Applies the new page size and keeps the page index if it still exists. With 25 rows on
        /// index 2 at size 10, size 50 gives one page, so index 0 is shown.
        /// </summary>
        protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell tc = GridViewWisField.BottomPagerRow.Cells[0];
            DropDownList ddlp = (DropDownList)tc.FindControl(Str(3982));
            GridViewWisField.PageSize = int.Parse(ddlp.SelectedValue);
            DropDownList ddlg = (DropDownList)tc.FindControl(Str(3950));
            int index = ddlg.SelectedIndex;
            int pagecount;
            GridViewWisField.DataSource = QueryWisField((string)ViewState[Str(9890)], index, out pagecount);
            GridViewWisField.DataBind();
            FillPager(pagecount, index < pagecount ? index : pagecount - 1);
        }

        /// <summary>
        /// Each bind carries only one page of rows, so the grid sees a single page and would hide
        /// its pager; forcing it visible keeps the custom pager usable. A missing pager row is
        /// skipped.
        /// </summary>
        protected void GridViewWisField_DataBound(object sender, EventArgs e)
        {
            if (GridViewWisField.BottomPagerRow == null) return;
            GridViewWisField.BottomPagerRow.Visible = true;
        }

        /// <summary>
        /// Widens the edit text boxes in columns 2 to 5 to their measured text width, with a
        /// 47-pixel minimum. A measured 30.6 truncates to 30 and is raised to 47; 120.4 gives 120.
        /// </summary>
        protected void GridViewWisField_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Alternate rows in edit mode carry the combined Alternate|Edit flags, so both states
            // are tested.
            if (!(e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))) return;
            for (int i = 2; i < 6; i++) {
                if (e.Row.Cells[i].Controls.Count == 0) continue;
                TextBox txt = e.Row.Cells[i].Controls[0] as TextBox;
                if (txt == null) continue;
                // The bitmap only supplies a Graphics for MeasureString; its size does not limit
                // the measurement.
                Bitmap bitmap = new Bitmap(200, 20);
                Graphics g = Graphics.FromImage(bitmap);
                Font f = new Font(Str(14910), 10.5f);            // g 和 f 用于测量字符串宽度
                SizeF size = g.MeasureString(txt.Text, f);
                f.Dispose();
                g.Dispose();
                bitmap.Dispose();
                int width = (int)size.Width;
                txt.Width = Unit.Pixel(width > 47 ? width : 47);
            }
        }

        /// <summary>
        /// Resets the dialog's message style so earlier feedback is not shown when the dialog
        /// opens.
        /// </summary>
        protected void LinkButtonAddTemplate_Click(object sender, EventArgs e)
        {
            addNodeMessage.Style.Add(Str(5846), Str(9988));
        }

        /// <summary>
        /// Prefills the rename box with the current template name.
        /// </summary>
        protected void LinkButtonEditNode_Click(object sender, EventArgs e)
        {
            editNodeMessage.Style.Add(Str(5846), Str(9988));
            textEditNode.Value = TreeViewTemplate.SelectedNode.Text;
        }

        /// <summary>
        /// The new template id and sequence are each the maximum plus one, or 1 when the maximum is
        /// empty. After the name passes validation, the template row is inserted, a second
        /// statement runs for the new id, and a node is added under the root without being
        /// selected.
        /// </summary>
        protected void ButtonAddNodeOk_Click(object sender, EventArgs e)
        {
            Data data = new Data();
            DataTable dt = data.Inquiry(Str(18172)).Tables[0];
            DataTable dt2 = data.Inquiry(Str(18232)).Tables[0];

            int tid;
            if (dt.Rows[0][0].ToString() == "") tid = 1;
            else tid = (int)dt.Rows[0][0] + 1;

            int sid;
            if (dt2.Rows[0][0].ToString() == "") sid = 1;
            else sid = (int)dt2.Rows[0][0] + 1;

            if (!ValidateNewNodeName(textAddNode.Value)) return;

            data.Edit(string.Concat(new object[] {
                Str(18300), tid, Str(5660), SqlText(textAddNode.Value), Str(18428), sid, Str(5692) }));
            data.Edit(Str(18444) + tid + Str(18484));

            TreeNode tn = new TreeNode();
            tn.Text = textAddNode.Value;
            tn.Value = tid.ToString(CultureInfo.InvariantCulture);
            TreeViewTemplate.Nodes[0].ChildNodes.Add(tn);
            addNodeCheck.Src = Str(5816);
            addNodeTips.InnerText = Str(18818);
            addNodeMessage.Attributes.Add(Str(10126), Str(10140));
            addNodeMessage.Style.Add(Str(5846), Str(10182));
        }

        /// <summary>
        /// Renames the template row by id and then updates the selected node's text to the new
        /// name.
        /// </summary>
        protected void ButtonEditNodeOk_Click(object sender, EventArgs e)
        {
            TreeNode tn = TreeViewTemplate.SelectedNode;
            string changedname = textEditNode.Value;
            string nodevalue = TreeViewTemplate.SelectedValue;

            if (!ValidateEditNodeName(changedname, nodevalue)) return;

            new Data().Edit(Str(18836) + SqlText(changedname) + Str(11394) + nodevalue);
            tn.Text = changedname;
            editNodeCheck.Src = Str(5816);
            editNodeTips.InnerText = Str(15448);
            editNodeMessage.Attributes.Add(Str(10126), Str(10140));
            editNodeMessage.Style.Add(Str(5846), Str(10182));
        }

        /// <summary>
        /// Refuses to delete the only remaining template, since the grid handlers all read the
        /// selected node.
        /// </summary>
        protected void LinkButtonDeleteNode_Click(object sender, EventArgs e)
        {
            if (TreeViewTemplate.Nodes[0].ChildNodes.Count == 1) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(18904));
                return;
            }

            // Records are deleted by the selected id before the node is removed from the tree.
            DeleteTemplateRecords();
            TreeNode tn = TreeViewTemplate.SelectedNode;
            TreeNode ptn = tn.Parent;
            // The previous sibling is found before removal, which changes the collection. It is
            // selected afterwards, or the parent is selected when the deleted node was first.
            TreeNode ptnn = new Utils().FindPreviousNode(tn, ptn == null ? TreeViewTemplate.Nodes : ptn.ChildNodes);
            if (ptn != null)
                ptn.ChildNodes.Remove(tn);
            else
                TreeViewTemplate.Nodes.Remove(tn);
            if (ptnn != null)
                ptnn.Select();
            else
                ptn.Select();
        }

        /// <summary>
        /// Swaps the stored order values of the selected node and its previous sibling with two
        /// updates, then rebuilds the tree from the database.
        /// </summary>
        protected void LinkButtonUpNode_Click(object sender, EventArgs e)
        {
            TreeNode tn = TreeViewTemplate.SelectedNode;
            TreeNode ptn = tn.Parent;
            TreeNode ptnn = new Utils().FindPreviousNode(tn, ptn == null ? TreeViewTemplate.Nodes : ptn.ChildNodes);
            if (ptnn == null) return;

            Data data = new Data();
            object value1 = data.Inquiry(Str(18934) + tn.Value).Tables[0].Rows[0][0];
            object value2 = data.Inquiry(Str(18934) + ptnn.Value).Tables[0].Rows[0][0];

            data.Edit(string.Concat(new object[] { Str(19016), value2, Str(12742), tn.Value }));
            data.Edit(string.Concat(new object[] { Str(19016), value1, Str(12742), ptnn.Value }));

            TreeViewTemplate.Nodes.Clear();
            BuildTree(0, null, data.Inquiry(Str(17012)).Tables[0]);
            TreeViewTemplate.ExpandAll();
            // Reselection is by text, which relies on the name validators refusing names already
            // found in the table.
            new Utils().FindNodeByNodeText(tn.Text, TreeViewTemplate.Nodes).Select();
        }

        /// <summary>
        /// Same swap as LinkButtonUpNode_Click, but with the next sibling.
        /// </summary>
        protected void LinkButtonDownNode_Click(object sender, EventArgs e)
        {
            TreeNode tn = TreeViewTemplate.SelectedNode;
            TreeNode ptn = tn.Parent;
            TreeNode ptnn = new Utils().FindNextNode(tn, ptn == null ? TreeViewTemplate.Nodes : ptn.ChildNodes);
            if (ptnn == null) return;

            Data data = new Data();
            object value1 = data.Inquiry(Str(18934) + tn.Value).Tables[0].Rows[0][0];
            object value2 = data.Inquiry(Str(18934) + ptnn.Value).Tables[0].Rows[0][0];

            data.Edit(string.Concat(new object[] { Str(19016), value2, Str(12742), tn.Value }));
            data.Edit(string.Concat(new object[] { Str(19016), value1, Str(12742), ptnn.Value }));

            TreeViewTemplate.Nodes.Clear();
            BuildTree(0, null, data.Inquiry(Str(17012)).Tables[0]);
            TreeViewTemplate.ExpandAll();
            new Utils().FindNodeByNodeText(tn.Text, TreeViewTemplate.Nodes).Select();
        }

        /// <summary>
        /// Builds the tree recursively from a flat table by filtering on parent id. Rows (1, parent
        /// 0), (2, parent 1) and (3, parent 1) give root 1 with children 2 and 3. Sibling order
        /// follows the table's row order because no sort is set.
        /// </summary>
        private void BuildTree(int parentId, TreeNode parent, DataTable table)
        {
            DataView view = new DataView(table);
            view.RowFilter = Str(2222) + parentId; // 筛选具有相同父节点的行

            foreach (DataRowView rowView in view) {
                TreeNode node = new TreeNode();
                node.Text = (string)rowView[Str(15832)];
                node.Value = rowView[Str(2214)].ToString();
                if (parent != null)
                    parent.ChildNodes.Add(node);
                else
                    TreeViewTemplate.Nodes.Add(node);
                BuildTree((int)rowView[Str(2214)], node, table);
            }
        }

        /// <summary>
        /// Two delete statements keyed by the selected node's id remove the template's records.
        /// </summary>
        private void DeleteTemplateRecords()
        {
            string id = TreeViewTemplate.SelectedValue;
            Data data = new Data();
            data.Edit(Str(19078) + id);
            data.Edit(Str(19146) + id);
        }

        /// <summary>
        /// With an empty condition only the template-name condition is used; otherwise the user
        /// fragment is joined to it. PagingX returns one page of rows for the given page size and
        /// index and sets pageCount.
        /// </summary>
        private DataTable QueryWisField(string condition, int pageIndex, out int pageCount)
        {
            string key = TreeViewTemplate.SelectedNode.Text;

            if (condition == "") condition = Str(19228) + SqlText(key) + Str(228);
            else condition = condition + Str(19182) + SqlText(key) + Str(228);
            int pageSize = GridViewWisField.PageSize;
            return new Data().PagingX(Str(19264), Str(10660), condition, Str(19284), pageSize, pageIndex, out pageCount).Tables[0];
        }

        /// <summary>
        /// Every call follows a DataBind, which recreates the pager controls, so the page list
        /// starts empty and items do not pile up. Callers clamp pageIndex to stay within the list.
        /// </summary>
        private void FillPager(int pageCount, int pageIndex)
        {
            if (GridViewWisField.BottomPagerRow == null) return;
            TableCell tc = GridViewWisField.BottomPagerRow.Cells[0];
            DropDownList ddls = (DropDownList)tc.FindControl(Str(3982));
            ddls.SelectedValue = GridViewWisField.PageSize.ToString(CultureInfo.InvariantCulture);
            Label l = (Label)tc.FindControl(Str(10252));
            // This label is the page count that the add and next/last handlers read back.
            l.Text = pageCount.ToString(CultureInfo.InvariantCulture);
            DropDownList ddl = (DropDownList)tc.FindControl(Str(3950));
            for (int p = 0; p < pageCount; p++) {
                ListItem li = new ListItem((p + 1).ToString(CultureInfo.InvariantCulture));
                ddl.Items.Add(li);
            }
            ddl.SelectedIndex = pageIndex;
        }

        /// <summary>
        /// Rejects an empty name, then reserved names (the first compared after ToUpper, the others
        /// exactly), then a name the query already finds for this template name.
        /// </summary>
        private bool ValidateNewField(string field, string tmplname)
        {
            if (field == "") {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(19308));
                return false;
            }
            if (field.ToUpper() == Str(2214) || field == Str(2430) || field == Str(2440)
                || field == Str(2448) || field == Str(2456) || field == Str(2462)) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(19330));
                return false;
            }

            string[] str = new string[5];
            str[0] = Str(19364);
            str[1] = SqlText(field);
            str[2] = Str(19460);
            str[3] = SqlText(tmplname);
            str[4] = Str(228);

            if (new Data().Inquiry(string.Concat(str)).Tables[0].Rows.Count != 0) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(19508));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same checks as ValidateNewField, but the duplicate query is keyed by template id and
        /// excludes the row's own id.
        /// </summary>
        private bool ValidateFieldUpdate(string field, string tmplid, string id)
        {
            if (field == "") {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(15970));
                return false;
            }
            if (field.ToUpper() == Str(2214) || field == Str(2430) || field == Str(2440)
                || field == Str(2448) || field == Str(2456) || field == Str(2462)) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(19330));
                return false;
            }

            string[] str = new string[6];
            str[0] = Str(19364);
            str[1] = SqlText(field);
            str[2] = Str(19460);
            str[3] = tmplid;
            str[4] = Str(16254);
            str[5] = id;

            if (new Data().Inquiry(string.Concat(str)).Tables[0].Rows.Count != 0) {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, Str(19546));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Problems appear as error feedback inside the add dialog, not as a message box; a name
        /// the query already finds is refused.
        /// </summary>
        private bool ValidateNewNodeName(string name)
        {
            if (name == "") {
                addNodeCheck.Src = Str(16406);
                addNodeTips.InnerText = Str(19588);
                addNodeMessage.Attributes.Add(Str(10126), Str(16464));
                addNodeMessage.Style.Add(Str(5846), Str(10182));
                return false;
            }

            string sql = Str(19610) + SqlText(name) + Str(228);
            if (new Data().Inquiry(sql).Tables[0].Rows.Count != 0) {
                addNodeCheck.Src = Str(16406);
                addNodeTips.InnerText = Str(19698);
                addNodeMessage.Attributes.Add(Str(10126), Str(16464));
                addNodeMessage.Style.Add(Str(5846), Str(10182));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The duplicate query excludes the node's own id, so saving an unchanged name passes.
        /// </summary>
        private bool ValidateEditNodeName(string name, string nodevalue)
        {
            if (name == "") {
                editNodeCheck.Src = Str(16406);
                editNodeTips.InnerText = Str(16442);
                editNodeMessage.Attributes.Add(Str(10126), Str(16464));
                editNodeMessage.Style.Add(Str(5846), Str(10182));
                return false;
            }

            string sql = Str(19610) + SqlText(name) + Str(16254) + nodevalue;
            if (new Data().Inquiry(sql).Tables[0].Rows.Count != 0) {
                editNodeCheck.Src = Str(16406);
                editNodeTips.InnerText = Str(16542);
                editNodeMessage.Attributes.Add(Str(10126), Str(16464));
                editNodeMessage.Style.Add(Str(5846), Str(10182));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. Null passes through.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Every SQL fragment, control name and message in this page comes from the resource string
        /// table by numeric id.
        /// </summary>
        private static string Str(int id)
        {
            return (string)ResourceStrings.StringTable.GetString(id);
        }
    }
}
