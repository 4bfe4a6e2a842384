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
			string selectedCommand, previousCommand;
			object[] selectedParts, previousParts;

			selectedNode = (TreeNode)GetSelectedNode(TreeViewDepartment);
			previousNode = new Utils().FindPreviousNode(selectedNode, (TreeNodeCollection)(GetTreeNodeParent(selectedNode) == null ? TreeViewDepartment.Nodes : GetTreeNodeChildren(GetTreeNodeParent(selectedNode))));
			if (previousNode == null)
				return;

			parameterRow = (DataRow)GetRowAt(GetRows((DataTable)GetStateValue(GetViewState(this), GetLocalizedText(9750))), 0);
			userLevel = (int)GetRowValue(parameterRow, GetLocalizedText(2902));
			userDepartment = (string)GetRowValue(parameterRow, GetLocalizedText(4902));
			if (userLevel == 2 && AreStringsEqual(GetNodeText(selectedNode), userDepartment))
			{
				new Utils().ResettingTreeView(UpdatePanelMain);
				new Utils().WebMessageBox2(UpdatePanelMain, (string)GetLocalizedText(15604));
				return;
			}

			data = new Data();
			selectedOrder = GetDataRowItem(GetRowAt(GetRows(GetTableAt(GetTables(RunInquiry(data, ConcatTwoStrings(GetLocalizedText(15642), GetNodeId(selectedNode)))), 0)), 0), 0);
			previousOrder = GetDataRowItem(GetRowAt(GetRows(GetTableAt(GetTables(RunInquiry(data, ConcatTwoStrings(GetLocalizedText(15642), GetNodeId(previousNode)))), 0)), 0), 0);

			selectedParts = new object[4] { GetLocalizedText(15728), previousOrder, GetLocalizedText(12742), GetNodeId(selectedNode) };
			selectedCommand = (string)ConcatObjectArray(selectedParts);
			EditData(data, selectedCommand);

			previousParts = new object[4] { GetLocalizedText(15728), selectedOrder, GetLocalizedText(12742), GetNodeId(previousNode) };
			previousCommand = (string)ConcatObjectArray(previousParts);
			EditData(data, previousCommand);

			ClearTreeNodes(TreeViewDepartment.Nodes);
			BindChildNodes(0, null, (DataTable)GetTableAt(GetTables(RunInquiry(data, GetLocalizedText(10392))), 0));
			ExpandAllTreeNodes(TreeViewDepartment);
			SelectTreeNode(new Utils().FindNodeByNodeText((string)GetNodeText(selectedNode), TreeViewDepartment.Nodes));
		}

		protected void LinkButtonDownNode_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode, nextNode;
			DataRow parameterRow;
			int userLevel;
			string userDepartment;
			Data data;
			object selectedOrder, nextOrder;
			string selectedCommand, nextCommand;
			object[] selectedParts, nextParts;

			selectedNode = (TreeNode)GetSelectedNode(TreeViewDepartment);
			nextNode = new Utils().FindNextNode(selectedNode, (TreeNodeCollection)(GetTreeNodeParent(selectedNode) == null ? TreeViewDepartment.Nodes : GetTreeNodeChildren(GetTreeNodeParent(selectedNode))));
			if (nextNode == null)
				return;

			parameterRow = (DataRow)GetRowAt(GetRows((DataTable)GetStateValue(GetViewState(this), GetLocalizedText(9750))), 0);
			userLevel = (int)GetRowValue(parameterRow, GetLocalizedText(2902));
			userDepartment = (string)GetRowValue(parameterRow, GetLocalizedText(4902));
			if (userLevel == 2 && AreStringsEqual(GetNodeText(selectedNode), userDepartment))
			{
				new Utils().ResettingTreeView(UpdatePanelMain);
				new Utils().WebMessageBox2(UpdatePanelMain, (string)GetLocalizedText(15794));
				return;
			}

			data = new Data();
			selectedOrder = GetDataRowItem(GetRowAt(GetRows(GetTableAt(GetTables(RunInquiry(data, ConcatTwoStrings(GetLocalizedText(15642), GetNodeId(selectedNode)))), 0)), 0), 0);
			nextOrder = GetDataRowItem(GetRowAt(GetRows(GetTableAt(GetTables(RunInquiry(data, ConcatTwoStrings(GetLocalizedText(15642), GetNodeId(nextNode)))), 0)), 0), 0);

			selectedParts = new object[4] { GetLocalizedText(15728), nextOrder, GetLocalizedText(12742), GetNodeId(selectedNode) };
			selectedCommand = (string)ConcatObjectArray(selectedParts);
			EditData(data, selectedCommand);

			nextParts = new object[4] { GetLocalizedText(15728), selectedOrder, GetLocalizedText(12742), GetNodeId(nextNode) };
			nextCommand = (string)ConcatObjectArray(nextParts);
			EditData(data, nextCommand);

			ClearTreeNodes(TreeViewDepartment.Nodes);
			BindChildNodes(0, null, (DataTable)GetTableAt(GetTables(RunInquiry(data, GetLocalizedText(10392))), 0));
			ExpandAllTreeNodes(TreeViewDepartment);
			SelectTreeNode(new Utils().FindNodeByNodeText((string)GetNodeText(selectedNode), TreeViewDepartment.Nodes));
		}

		private string GetNodeId(TreeNode node)
		{
			return Convert.ToInt32(GetTreeNodeValue(node), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		private void BindChildNodes(int parentId, TreeNode parentNode, System.Data.DataTable table)
		{
			System.Data.DataView view = new System.Data.DataView(table);
			SetDataViewFilter(view, ConcatObjects(GetLocalizedText(2222), (object)parentId));
			System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)GetDataViewEnumerator(view);
			try
			{
				while (MoveEnumeratorNext(enumerator))
				{
					System.Data.DataRowView rowView = (System.Data.DataRowView)GetEnumeratorCurrent(enumerator);
					TreeNode childNode = new TreeNode();
					SetTreeNodeText(childNode, (string)GetDataRowViewValue(rowView, GetLocalizedText(15832)));
					SetTreeNodeValue(childNode, GetDataRowViewValue(rowView, GetLocalizedText(2214)).ToString());
					if (parentNode != null)
					{
						AddTreeNode(GetTreeNodeChildren(parentNode), childNode);
					}
					else
					{
						AddTreeNode(TreeViewDepartment.Nodes, childNode);
					}

					BindChildNodes((int)GetDataRowViewValue(rowView, GetLocalizedText(2214)), childNode, table);
				}
			}
			finally
			{
				System.IDisposable disposable = (object)enumerator as System.IDisposable;
				if (disposable != null)
				{
					DisposeObject(disposable);
				}
			}
		}

		private void InitializeTreeView()
		{
			DataRow parameterRow = (DataRow)GetRowAt(GetRows((DataTable)GetStateValue(GetViewState(this), GetLocalizedText(9750))), 0);
			int userLevel = (int)GetRowValue(parameterRow, GetLocalizedText(2902));
			string userDepartment;
			if (userLevel == 1)
			{
				SelectTreeNode(GetTreeNodeAt(TreeViewDepartment.Nodes, 0));
				return;
			}

			userDepartment = (string)GetRowValue(parameterRow, GetLocalizedText(4902));
			SelectTreeNode(new Utils().FindNodeByNodeText(userDepartment, TreeViewDepartment.Nodes));
			SetLinkClientClick(LinkButtonAddRootNode, "");
			SetControlEnabled(LinkButtonAddRootNode, false);
		}

		private static void EditFilteredRows(object parentId, object table)
		{
			new Data().Edit((string)ConcatTwoStrings(GetLocalizedText(15852), parentId));
			System.Data.DataView view = new System.Data.DataView((System.Data.DataTable)table);
			SetDataViewFilter(view, ConcatTwoStrings(GetLocalizedText(2222), parentId));
			System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)GetDataViewEnumerator(view);
			try
			{
				while (MoveEnumeratorNext(enumerator))
				{
					System.Data.DataRowView rowView = (System.Data.DataRowView)GetEnumeratorCurrent(enumerator);
					InvokeHelper(GetDataRowViewValue(rowView, GetLocalizedText(2214)).ToString(), table);
				}
			}
			finally
			{
				System.IDisposable disposable = (object)enumerator as System.IDisposable;
				if (disposable != null)
				{
					DisposeObject(disposable);
				}
			}
		}

		private System.Data.DataTable GetPagedTable(string condition, int pageIndex, out int recordCount)
		{
			Data data;
			System.Data.DataTable departmentTable;
			string departmentName;
			List<string> categories;
			int i, pageSize;
			data = new Data();
			departmentTable = (System.Data.DataTable)GetTableAt(GetTables(RunInquiry(data, GetLocalizedText(10392))), 0);
			departmentName = (string)GetNodeText(GetSelectedNode(TreeViewDepartment));
			categories = new Utils().GetCategoryList(departmentName, departmentTable);
			if (AreStringsEqual(condition, ""))
			{
				condition = (string)GetLocalizedText(10484);
			}
			else
			{
				condition = (string)ConcatTwoStrings(condition, GetLocalizedText(15924));
			}

			for (i = 0; i < GetListCount(categories) - 1; i++)
			{
				condition = (string)ConcatThreeStrings(condition, categories[i], GetLocalizedText(5670));
			}

			condition = (string)ConcatThreeStrings(condition, categories[GetListCount(categories) - 1], GetLocalizedText(1782));
			pageSize = GetGridPageSize(GridViewStaff);

			return (System.Data.DataTable)GetTableAt(GetTables(data.PagingX((string)GetLocalizedText(13132), (string)GetLocalizedText(10660), condition, (string)GetLocalizedText(13220), pageSize, pageIndex, out recordCount)), 0);
		}
	}
}
