/*
 * Handles the paging controls, the edit-row setup and the department-node dialog buttons of a page
 * that lists staff in a GridView. Each pager handler follows the same path. It finds controls in
 * the first cell of the bottom pager row and reads the page index from a drop-down's selected
 * position and the page count from a label. It then calls GetPagedTable with a query string kept
 * in ViewState, rebinds the grid, and calls PopulateRowDropDowns to rebuild the pager. Edit rows
 * get a department drop-down built from TreeViewDepartment and textboxes sized to their text. The
 * node buttons add a style entry to message elements.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class Staff12 : System.Web.UI.Page
    {
        /// <summary>
        /// Moves forward one page. When the pager already shows the last page, nothing is rebound.
        /// For example, with pageIndex 2 and pageCount 5, page 3 is fetched and bound.
        /// </summary>
        protected void LinkButtonNext_Click(object sender, EventArgs e)
        {
            TableCell firstCell = GridViewStaff.BottomPagerRow.Cells[0];
            DropDownList dropDownListGo = (DropDownList)firstCell.FindControl(GetLocalizedText(3950));
            int pageIndex = dropDownListGo.SelectedIndex;
            Label labelPageCount = (Label)firstCell.FindControl(GetLocalizedText(10252));
            int pageCount = Int32.Parse(labelPageCount.Text);

            if (pageIndex < pageCount - 1)
            {
                pageIndex++;
                GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], pageIndex, out pageCount);
                GridViewStaff.DataBind();
                PopulateRowDropDowns(pageCount, pageIndex);
            }
        }

        /// <summary>
        /// Jumps to the final page. The handler does nothing if the drop-down already shows that
        /// page.
        /// </summary>
        protected void LinkButtonLast_Click(object sender, EventArgs e)
        {
            TableCell firstCell = GridViewStaff.BottomPagerRow.Cells[0];
            DropDownList dropDownListGo = (DropDownList)firstCell.FindControl(GetLocalizedText(3950));
            int pageIndex = dropDownListGo.SelectedIndex;
            Label labelPageCount = (Label)firstCell.FindControl(GetLocalizedText(10252));
            int pageCount = Int32.Parse(labelPageCount.Text);

            if (pageIndex != pageCount - 1)
            {
                // pageCount - 1 is passed in as the target index and pageCount is then overwritten by
                // the out argument, so the later call reads the refreshed page count.
                GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], pageCount - 1, out pageCount);
                GridViewStaff.DataBind();
                PopulateRowDropDowns(pageCount, pageCount - 1);
            }
        }

        /// <summary>
        /// The position of the selected item is used directly as the zero-based page index.
        /// </summary>
        protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
        {
            int pageIndex = 0;

            DropDownList dropDownListGo = (DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl(GetLocalizedText(3950));
            pageIndex = dropDownListGo.SelectedIndex;

            int pageCount;
            GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], pageIndex, out pageCount);
            
            GridViewStaff.DataBind();

            PopulateRowDropDowns(pageCount, pageIndex);
        }

        /// <summary>
        /// The new PageSize is set before fetching, so the fetch and the page count use the new
        /// size.
        /// </summary>
        protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            TableCell firstCell = GridViewStaff.BottomPagerRow.Cells[0];
            DropDownList dropDownListPageSize = (DropDownList)firstCell.FindControl(GetLocalizedText(3982));
            GridViewStaff.PageSize = Int32.Parse(dropDownListPageSize.SelectedValue);

            DropDownList dropDownListGo = (DropDownList)firstCell.FindControl(GetLocalizedText(3950));
            int pageIndex = dropDownListGo.SelectedIndex;
            int pageCount;

            GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], pageIndex, out pageCount);

            GridViewStaff.DataBind();
            // The old index can exceed the new page count, so only the pager is clamped. With
            // index 4 and a new count of 3, the pager shows index 2.
            PopulateRowDropDowns(pageCount, pageIndex < pageCount ? pageIndex : pageCount - 1);
        }

        /// <summary>
        /// Forces the bottom pager row to show whenever the grid has one, so the pager controls
        /// stay available. If there is no pager row, the handler returns.
        /// </summary>
        protected void GridViewStaff_DataBound(object sender, EventArgs e)
        {
            if (GridViewStaff.BottomPagerRow == null)
            {
                return;
            }

            GridViewStaff.BottomPagerRow.Visible = true;
        }

        protected void GridViewStaff_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only rows in edit state, plain or alternating, go on to get the drop-down and the
            // textbox sizing.
            if (e.Row.RowState != (DataControlRowState.Alternate | DataControlRowState.Edit) && e.Row.RowState != DataControlRowState.Edit)
            {
                return;
            }

            DropDownList department = (DropDownList)e.Row.Cells[4].FindControl(GetLocalizedText(13870));
            // The first row of the table kept in ViewState supplies the current user's level and
            // department name.
            DataRow dr = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
            int userLevel = (int)dr[GetLocalizedText(2902)];
            string nodeText = (string)dr[GetLocalizedText(4902)];
            TreeNode currentNode = new Utils().FindNodeByNodeText(nodeText, TreeViewDepartment.Nodes);

            // 绑定科室树
            ListItemCollection departmentItemList = new ListItemCollection();
            // Level 1 gets the items of every root node in the tree. Any other level gets only the
            // subtree under its own department node.
            if (userLevel == 1)
            {
                for (int t = 0; t < TreeViewDepartment.Nodes.Count; t++)
                {
                    TreeNode treeNodeDepartment = TreeViewDepartment.Nodes[t];
                    ListItemCollection cNodeLists = new Utils().GetTreeNodeListItemCollection(treeNodeDepartment);
                    for (int i = 0; i < cNodeLists.Count; i++)
                    {
                        departmentItemList.Add(cNodeLists[i]);
                    }
                }
            }
            else
            {
                departmentItemList = new Utils().GetTreeNodeListItemCollection(currentNode);
            }

            // When the row's data key is empty, selectedText stays null and no department item is
            // marked selected.
            string keyValue = GridViewStaff.DataKeys[e.Row.RowIndex][GetLocalizedText(2214)].ToString();
            string selectedText = null;
            if (keyValue != "")
            {
                int pageCount;
                // The query is built by joining a text prefix with the key. The name comes from
                // the first row of the result.
                selectedText = (string)GetPagedTable(GetLocalizedText(10220) + keyValue, 0, out pageCount).Rows[0][GetLocalizedText(4902)];
            }

            // Only the first item whose text equals the stored name is marked selected, so
            // duplicate department names still give one selected item.
            for (int i = 0; i < departmentItemList.Count; i++)
            {
                if (departmentItemList[i].Text == selectedText)
                {
                    departmentItemList[i].Selected = true;
                    selectedText = null;
                }
                department.Items.Add(departmentItemList[i]);
            }

            // Columns 2 to 7 are checked. Any cell whose first control is a TextBox is widened to
            // fit its text, with a floor of 47 pixels. A measured width of 30.6 becomes 30 and
            // then 47, and 120.4 becomes 120.
            for (int columIndex = 2; columIndex < 8; columIndex++)
            {
                TextBox textBoxOfName = e.Row.Cells[columIndex].Controls[0] as TextBox;

                if (textBoxOfName != null)
                {
                    // The bitmap exists only to supply a Graphics object for MeasureString. The
                    // font, graphics and bitmap are disposed right after measuring.
                    Bitmap bitmap = new Bitmap(200, 20);
                    Graphics g = Graphics.FromImage(bitmap);
                    Font font = new Font(GetLocalizedText(14910), 10.5F);
                    SizeF sizeF = g.MeasureString(textBoxOfName.Text, font);
                    font.Dispose();
                    g.Dispose();
                    bitmap.Dispose();
                    int allCellWidth = (int)sizeF.Width;
                    textBoxOfName.Width = Unit.Pixel(allCellWidth > 47 ? allCellWidth : 47);
                }
            }
        }

        /// <summary>
        /// Adds one style entry to the root-node message element. The same key and value are used
        /// by the child-node and edit-node handlers.
        /// </summary>
        protected void LinkButtonAddRootNode_Click(object sender, EventArgs e)
        {
            this.addRootNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(9988));
        }

        protected void LinkButtonAddChildNode_Click(object sender, EventArgs e)
        {
            this.addChildNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(9988));
        }

        protected void LinkButtonEditNode_Click(object sender, EventArgs e)
        {
            DataRow dr = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
            int userLevel = (int)dr[GetLocalizedText(2902)];
            string userDepartment = (string)dr[GetLocalizedText(4902)];

            // SelectedNode is used without a null check, so a tree node must be selected. A
            // level-2 user may not edit their own department node: the tree is reset, a message is
            // shown, and the handler returns before the dialog is styled.
            if (userLevel == 2 && TreeViewDepartment.SelectedNode.Text == userDepartment)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(14944));
                return;
            }

            // Runs a script and styles the edit dialog. The edit field is then pre-filled with the
            // selected node's current text.
            new Utils().ScriptExecute2(UpdatePanelMain, GetLocalizedText(14982));
            this.editNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(9988));
            textEditNode.Value = TreeViewDepartment.SelectedNode.Text;
        }
    }
}
