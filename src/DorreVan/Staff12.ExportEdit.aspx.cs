/*
 * Handles the staff grid's export, inline edit and selection events. Each handler reads the
 * selected index of the pager's DropDownListPageSize and passes it to GetPagedTable with the
 * filter kept in ViewState. It then rebinds GridViewStaff and calls PopulateRowDropDowns with the
 * returned page count, so the grid and pager stay on the same page. Editing is gated by comparing
 * the row's level and type keys with the current user's row held in ViewState, and saving builds
 * one SQL string that goes to Data().Edit.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using Newtonsoft.Json;
using System.Text;  //使用StringBuilder[MultiThread-多線程]必須引用
using System.Threading;  //使用Thread[MultiThread-多線程]必須引用
using System.Data.SqlTypes;
using System.Collections.Concurrent;
using System.Reflection.Emit;

namespace DorreVan
{
    public partial class Staff12 : System.Web.UI.Page
    {
        protected void ButtonExportStaff_Click(object sender, EventArgs e)
        {
            // With no bottom pager row, nothing can be read or exported, so control falls through
            // to the message at the end.
            if (GridViewStaff.BottomPagerRow != null)
            {
                bool blSelected = false;

                int intIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("DropDownListPageSize")).SelectedIndex;

                int intPageCount;

                DataTable dataTable = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intIndex, out intPageCount);

                // Clone copies only the schema, so the export table holds just the rows imported
                // for checked boxes.
                DataTable myDataTable = dataTable.Clone();

                for (int i = 0; i < GridViewStaff.Rows.Count; i++)
                {
                    CheckBox checkBoxSelect = (CheckBox)GridViewStaff.Rows[i].Cells[0].FindControl("CheckBoxSelect");

                    if (checkBoxSelect.Checked)
                    {
                        blSelected = true;

                        // A checked row with an empty key still sets blSelected but adds no row,
                        // so the export can come out with no data rows.
                        String strStaffNo = GridViewStaff.DataKeys[i][GetLocalizedText(2214)].ToString();

                        if (strStaffNo != "")
                        {
                            // Select returns the rows matching the filter built from a localized
                            // fragment plus the key, and [0] takes the first. If nothing matches,
                            // indexing the empty array throws.
                            myDataTable.ImportRow(dataTable.Select(GetLocalizedText(10220) + strStaffNo)[0]);
                        }
                    }
                }

                if (blSelected)
                {
                    // Columns are removed in descending order (10, 9, 8, 1, 0) because each
                    // removal shifts the later columns left. Removing 0 first would turn the old
                    // column 1 into column 0, and the wrong columns would be dropped.
                    myDataTable.Columns.RemoveAt(10);

                    myDataTable.Columns.RemoveAt(9);

                    myDataTable.Columns.RemoveAt(8);

                    myDataTable.Columns.RemoveAt(1);

                    myDataTable.Columns.RemoveAt(0);

                    new Data().DataTable2Excel(myDataTable, "離職人員資料");

                    // Return skips the message below, which otherwise shows when no box is checked
                    // or the pager row is missing.
                    return;
                }
            }

            new Utils().ResettingTreeView(UpdatePanelMain);

            new Utils().WebMessageBox2(UpdatePanelMain, "您所選擇的資料已超過匯出限制筆數1000筆、建議使用搜尋功能分批匯出資料");
        }

        protected void GridViewStaff_RowEditing(object sender, GridViewEditEventArgs e)
        {
            DataKey dataKey = GridViewStaff.DataKeys[e.NewEditIndex];

            // The DataKey values are unboxed straight to int, so a key stored as any other type
            // throws InvalidCastException.
            int intRowLevel = (int)dataKey[GetLocalizedText(2214)];

            int intRowType = (int)dataKey[GetLocalizedText(2902)];

            // Row 0 of the table in ViewState is the current user's record, compared against the
            // row being edited.
            DataRow dataRow = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];

            int intUserLevel = (int)dataRow[GetLocalizedText(2214)];

            int intUserType = (int)dataRow[GetLocalizedText(2902)];

            // Editing is allowed when the row's type is greater than the user's, when the user's
            // level is 1, or when both levels are equal. For example, user level 3 and type 1 may
            // edit a row with level 5 and type 2, because 2 > 1.
            if (intRowType > intUserType || intUserLevel == 1 || intUserLevel == intRowLevel)
            {
                int intIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("DropDownListPageSize")).SelectedIndex;

                GridViewStaff.EditIndex = e.NewEditIndex;

                int intPageCount;

                GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intIndex, out intPageCount);

                // Binding after setting EditIndex renders that row with its edit templates.
                // PopulateRowDropDowns runs afterwards because binding rebuilds the pager row.
                GridViewStaff.DataBind();

                PopulateRowDropDowns(intPageCount, intIndex);

                TableCellCollection tableCellCollection = GridViewStaff.Rows[GridViewStaff.EditIndex].Cells;

                // On an equal-level edit, the text box in cell 5 is disabled, and for a type-2 row
                // the drop-down in cell 4 is disabled too.
                if (intUserLevel == intRowLevel)
                {
                    ((TextBox)tableCellCollection[5].FindControl(GetLocalizedText(13918))).Enabled = false;

                    if (intRowType == 2)
                    {
                        ((DropDownList)tableCellCollection[4].FindControl(GetLocalizedText(13870))).Enabled = false;
                    }
                }
            }
            else
            {
                new Utils().ResettingTreeView(UpdatePanelMain);

                new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(14762));

                // Cancelling keeps the grid out of edit mode for this row.
                e.Cancel = true;
            }
        }

        protected void GridViewStaff_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            String strRowKey = GridViewStaff.DataKeys[e.RowIndex][GetLocalizedText(2214)].ToString();

            TableCellCollection tableCellCollection = GridViewStaff.Rows[e.RowIndex].Cells;

            String strName = ((TextBox)tableCellCollection[2].Controls[0]).Text;

            // Each validator that fails returns early, leaving the row in edit mode and running no
            // SQL.
            if (!ValidateNodeRename(strName, strRowKey))
            {
                return;
            }

            String strMoveTo = ((TextBox)tableCellCollection[6].Controls[0]).Text;

            if (!ValidateNodeMove(strMoveTo, strRowKey))
            {
                return;
            }

            String strInsert = ((TextBox)tableCellCollection[7].Controls[0]).Text;

            if (!ValidateNodeInsert(strInsert, strRowKey))
            {
                return;
            }

            String strPassword = ((TextBox)tableCellCollection[8].FindControl(GetLocalizedText(13918))).Text;

            // Each user-entered value goes through QuoteSqlText before being appended after its
            // localized column fragment. The row key at the end is appended as its raw string.
            String strSQL = GetLocalizedText(14812) + QuoteSqlText(strName);

            strSQL += GetLocalizedText(14876) + QuoteSqlText(((TextBox)tableCellCollection[3].Controls[0]).Text);

            strSQL += GetLocalizedText(14504) + QuoteSqlText(((DropDownList)tableCellCollection[4].FindControl(GetLocalizedText(13870))).SelectedItem.Text);

            strSQL += GetLocalizedText(14542) + QuoteSqlText(((TextBox)tableCellCollection[5].Controls[0]).Text);

            strSQL += GetLocalizedText(14574) + QuoteSqlText(strMoveTo);

            strSQL += GetLocalizedText(14612) + QuoteSqlText(strInsert);

            // A blank password adds no password fragment, so the stored value stays unchanged.
            // Only a non-empty one is hashed with Hmacsha1Encrypt and written.
            if (strPassword != "")
            {
                strSQL += GetLocalizedText(14662) + new Utils().Hmacsha1Encrypt(strPassword);
            }

            strSQL += GetLocalizedText(11394) + strRowKey;

            new Data().Edit(strSQL);

            int intIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("DropDownListPageSize")).SelectedIndex;

            // EditIndex -1 is set before rebinding so every row renders read-only again.
            GridViewStaff.EditIndex = -1;

            int intPageCount;

            GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intIndex, out intPageCount);

            GridViewStaff.DataBind();

            PopulateRowDropDowns(intPageCount, intIndex);
        }

        protected void GridViewStaff_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            int intIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("DropDownListPageSize")).SelectedIndex;

            // Leaves edit mode and reloads the same page without saving anything.
            GridViewStaff.EditIndex = -1;

            int intPageCount;

            GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intIndex, out intPageCount);

            GridViewStaff.DataBind();

            PopulateRowDropDowns(intPageCount, intIndex);
        }

        protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBoxSelectAll = (CheckBox)GridViewStaff.HeaderRow.Cells[0].FindControl(GetLocalizedText(4026));

            for (int i = 0; i < GridViewStaff.Rows.Count; i++)
            {
                CheckBox checkBoxSelect = (CheckBox)GridViewStaff.Rows[i].Cells[0].FindControl("CheckBoxSelect");

                // Copies the header box's state onto every row box on the current page.
                checkBoxSelect.Checked = checkBoxSelectAll.Checked;
            }
        }

        protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBoxSelectAll = (CheckBox)GridViewStaff.HeaderRow.Cells[0].FindControl(GetLocalizedText(4026));

            bool blChecked = true;

            // The header box ends checked only if every row box is checked. Once one unchecked box
            // sets blChecked to false, it stays false. With zero rows it stays true.
            for (int i = 0; i < GridViewStaff.Rows.Count; i++)
            {
                CheckBox checkBoxSelect = (CheckBox)GridViewStaff.Rows[i].Cells[0].FindControl("CheckBoxSelect");

                if (blChecked && checkBoxSelect.Checked)
                {
                    blChecked = true;
                }
                else
                {
                    blChecked = false;
                }

            }

            checkBoxSelectAll.Checked = blChecked;
        }

        protected void LinkButtonFirst_Click(object sender, EventArgs e)
        {
            DropDownList DropDownListPageSize = (DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("DropDownListPageSize");

            int intIndex = DropDownListPageSize.SelectedIndex;

            // Rebinds only when the selected index is not already 0, so a click on the first page
            // causes no reload.
            if (intIndex != 0)
            {
                int intPageCount;

                GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], 0, out intPageCount);

                GridViewStaff.DataBind();

                PopulateRowDropDowns(intPageCount, 0);
            }
        }

        protected void LinkButtonPrev_Click(object sender, EventArgs e)
        {
            DropDownList DropDownListPageSize = (DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl("DropDownListPageSize");

            int intIndex = DropDownListPageSize.SelectedIndex;

            // At index 0 there is no previous page, so nothing is rebound. Otherwise the index
            // drops by one, for example 3 to 2, and that page is loaded.
            if (intIndex > 0)
            {
                intIndex--;

                int intPageCount;

                GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intIndex, out intPageCount);

                GridViewStaff.DataBind();

                PopulateRowDropDowns(intPageCount, intIndex);
            }
            else
            {
                return;
            }
        }
    }
}
