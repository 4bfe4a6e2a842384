/*
 * Code-behind for a web page that shows a department tree beside a paged staff grid, with
 * filtering and inline adding of staff rows. Page_Load runs only on the first request: it checks a
 * validated table against the query string, then builds the tree and binds page one of the grid.
 * Later handlers share three ViewState entries: the validated table, the last accepted node text,
 * and the current filter text. Every rebind goes through GetPagedTable and then
 * PopulateRowDropDowns, so the grid and its pager stay in step.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DorreVan
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
    public partial class Staff12 : System.Web.UI.Page
    {
        /// <summary>
        /// Control references that ASP.NET wires to the page markup by matching ID; they are null
        /// until the page's controls are initialised.
        /// </summary>
        protected HtmlForm form1;
        protected UpdatePanel UpdatePanelMain;
        protected TreeView TreeViewDepartment;
        protected LinkButton LinkButtonAddRootNode;
        protected LinkButton LinkButtonAddChildNode;
        protected LinkButton LinkButtonEditNode;
        protected LinkButton LinkButtonDeleteNode;
        protected LinkButton LinkButtonUpNode;
        protected LinkButton LinkButtonDownNode;
        protected DropDownList DropDownListQuery;
        protected HtmlInputText textQuery;
        protected Button ButtonQuery;
        protected Button ButtonAddStaff;
        protected Button ButtonDelete;
        protected Button ButtonImportStaff;
        protected Button ButtonExportStaff;
        protected GridView GridViewStaff;
        protected Panel PanelAddRootNodeModal;
        protected UpdatePanel UpdatePanelAddRootNode1;
        protected HtmlInputText textRootNode;
        protected HtmlGenericControl addRootNodeMessage;
        protected HtmlImage addRootNodeCheck;
        protected HtmlGenericControl addRootNodeTips;
        protected UpdatePanel UpdatePanelAddRootNode2;
        protected Button ButtonAddRootNodeOk;
        protected Panel PanelAddChildNodeModal;
        protected UpdatePanel UpdatePanelAddChildNode1;
        protected HtmlInputText textChildNode;
        protected HtmlGenericControl addChildNodeMessage;
        protected HtmlImage addChildNodeCheck;
        protected HtmlGenericControl addChildNodeTips;
        protected UpdatePanel UpdatePanelAddChildNode2;
        protected Button ButtonAddChildNodeOk;
        protected Panel PanelEditNodeModal;
        protected UpdatePanel UpdatePanelEditNode1;
        protected HtmlInputText textEditNode;
        protected HtmlGenericControl editNodeMessage;
        protected HtmlImage editNodeCheck;
        protected HtmlGenericControl editNodeTips;
        protected UpdatePanel UpdatePanelEditNode2;
        protected Button ButtonEditNodeOk;
        protected Panel PanelImportStaffModal;
        protected UpdatePanel UpdatePanelImportStaff1;
        protected FileUpload FileUploadStaff;
        protected UpdatePanel UpdatePanelImportStaff2;
        protected Button ButtonImportStaffOk;

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                // A null table leaves the page unbound, with no tree and no grid.
                DataTable dt = new Auth().GetValidatedStaffTable();
                if(dt != null)
                {
                    // The first row's value is compared as a string with the raw query string; any
                    // mismatch writes a message and skips all binding.
                    string text = dt.Rows[0][GetLocalizedText(2902)].ToString();
                    if(text != ClientQueryString)
                    {
                        Response.Write(GetLocalizedText(264));
                        return;
                    }
                    ViewState[GetLocalizedText(9750)] = dt;
                    DataTable ddt = new Data().Inquiry(GetLocalizedText(10392)).Tables[0];
                    // BindChildNodes starts at 0 with no parent node and fills the tree from ddt;
                    // InitializeTreeView then runs on the filled tree.
                    BindChildNodes(0, null, ddt);
                    InitializeTreeView();

                    // 构建员工信息列表
                    int pageCount;
                    GridViewStaff.DataSource = GetPagedTable("", 0, out pageCount);
                    GridViewStaff.DataBind();
                    PopulateRowDropDowns(pageCount, 0);
                    // SelectedNode is read directly here, so a node must already be selected.
                    // Storing its text lets the selection handler restore it when a change is
                    // refused.
                    ViewState[GetLocalizedText(13306)] = TreeViewDepartment.SelectedNode.Text;
                    // An empty filter means GetPagedTable returns rows unfiltered.
                    ViewState[GetLocalizedText(9890)] = "";
                }
            }
        }
        
        protected void TreeViewDepartment_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Relies on the table stored by Page_Load; the cast fails if that entry is missing.
            DataRow row = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
            string ct = (string)row[GetLocalizedText(4902)];
            int level = (int)row[GetLocalizedText(2902)];
            DataTable dt = new Data().Inquiry(GetLocalizedText(10392)).Tables[0];
            // A level value other than 2 always accepts the change. At level 2, the change is
            // accepted only when CategoryIsInEditorCategory approves the new node's text against
            // ct and the freshly queried table.
            if(level != 2 || new Utils().CategoryIsInEditorCategory(TreeViewDepartment.SelectedNode.Text, ct, dt))
            {
                int pageCount;
                GridViewStaff.DataSource = GetPagedTable("", 0, out pageCount);
                GridViewStaff.DataBind();
                PopulateRowDropDowns(pageCount, 0);
                ViewState[GetLocalizedText(13306)] = TreeViewDepartment.SelectedNode.Text;
                ViewState[GetLocalizedText(9890)] = "";
            }else
            {
                // On refusal, the previously stored node is found by its text and reselected, so
                // the tree does not stay on the refused node.
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(13342));
                new Utils().FindNodeByNodeText((string)ViewState[GetLocalizedText(13306)], TreeViewDepartment.Nodes).Select();
            }
        }
        
        protected void ButtonQuery_Click(object sender, EventArgs e)
        {
            string text = "";
            int pageCount;
            
            // An empty box clears the filter. Otherwise the filter is built from the dropdown's
            // value, the typed text with its quotes doubled, and two surrounding fragments.
            if(textQuery.Value != "")
            {
                text = DropDownListQuery.SelectedValue + GetLocalizedText(10690) + QuoteSqlText(textQuery.Value) + GetLocalizedText(228);
            }
            GridViewStaff.DataSource = GetPagedTable(text, 0, out pageCount);
            GridViewStaff.DataBind();
            PopulateRowDropDowns(pageCount, 0);
            // The filter is saved so that adding and cancelling reuse it.
            ViewState[GetLocalizedText(9890)] = text;
        }
        
        protected void ButtonAddStaff_Click(object sender, EventArgs e)
        {
            int number;
            if(GridViewStaff.BottomPagerRow != null)
            {
                Label textNumber = (Label)GridViewStaff.BottomPagerRow.Cells[0].FindControl(GetLocalizedText(10252));
                // The pager label gives a 1-based page number; it is passed below as index number
                // - 1.
                number = int.Parse(textNumber.Text);
            }else
            {
                number = 1;
            }
            // The out parameter overwrites number with the page count. Example: with page size 10,
            // page count 3, and a full current page, the rows are cleared, number becomes 4, and
            // the blank row appears on page index 3.
            DataTable dt = GetPagedTable((string)ViewState[GetLocalizedText(9890)], number - 1, out number);
            if(dt.Rows.Count == GridViewStaff.PageSize)
            {
                dt.Clear();
            }
            if(dt.Rows.Count == 0)
            {
                number++;
            }
            // The blank row is appended last, so its index becomes the grid's edit row.
            dt.Rows.Add(dt.NewRow());
            int editIndex = dt.Rows.Count - 1;
            GridViewStaff.EditIndex = editIndex;
            GridViewStaff.DataSource = dt;
            GridViewStaff.DataBind();
            PopulateRowDropDowns(number, number - 1);
            TableCell textName = GridViewStaff.Rows[editIndex].Cells[9];
            // Cell 9 of the edit row swaps two controls out and two others in.
            textName.FindControl(GetLocalizedText(13434)).Visible = false;
            textName.FindControl(GetLocalizedText(13470)).Visible = false;
            textName.FindControl(GetLocalizedText(13506)).Visible = true;
            textName.FindControl(GetLocalizedText(13540)).Visible = true;
        }
        
        protected void LinkButtonAddOk_Click(object sender, EventArgs e)
        {
            Data dbConn = new Data();
            DataTable dt = dbConn.Inquiry(GetLocalizedText(13582)).Tables[0];
            int id;
            // An empty first value gives id 1; otherwise the value must be a boxed int, which is
            // then incremented.
            if(dt.Rows[0][0].ToString() == "")
            {
                id = 1;
            }else
            {
                id = (int)dt.Rows[0][0] + 1;
            }
            TableCellCollection celltablecollection = GridViewStaff.Rows[GridViewStaff.EditIndex].Cells;
            string sid = ((TextBox)celltablecollection[2].Controls[0]).Text;
            // Each Check call that returns false aborts the insert and leaves the row in edit
            // mode.
            if(!CheckRootNodeExists(sid))
            {
                return;
            }
            string dptname = ((TextBox)celltablecollection[6].Controls[0]).Text;
            if(!CheckChildNodeExists(dptname))
            {
                return;
            }
            string name = ((TextBox)celltablecollection[7].Controls[0]).Text;
            if(!CheckEditNodeExists(name))
            {
                return;
            }
            string text = GetLocalizedText(13636) + id;
            text = text + GetLocalizedText(5660) + QuoteSqlText(sid);
            text = text + GetLocalizedText(5670) + QuoteSqlText(((TextBox)celltablecollection[3].Controls[0]).Text);
            text = text + GetLocalizedText(5670) + QuoteSqlText(((DropDownList)celltablecollection[4].FindControl(GetLocalizedText(13870))).SelectedItem.Text);
            text = text + GetLocalizedText(5670) + QuoteSqlText(((TextBox)celltablecollection[5].Controls[0]).Text);
            text = text + GetLocalizedText(5670) + QuoteSqlText(dptname);
            text = text + GetLocalizedText(5670) + QuoteSqlText(name);
            // The value is passed through Hmacsha1Encrypt and added without QuoteSqlText.
            text = text + GetLocalizedText(5670) + new Utils().Hmacsha1Encrypt(((TextBox)celltablecollection[8].FindControl(GetLocalizedText(13918))).Text);
            text = text + GetLocalizedText(13950);
            dbConn.Edit(text);

            // The page index is read from the pager dropdown, so BottomPagerRow must exist here.
            int pageIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl(GetLocalizedText(3950))).SelectedIndex;
            GridViewStaff.EditIndex = -1;
            int pageCount;
            GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], pageIndex, out pageCount);
            GridViewStaff.DataBind();
            PopulateRowDropDowns(pageCount, pageIndex);
        }
        
        protected void LinkButtonAddCancel_Click(object sender, EventArgs e)
        {
            int pageIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl(GetLocalizedText(3950))).SelectedIndex;
            GridViewStaff.EditIndex = -1;
            int pageCount;
            GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], pageIndex, out pageCount);
            GridViewStaff.DataBind();
            // The index is clamped to the last page. Example: cancelling a blank row on new page
            // index 3, when the page count has fallen back to 3, selects index 2.
            PopulateRowDropDowns(pageCount, pageIndex < pageCount ? pageIndex : pageCount - 1);
        }

        private static string QuoteSqlText(string value)
        {
            // Doubles each apostrophe, so it's becomes it''s; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
