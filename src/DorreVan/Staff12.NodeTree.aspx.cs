/*
 * Handles reordering of the department tree and paging of the staff grid by the selected
 * department. The up and down handlers find the adjacent sibling of the selected node, read both
 * nodes' stored order values and swap them with two edits. They then clear the tree, rebuild it
 * from the department table through BindChildNodes, and reselect the moved node by its text. User
 * level and department come from a parameter table held in ViewState. SQL fragments and column
 * names are all fetched through GetLocalizedText.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
		protected void LinkButtonUpNode_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode, previousNode;
			DataRow parameterRow;
			int userLevel;
			string userDepartment;
			Data data;
			object selectedOrder, previousOrder;

			selectedNode = TreeViewDepartment.SelectedNode;
			// Siblings are the top-level node collection for a root node, otherwise the parent's
			// children. A null result means the node is already first, so nothing changes.
			previousNode = new Utils().FindPreviousNode(selectedNode, selectedNode.Parent == null ? TreeViewDepartment.Nodes : selectedNode.Parent.ChildNodes);
			if (previousNode == null)
				return;

			parameterRow = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
			userLevel = (int)parameterRow[GetLocalizedText(2902)];
			userDepartment = (string)parameterRow[GetLocalizedText(4902)];
			// A level 2 user cannot move the node whose text equals their own department. The tree
			// is reset and a message is shown instead.
			if (userLevel == 2 && selectedNode.Text == userDepartment)
			{
				new Utils().ResettingTreeView(UpdatePanelMain);
				new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15604));
				return;
			}

			data = new Data();
			// Both order values are read before either edit, so the swap uses the original values.
			// For example, orders 3 and 5 become 5 and 3.
			selectedOrder = data.Inquiry(GetLocalizedText(15642) + GetNodeId(selectedNode)).Tables[0].Rows[0][0];
			previousOrder = data.Inquiry(GetLocalizedText(15642) + GetNodeId(previousNode)).Tables[0].Rows[0][0];

			data.Edit(string.Concat(new object[] { GetLocalizedText(15728), previousOrder, GetLocalizedText(12742), GetNodeId(selectedNode) }));
			data.Edit(string.Concat(new object[] { GetLocalizedText(15728), selectedOrder, GetLocalizedText(12742), GetNodeId(previousNode) }));

			// Clearing is needed because BindChildNodes only appends nodes. The rebuilt tree holds
			// new node objects, so the selection is restored by matching the old node's text.
			TreeViewDepartment.Nodes.Clear();
			BindChildNodes(0, null, data.Inquiry(GetLocalizedText(10392)).Tables[0]);
			TreeViewDepartment.ExpandAll();
			new Utils().FindNodeByNodeText(selectedNode.Text, TreeViewDepartment.Nodes).Select();
		}

		protected void LinkButtonDownNode_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode, nextNode;
			DataRow parameterRow;
			int userLevel;
			string userDepartment;
			Data data;
			object selectedOrder, nextOrder;

			selectedNode = TreeViewDepartment.SelectedNode;
			// Mirrors the up handler. A null next node means the selected node is already last
			// among its siblings.
			nextNode = new Utils().FindNextNode(selectedNode, selectedNode.Parent == null ? TreeViewDepartment.Nodes : selectedNode.Parent.ChildNodes);
			if (nextNode == null)
				return;

			parameterRow = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
			userLevel = (int)parameterRow[GetLocalizedText(2902)];
			userDepartment = (string)parameterRow[GetLocalizedText(4902)];
			if (userLevel == 2 && selectedNode.Text == userDepartment)
			{
				new Utils().ResettingTreeView(UpdatePanelMain);
				new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15794));
				return;
			}

			data = new Data();
			selectedOrder = data.Inquiry(GetLocalizedText(15642) + GetNodeId(selectedNode)).Tables[0].Rows[0][0];
			nextOrder = data.Inquiry(GetLocalizedText(15642) + GetNodeId(nextNode)).Tables[0].Rows[0][0];

			data.Edit(string.Concat(new object[] { GetLocalizedText(15728), nextOrder, GetLocalizedText(12742), GetNodeId(selectedNode) }));
			data.Edit(string.Concat(new object[] { GetLocalizedText(15728), selectedOrder, GetLocalizedText(12742), GetNodeId(nextNode) }));

			TreeViewDepartment.Nodes.Clear();
			BindChildNodes(0, null, data.Inquiry(GetLocalizedText(10392)).Tables[0]);
			TreeViewDepartment.ExpandAll();
			new Utils().FindNodeByNodeText(selectedNode.Text, TreeViewDepartment.Nodes).Select();
		}

		private string GetNodeId(TreeNode node)
		{
			// Round-tripping through int normalises the value, e.g. " 07" becomes "7". A
			// non-numeric value throws FormatException before any query is built.
			return Convert.ToInt32(node.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds the tree depth-first. Each call filters the table to rows whose parent column
		/// equals parentId and adds them under parentNode, or as roots when parentNode is null. It
		/// then recurses with each row's own id. Starting with 0 and null yields the roots. Sibling
		/// order follows the table's row order, since no sort is set.
		/// </summary>
		private void BindChildNodes(int parentId, TreeNode parentNode, System.Data.DataTable table)
		{
			System.Data.DataView view = new System.Data.DataView(table);
			view.RowFilter = GetLocalizedText(2222) + parentId;
			foreach (System.Data.DataRowView rowView in view)
			{
				TreeNode childNode = new TreeNode();
				childNode.Text = (string)rowView[GetLocalizedText(15832)];
				childNode.Value = rowView[GetLocalizedText(2214)].ToString();
				if (parentNode != null)
				{
					parentNode.ChildNodes.Add(childNode);
				}
				else
				{
					TreeViewDepartment.Nodes.Add(childNode);
				}

				BindChildNodes((int)rowView[GetLocalizedText(2214)], childNode, table);
			}
		}

		private void InitializeTreeView()
		{
			// Level 1 users get the first root selected and keep the add-root button. Other users
			// get their own department node selected, and the add-root button is disabled with its
			// client script cleared.
			DataRow parameterRow = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
			int userLevel = (int)parameterRow[GetLocalizedText(2902)];
			string userDepartment;
			if (userLevel == 1)
			{
				TreeViewDepartment.Nodes[0].Select();
				return;
			}

			userDepartment = (string)parameterRow[GetLocalizedText(4902)];
			new Utils().FindNodeByNodeText(userDepartment, TreeViewDepartment.Nodes).Select();
			LinkButtonAddRootNode.OnClientClick = "";
			LinkButtonAddRootNode.Enabled = false;
		}

		/// <summary>
		/// Runs one edit for the given id, then recurses into every row whose parent is that id.
		/// The edit therefore reaches the node and its whole subtree, parents before children.
		/// </summary>
		private static void EditFilteredRows(string parentId, System.Data.DataTable table)
		{
			new Data().Edit(GetLocalizedText(15852) + parentId);
			System.Data.DataView view = new System.Data.DataView(table);
			view.RowFilter = GetLocalizedText(2222) + parentId;
			foreach (System.Data.DataRowView rowView in view)
			{
				EditFilteredRows(rowView[GetLocalizedText(2214)].ToString(), table);
			}
		}

		private System.Data.DataTable GetPagedTable(string condition, int pageIndex, out int pageCount)
		{
			Data data;
			System.Data.DataTable departmentTable;
			string departmentName;
			List<string> categories;
			int i, pageSize;
			data = new Data();
			departmentTable = data.Inquiry(GetLocalizedText(10392)).Tables[0];
			departmentName = TreeViewDepartment.SelectedNode.Text;
			categories = new Utils().GetCategoryList(departmentName, departmentTable);
			// An empty condition starts from a base text. Otherwise a connector text is appended
			// to the caller's condition.
			if (condition == "")
			{
				condition = GetLocalizedText(10484);
			}
			else
			{
				condition = condition + GetLocalizedText(15924);
			}

			// Joins the categories with a separator and closes after the last one. For [A, B, C]
			// this gives condition + A + sep + B + sep + C + closing text. It expects at least one
			// category, because it indexes Count - 1.
			for (i = 0; i < categories.Count - 1; i++)
			{
				condition = condition + categories[i] + GetLocalizedText(5670);
			}

			condition = condition + categories[categories.Count - 1] + GetLocalizedText(1782);
			pageSize = GridViewStaff.PageSize;

			// Page size comes from the grid. PagingX returns the requested page and passes the
			// total page count out through pageCount.
			return data.PagingX(GetLocalizedText(13132), GetLocalizedText(10660), condition, GetLocalizedText(13220), pageSize, pageIndex, out pageCount).Tables[0];
		}
	}
}
