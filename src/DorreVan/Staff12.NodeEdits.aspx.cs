/*
 * Handles the staff page's department tree: adding a root or child node, renaming the selected
 * node and deleting it. Each add or rename first passes the name through a feedback check. If the
 * check passes, the method joins alternating labels and values into one command string, hands it
 * to Data.Edit, mirrors the change in TreeViewDepartment and shows a green success message. Rename
 * and delete then rebind GridViewStaff from the query held in ViewState["GridViewStaffView"],
 * keeping the pager's page where it still exists. A new node's code and sort number are one above
 * the current highest values in Staff.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

namespace DorreVan
{
    public partial class Staff12 : System.Web.UI.Page
    {
        /// <summary>
        /// 增加根节点后的处理方法。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonAddRootNodeOk_Click(object sender, EventArgs e)
        {
            Data data = new Data();

            TreeNode node = new TreeNode();

            string name = textRootNode.Value;

            // Because the rows are sorted descending, the first row holds the current highest
            // code.
            DataTable table = data.Inquiry("SELECT IdentificationCode FROM [Staff] ORDER BY IdentificationCode DESC").Tables[0];

            // An empty Staff table, or an empty-text first value, falls back to 1. With a highest
            // code of 41 the new node gets 42.
            int code = (table.Rows.Count > 0 && table.Rows[0][0].ToString() != "" ? int.Parse(table.Rows[0][0].ToString()) + 1 : 1);

            DataTable table1 = data.Inquiry("SELECT SortNo FROM [Staff] ORDER BY SortNo DESC").Tables[0];

            // SortNo is counted separately from the code, so a highest SortNo of 7 gives 8 even
            // when the new code is 42.
            int sort = (table1.Rows.Count > 0 && table1.Rows[0][0].ToString() != "" ? int.Parse(table1.Rows[0][0].ToString()) + 1 : 1);

            // When UpdateAddNodeFeedback returns false, nothing is written, the tree is unchanged
            // and the code and sort values read above are dropped.
            if (UpdateAddNodeFeedback(name))
            {
                object[] parameters = new object[7];

                parameters[0] = "@Name";
                parameters[1] = code;
                parameters[2] = "@ParentCode";
                // Single quotes in the name are doubled before going into the command text, so
                // O'Neil becomes O''Neil.
                parameters[3] = name.Replace("'", "''");
                parameters[4] = "@Notes";
                parameters[5] = sort;
                parameters[6] = "@IsNavigation";

                // string.Concat keeps the array order and adds no separators. With code 42, name
                // Sales and sort 8 the text is @Name42@ParentCodeSales@Notes8@IsNavigation.
                string command = string.Concat(parameters);

                data.Edit(command);

                node.Text = name;

                node.Value = code.ToString();

                TreeViewDepartment.Nodes.Add(node);

                addRootNodeCheck.Attributes["src"] = "Icon/Images/validate.png";

                addRootNodeTips.InnerText = "添加成功";

                addRootNodeMessage.Attributes["class"] = "messageLabel";

                addRootNodeMessage.Style.Add("color", "Green");
            }
        }

        /// <summary>
        /// 增加子节点后的处理方法。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonAddChildNodeOk_Click(object sender, EventArgs e)
        {
            Data data = new Data();

            TreeNode node = new TreeNode();

            string name = textChildNode.Value;

            DataTable table = data.Inquiry("SELECT IdentificationCode FROM [Staff] ORDER BY IdentificationCode DESC").Tables[0];

            int code = (table.Rows.Count > 0 && table.Rows[0][0].ToString() != "" ? int.Parse(table.Rows[0][0].ToString()) + 1 : 1);

            DataTable table1 = data.Inquiry("SELECT SortNo FROM [Staff] ORDER BY SortNo DESC").Tables[0];

            int sort = (table1.Rows.Count > 0 && table1.Rows[0][0].ToString() != "" ? int.Parse(table1.Rows[0][0].ToString()) + 1 : 1);

            // SelectedValue is parsed as an int node code before the feedback check, so an empty
            // selection makes int.Parse throw a FormatException even if the name would be
            // rejected.
            int parentCode = int.Parse(TreeViewDepartment.SelectedValue);

            if (UpdateAddNodeFeedback(name))
            {

                // The root layout is extended here with the parent code and the
                // @SelectedParentCode label, and that order carries straight into the concatenated
                // text.
                object[] parameters = new object[9];

                parameters[0] = "@Name";
                parameters[1] = code;
                parameters[2] = "@ParentCode";
                parameters[3] = name.Replace("'", "''");
                parameters[4] = "@Notes";
                parameters[5] = parentCode;
                parameters[6] = "@SelectedParentCode";
                parameters[7] = sort;
                parameters[8] = "@IsNavigation";

                string command = string.Concat(parameters);

                data.Edit(command);

                node.Text = name;

                node.Value = code.ToString();

                // The node is added under the selected node, which is then expanded so the new
                // child is visible.
                TreeViewDepartment.SelectedNode.ChildNodes.Add(node);

                TreeViewDepartment.SelectedNode.Expand();

                addChildNodeCheck.Attributes["src"] = "Icon/Images/validate.png";

                addChildNodeTips.InnerText = "添加成功";

                addChildNodeMessage.Attributes["class"] = "messageLabel";

                addChildNodeMessage.Style.Add("color", "Green");
            }
        }

        /// <summary>
        /// 修改节点后的处理方法。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonEditNodeOk_Click(object sender, EventArgs e)
        {
            TreeNode node = TreeViewDepartment.SelectedNode;

            string name = textEditNode.Value;

            string value = TreeViewDepartment.SelectedValue;

            // The check receives both the new name and the selected node's value.
            if (UpdateEditNodeFeedback(name, value))
            {

                string command = string.Concat("@EditText", name.Replace("'", "''"), "@Value", value);

                new Data().Edit(command);

                node.Text = name;

                // BottomPagerRow is null when the grid shows no pager, and then the rebind is
                // skipped. Otherwise the pager drop-down's index chooses the page to reload.
                if (GridViewStaff.BottomPagerRow != null)
                {
                    int index = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("WgCombosDropDownList")).SelectedIndex;
                    int pageCount = 0;
                    GridViewStaff.DataSource = GetPagedTable((string)ViewState["GridViewStaffView"], index, out pageCount);
                    GridViewStaff.DataBind();
                    // If the page count has shrunk, the selection moves to the last page: index 5
                    // with 4 pages becomes 3.
                    PopulateRowDropDowns(pageCount, index < pageCount ? index : pageCount - 1);
                }

                editNodeCheck.Attributes["src"] = "Icon/Images/validate.png";

                editNodeTips.InnerText = "修改成功";

                editNodeMessage.Attributes["class"] = "messageLabel";

                editNodeMessage.Style.Add("color", "Green");
            }
        }

        /// <summary>
        /// 删除某一节点及其所有子节点。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void LinkButtonDeleteNode_Click(object sender, EventArgs e)
        {
            TreeNode node = TreeViewDepartment.SelectedNode;

            //如果是根节点则不允许删除
            if (node == TreeViewDepartment.Nodes[0])
            {
                new Utils().ResettingTreeView(UpdatePanelMain);

                new Utils().WebMessageBox2(UpdatePanelMain, "根节点不允许删除！");

                return;
            }

            // The first row of the table in ViewState["TreeViewDepartmentView"] supplies Count and
            // Value. Deletion stops when Count is 2 and the selected node's text equals Value.
            DataRow row = ((DataTable)ViewState["TreeViewDepartmentView"]).Rows[0];

            int count = (int)row["Count"];

            string rowValue = (string)row["Value"];

            if (count == 2 && node.Text == rowValue)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);

                new Utils().WebMessageBox2(UpdatePanelMain, "该节点下边还有子部门无相应人员不允许删除！");

                return;
            }

            int pageCount = 0;

            // Deletion is refused when the first page of Staff names holds exactly one row.
            if (GetPagedTable("SELECT Name FROM Staff", 0, out pageCount).Rows.Count == 1)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);

                new Utils().WebMessageBox2(UpdatePanelMain, "根节点下边有其他部门，不允许删除！");

                return;
            }

            // The total Staff name count is passed with the node's value to EditFilteredRows
            // before the node leaves the tree.
            DataTable table = new Data().Inquiry("SELECT COUNT(Name) AS Count FROM Staff").Tables[0];

            EditFilteredRows(node.Value, table);

            TreeNode parent = node.Parent;

            // The neighbour is looked up before removal, while the node is still in its sibling
            // collection. A top-level node searches TreeViewDepartment.Nodes.
            TreeNode previousNode = new Utils().FindPreviousNode(node, parent == null ? TreeViewDepartment.Nodes : parent.ChildNodes);

            if (parent != null)
            {
                parent.ChildNodes.Remove(node);
            }
            else
            {
                TreeViewDepartment.Nodes.Remove(node);
            }

            // Selection moves to the previous sibling when there is one, and otherwise to the
            // parent.
            if (previousNode != null)
            {
                previousNode.Select();
            }
            else
            {
                parent.Select();
            }

            // With no pager the grid reloads page 0, and the same clamping to the last page
            // applies.
            int pageIndex = (GridViewStaff.BottomPagerRow != null ? ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("WgCombosDropDownList")).SelectedIndex : 0);
            GridViewStaff.DataSource = GetPagedTable((string)ViewState["GridViewStaffView"], pageIndex, out pageCount);
            GridViewStaff.DataBind();
            PopulateRowDropDowns(pageCount, pageIndex < pageCount ? pageIndex : pageCount - 1);

            // The text of the newly selected node is kept in ViewState for later postbacks.
            ViewState["SelectedNodeText"] = TreeViewDepartment.SelectedNode.Text;
        }
    }
}
