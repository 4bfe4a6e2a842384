using System;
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
        #region Load Method
        private void PopulateRowDropDowns(int pageCount, int pageIndex)
        {
            GridViewRow pagerRow = GridViewStaff.BottomPagerRow;
            if (pagerRow == null) return;

            TableCell pagerCell = pagerRow.Cells[0];

            DropDownList ddlPageSize = (DropDownList)pagerCell.FindControl(GetLocalizedText(3982));
            ddlPageSize.SelectedValue = GridViewStaff.PageSize.ToString(CultureInfo.InvariantCulture);

            Label lblPageCount = (Label)pagerCell.FindControl(GetLocalizedText(10252));
            lblPageCount.Text = pageCount.ToString(CultureInfo.InvariantCulture);

            DropDownList ddlPage = (DropDownList)pagerCell.FindControl(GetLocalizedText(3950));

            for (int i = 0; i < pageCount; i++)
            {
                int numberI = i + 1;

                ListItem TheList = new ListItem(numberI.ToString(CultureInfo.InvariantCulture));

                ddlPage.Items.Add(TheList);
            }

            ddlPage.SelectedIndex = pageIndex;
        }

        private Boolean CheckRootNodeExists(string Val)
        {
            if (Val == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15970));
                return false;
            }

            string SQL = GetLocalizedText(14358) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15990));
                return false;
            }

            return true;
        }

        private Boolean CheckChildNodeExists(string Val)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16026) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16104));
                return false;
            }

            return true;
        }

        private Boolean CheckEditNodeExists(string Val)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16138) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16214));
                return false;
            }

            return true;
        }

        private Boolean ValidateNodeRename(string Val, string CN)
        {
            if (Val == "")
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(15970));
                return false;
            }

            string SQL = GetLocalizedText(14358) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16282));
                return false;
            }

            return true;
        }

        private Boolean ValidateNodeMove(string Val, string CN)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16026) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16322));
                return false;
            }

            return true;
        }

        private Boolean ValidateNodeInsert(string Val, string CN)
        {
            if (Val == "")
            {
                return true;
            }

            string SQL = GetLocalizedText(16138) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(16358));
                return false;
            }

            return true;
        }

        private Boolean UpdateAddNodeFeedback(string Val)
        {
            if (Val == "")
            {
                addRootNodeCheck.Src = GetLocalizedText(16406);
                addRootNodeTips.InnerText = GetLocalizedText(16442);
                addRootNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addRootNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));

                addChildNodeCheck.Src = GetLocalizedText(16406);
                addChildNodeTips.InnerText = GetLocalizedText(16442);
                addChildNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addChildNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            string SQL = GetLocalizedText(14232) + EscapeSqlText(Val) + GetLocalizedText(228);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                addRootNodeCheck.Src = GetLocalizedText(16406);
                addRootNodeTips.InnerText = GetLocalizedText(16504);
                addRootNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addRootNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));

                addChildNodeCheck.Src = GetLocalizedText(16406);
                addChildNodeTips.InnerText = GetLocalizedText(16504);
                addChildNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                addChildNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            return true;
        }

        private Boolean UpdateEditNodeFeedback(string Val, string CN)
        {
            if (Val == "")
            {
                editNodeCheck.Src = GetLocalizedText(16406);
                editNodeTips.InnerText = GetLocalizedText(16442);
                editNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                editNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            string SQL = GetLocalizedText(14232) + EscapeSqlText(Val) + GetLocalizedText(16254) + EscapeSqlText(CN);

            if (new Data().Inquiry(SQL).Tables[0].Rows.Count != 0)
            {
                editNodeCheck.Src = GetLocalizedText(16406);
                editNodeTips.InnerText = GetLocalizedText(16542);
                editNodeMessage.Attributes.Add(GetLocalizedText(10126), GetLocalizedText(16464));
                editNodeMessage.Style.Add(GetLocalizedText(5846), GetLocalizedText(10182));
                return false;
            }

            return true;
        }

        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region Helpers
        internal static bool IsPostBackOf(object page)
        {
            return ((System.Web.UI.Page)page).IsPostBack;
        }

        internal static object GetRows(object table)
        {
            return ((DataTable)table).Rows;
        }

        internal static object GetRowAt(object rows, int index)
        {
            return ((DataRowCollection)rows)[index];
        }

        internal static string GetLocalizedText(int id)
        {
            return (string)ResourceStrings.StringTable.GetString(id);
        }

        internal static object GetRowValue(object row, object columnName)
        {
            return ((DataRow)row)[(string)columnName];
        }

        internal static object GetClientQueryString(object page)
        {
            return ((System.Web.UI.Page)page).ClientQueryString;
        }

        internal static bool IsNotEqualString(object left, object right)
        {
            return (string)left != (string)right;
        }

        internal static object GetResponse(object page)
        {
            return ((System.Web.UI.Page)page).Response;
        }

        internal static void WriteResponse(object response, object text)
        {
            ((HttpResponse)response).Write((string)text);
        }

        internal static object GetViewState(object control)
        {
            return ((Staff12)control).ViewState;
        }

        internal static void SetViewStateItem(object viewState, object key, object value)
        {
            ((StateBag)viewState)[(string)key] = value;
        }

        internal static object GetTables(object dataSet)
        {
            return ((DataSet)dataSet).Tables;
        }

        internal static object GetTableAt(object tables, int index)
        {
            return ((DataTableCollection)tables)[index];
        }

        internal static void SetDataSource(object control, object dataSource)
        {
            ((BaseDataBoundControl)control).DataSource = dataSource;
        }

        internal static void BindControl(object control)
        {
            ((System.Web.UI.Control)control).DataBind();
        }

        internal static object GetSelectedNode(object treeView)
        {
            return ((TreeView)treeView).SelectedNode;
        }

        internal static object GetNodeText(object node)
        {
            return ((TreeNode)node).Text;
        }

        internal static bool IsTimeAvailable()
        {
            return TrialLicensing.LicenseState.Activated();
        }

        internal static DateTime GetProviderDate()
        {
            return TrialLicensing.LicenseState.LastCheck();
        }

        internal static object GetProviderValue()
        {
            return TrialLicensing.LicenseState.Settings();
        }

        internal static object GetSortedListByIndex(object list, int index)
        {
            return ((System.Collections.SortedList)list).GetByIndex(index);
        }

        internal static bool AreDatesDifferent(DateTime left, DateTime right)
        {
            return left != right;
        }

        internal static TimeSpan GetDateDifference(DateTime left, DateTime right)
        {
            return left - right;
        }

        internal static DateTime ParseDateTime(object text)
        {
            return DateTime.Parse((string)text);
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static object ReadCsvTable(object data, object path)
        {
            return ((Data)data).Csv2DataTable((string)path);
        }

        internal static object ReadExcelTable(object data, object path)
        {
            return ((Data)data).Excel2DataTable((string)path);
        }

        internal static object RunInquiry(object data, object sql)
        {
            return ((Data)data).Inquiry((string)sql);
        }

        internal static void EditData(object data, object sql)
        {
            ((Data)data).Edit((string)sql);
        }

        internal static object ConcatTwoStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return (string)first + (string)second + (string)third;
        }

        internal static object ConcatObjects(object first, object second)
        {
            return string.Concat(first, second);
        }

        internal static object ConcatObjectArray(object[] parts)
        {
            return string.Concat(parts);
        }

        internal static bool AreStringsEqual(object left, object right)
        {
            return (string)left == (string)right;
        }

        internal static object GetStateValue(object viewState, object key)
        {
            return ((StateBag)viewState)[(string)key];
        }

        internal static object GetDataRowItem(object row, int index)
        {
            return ((DataRow)row)[index];
        }

        internal static object GetDataRowViewValue(object rowView, object columnName)
        {
            return ((DataRowView)rowView)[(string)columnName];
        }

        internal static object GetDataViewEnumerator(object view)
        {
            return ((DataView)view).GetEnumerator();
        }

        internal static bool MoveEnumeratorNext(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }

        internal static object GetEnumeratorCurrent(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).Current;
        }

        internal static void SetDataViewFilter(object view, object filter)
        {
            ((DataView)view).RowFilter = (string)filter;
        }

        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        internal static int GetListCount(object list)
        {
            return ((System.Collections.Generic.List<string>)list).Count;
        }

        internal static int GetGridPageSize(object grid)
        {
            return ((GridView)grid).PageSize;
        }

        internal static void InvokeHelper(object parentId, object table)
        {
            EditFilteredRows(parentId, table);
        }

        internal static object GetTreeNodeParent(object node)
        {
            return ((TreeNode)node).Parent;
        }

        internal static object GetTreeNodeChildren(object node)
        {
            return ((TreeNode)node).ChildNodes;
        }

        internal static object GetTreeNodeAt(object nodes, int index)
        {
            return ((TreeNodeCollection)nodes)[index];
        }

        internal static object GetTreeNodeValue(object node)
        {
            return ((TreeNode)node).Value;
        }

        internal static void SetTreeNodeText(object node, object text)
        {
            ((TreeNode)node).Text = (string)text;
        }

        internal static void SetTreeNodeValue(object node, object value)
        {
            ((TreeNode)node).Value = (string)value;
        }

        internal static void AddTreeNode(object nodes, object node)
        {
            ((TreeNodeCollection)nodes).Add((TreeNode)node);
        }

        internal static void ClearTreeNodes(object nodes)
        {
            ((TreeNodeCollection)nodes).Clear();
        }

        internal static void ExpandAllTreeNodes(object treeView)
        {
            ((TreeView)treeView).ExpandAll();
        }

        internal static void SelectTreeNode(object node)
        {
            ((TreeNode)node).Select();
        }

        internal static void SetLinkClientClick(object link, object script)
        {
            ((LinkButton)link).OnClientClick = (string)script;
        }

        internal static void SetControlEnabled(object control, bool enabled)
        {
            ((WebControl)control).Enabled = enabled;
        }
        #endregion
    }
}
