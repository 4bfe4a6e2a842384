/*
 * Exports the checked rows on the current grid page to Excel. It reloads that page through PagingX
 * with the stored filter and copies each checked row's matching data row into an empty copy of the
 * table. It shows a message box when the grid has no pager or nothing is checked, and drops the
 * first two columns before export.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void ButtonExportLog_Click(object sender, EventArgs e)
        {
            if (GridViewLog.BottomPagerRow == null)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, "没有可生成的信息！");
                return;
            }
            bool columnHasChecked = false;
            // The zero-based selected index in the go-to list is the current page.
            int pageIndex = ((DropDownList)GridViewLog.BottomPagerRow.Cells[0].FindControl("DropDownListGo")).SelectedIndex;
            int count;
            DataTable pageDataTable = PagingX((string)ViewState["getDataTableOfSqlString"], pageIndex, out count);
            // Clone copies the columns but no rows.
            DataTable exportedDataTable = pageDataTable.Clone();
            for (int i = 0; i < GridViewLog.Rows.Count; i++)
            {
                CheckBox cb = (CheckBox)GridViewLog.Rows[i].Cells[0].FindControl("CheckBoxSelect");
                if (cb.Checked)
                {
                    columnHasChecked = true;
                    // The grid row's "Keys" value, appended to the filter prefix, picks the
                    // matching row, and only the first match is imported.
                    exportedDataTable.ImportRow(pageDataTable.Select(LookupString(10220) + GridViewLog.DataKeys[i]["Keys"])[0]);
                }
            }//*stepOut

            if (!columnHasChecked)
            {
                new Utils().ResettingTreeView(UpdatePanelMain);
                new Utils().WebMessageBox2(UpdatePanelMain, "没有可生成的信息！");
                return;
            }

            // Index 1 is removed first, so removing index 0 afterwards still takes the original
            // first column.
            exportedDataTable.Columns.RemoveAt(1);
            exportedDataTable.Columns.RemoveAt(0);

            new Data().DataTable2Excel(exportedDataTable, "物料标签使用情况");
        }//*ButtonExportLog_Click
    }//*class
}//*namespace
