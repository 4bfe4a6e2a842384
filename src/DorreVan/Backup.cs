/*
 * Serves an administrative page that lists database backups and lets a user create, restore,
 * filter and delete them. Each action first asks IsRemoteDatabase which of two modes applies. In
 * the local mode, backups are files in a mapped application folder. In the remote mode, backups
 * are named on the database server, and file names and dates come from a server query.
 * GetBackupTable builds a three-column, sorted table of backups. That table is cached in ViewState
 * under one key, so the paging, deletion and backup handlers rebind from it without reading the
 * listing again. Page_Load rejects staff whose permission value is not 1 before any of this runs.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.ComponentModel;
using System.IO;
using System.Drawing.Imaging;
namespace DorreVan
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.StaffLicenseProvider))]
    public partial class Backup : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.UpdatePanel UpdatePanelMain;
        protected System.Web.UI.HtmlControls.HtmlInputText textFileName;
        protected System.Web.UI.WebControls.Button ButtonBackup;
        protected System.Web.UI.HtmlControls.HtmlInputText dateTime1;
        protected System.Web.UI.HtmlControls.HtmlInputText dateTime2;
        protected System.Web.UI.WebControls.Button ButtonQuery;
        protected System.Web.UI.WebControls.Button ButtonDelete;
        protected System.Web.UI.HtmlControls.HtmlGenericControl tips;
        /// <summary>
        /// Cell 0 holds the row checkbox, cells 2 and 3 hold the rendered backup name and date, and
        /// cell 5 holds a control that is hidden in the remote mode; the handlers below read these
        /// by position.
        /// </summary>
        protected System.Web.UI.WebControls.GridView GridViewBackup;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            System.Data.DataTable dtStaff;
            int iPurviewType;
            // A null staff table means the request has no valid staff; a postback ends the
            // response, while a first request simply returns without binding the grid.
            dtStaff = new Auth().GetValidatedStaffTable();
            if (dtStaff == null)
            {
                if (IsPostBack) Response.End();
                return;
            }
            // Reads the permission value from the first staff row; the cast throws if that column
            // does not hold a boxed int.
            iPurviewType = (int)dtStaff.Rows[0][LookupString(2902)];
            if (iPurviewType != 1)
            {
                Response.Write(LookupString(264));
                Response.End();
            }
            // On postback the grid is not rebuilt here; event handlers rebind from the ViewState
            // table instead.
            if (IsPostBack)
            {
                return;
            }
            if (IsRemoteDatabase())
            {
                InitializeControls();
            }
            GridViewBackup.DataSource = GetBackupTable();
            GridViewBackup.DataBind();
            // Caches the bound table so later postbacks can page, insert and delete against it;
            // ButtonBackup_Click and ButtonDelete_Click both need this entry to exist.
            ViewState[LookupString(2924)] = GridViewBackup.DataSource;
        }

        protected void ButtonBackup_Click(object sender, System.EventArgs e)
        {
            int iRecords;
            string strEdition, strName, strFileName;
            bool bRemoteDatabase;
            Data objData;
            System.Data.DataRow dRow;
            System.Data.DataTable dt;
            System.Data.DataRow drLast;
            System.IO.FileInfo objFileInfo;
            System.TimeSpan sSpan;
            // The trial and edition limits are applied only to an activated license; otherwise the
            // backup proceeds with no count limit.
            if (TrialLicensing.LicenseState.Activated())
            {
                // TimeSpan.Days truncates toward zero, so the backup stops only when the last
                // check is a full day or more in the past: 36 hours ago gives a span of -1.5 days,
                // Days -1, and returns; 12 hours ago gives Days 0 and continues.
                if (TrialLicensing.LicenseState.LastCheck() != DateTime.Parse(LookupString(2960)))
                {
                    sSpan = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
                    if (sSpan.Days < 0)
                    {
                        return;
                    }
                }
                iRecords = ((DataSet)new Data().Inquiry(LookupString(3000))).Tables[0].Rows.Count;
                // The edition is the value at index 5 of the sorted settings list, so it depends
                // on the key order of that list.
                strEdition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);
                if (strEdition != null)
                {
                    // One edition stops at 300 or more records (iRecords > 299) and another at 600
                    // or more; any other edition, or a null one, has no cap, and every stop
                    // returns without a message.
                    if (strEdition == LookupString(3044))
                    {
                        if (iRecords > 299)
                        {
                            return;
                        }
                    }
                    else if (strEdition == LookupString(3058))
                    {
                        if (iRecords > 599)
                        {
                            return;
                        }
                    }
                }
            }
            bRemoteDatabase = IsRemoteDatabase();
            strName = textFileName.Value.Trim();
            if (!bRemoteDatabase)
            {
                // In the local mode the name is rejected when it is empty, contains a character
                // invalid in file names, or matches exactly one existing backup name; the remote
                // mode skips all three checks.
                if (strName == "" || strName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || GetBackupTable().Select(LookupString(3076) + strName + LookupString(228)).Length == 1)
                {
                    new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3104));
                    return;
                }
            }
            if (bRemoteDatabase)
            {
                // The remote path is just the name plus the suffix and is resolved by the database
                // server, while the local path is mapped under the application's backup folder.
                strFileName = strName + LookupString(3166);
            }
            else
            {
                strFileName = Server.MapPath(LookupString(3142) + strName + LookupString(3166));
            }
            objData = new Data();
            // Both the database name and the path pass through EscapeSqlLiteral, so a quote in a
            // name such as a'b becomes a''b inside the statement.
            objData.Edit(string.Concat(new string[] { LookupString(3178), EscapeSqlLiteral(objData.GetDatabaseName()), LookupString(3214), EscapeSqlLiteral(strFileName), LookupString(228) }));
            // The new row takes its schema from the cached table, which requires Page_Load or
            // ButtonQuery_Click to have filled ViewState first.
            dRow = ((System.Data.DataTable)ViewState[LookupString(2924)]).NewRow();
            if (bRemoteDatabase)
            {
                dt = objData.Inquiry(LookupString(3242) + EscapeSqlLiteral(strFileName) + LookupString(228)).Tables[0];
                // The last row of the server's listing for this path is taken as the backup just
                // written; an empty result throws here.
                drLast = dt.Rows[dt.Rows.Count - 1];
                dRow.BeginEdit();
                dRow[LookupString(3310)] = drLast[LookupString(3330)];
                dRow[LookupString(3358)] = drLast[LookupString(3386)];
                dRow[LookupString(3420)] = drLast[LookupString(3444)];
                dRow.EndEdit();
            }
            else
            {
                // File details are read after Edit returns, so the backup file must exist by then.
                objFileInfo = new System.IO.FileInfo(strFileName);
                dRow.BeginEdit();
                dRow[LookupString(3310)] = strName;
                dRow[LookupString(3358)] = objFileInfo.CreationTime;
                dRow[LookupString(3420)] = objFileInfo.Length;
                dRow.EndEdit();
            }
            ((System.Data.DataTable)ViewState[LookupString(2924)]).Rows.InsertAt(dRow, 0);
            GridViewBackup.DataSource = ViewState[LookupString(2924)];
            GridViewBackup.DataBind();
        }

        protected void GridViewBackup_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            string strFileName, strDate, strPath;
            bool bRemoteDatabase;
            Data objData;
            string strSql;
            string[] strSqlArray;
            // Only one command name is handled; any other row command is ignored.
            if (e.CommandName != LookupString(3468))
            {
                return;
            }
            // CommandArgument is parsed as an index into the grid's Rows for the current page, and
            // the name and date are taken from the rendered cell text.
            strFileName = GridViewBackup.Rows[int.Parse((string)e.CommandArgument)].Cells[2].Text;
            strDate = GridViewBackup.Rows[int.Parse((string)e.CommandArgument)].Cells[3].Text;
            bRemoteDatabase = IsRemoteDatabase();
            if (bRemoteDatabase)
            {
                strPath = strFileName + LookupString(3166);
            }
            else
            {
                strPath = Server.MapPath(LookupString(3142) + strFileName + LookupString(3166));
            }
            objData = new Data();
            strSqlArray = new string[5];
            strSqlArray[0] = LookupString(3488);
            strSqlArray[1] = EscapeSqlLiteral(objData.GetDatabaseName());
            strSqlArray[2] = LookupString(3548);
            strSqlArray[3] = EscapeSqlLiteral(strPath);
            strSqlArray[4] = LookupString(3580);
            strSql = string.Concat(strSqlArray);
            if (bRemoteDatabase)
            {
                // In the remote mode the statement gets an extra clause whose value is read from
                // the first listing row whose date matches the clicked row's date; if no row
                // matches, indexing [0] throws.
                strSql = strSql + LookupString(3612) + EscapeSqlLiteral(Convert.ToString(objData.Inquiry(LookupString(3242) + EscapeSqlLiteral(strPath) + LookupString(228)).Tables[0].Select(LookupString(3634) + strDate + LookupString(228))[0][LookupString(3676)]));
            }
            // Only the execution of the statement is inside the try, and both success and failure
            // are reported through a message box.
            try
            {
                objData.Edit(strSql);
                new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3696));
            }
            catch (Exception exp)
            {
                new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3710) + exp.Message);
            }
        }

        protected void ButtonQuery_Click(object sender, System.EventArgs e)
        {
            string strDateTime1, strDateTime2;
            System.Data.DataView view;
            // Both dates are required; the first one missing produces its own message and stops
            // the query.
            if (dateTime1.Value == "")
            {
                new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3724));
                return;
            }
            if (dateTime2.Value == "")
            {
                new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3746));
                return;
            }
            strDateTime1 = dateTime1.Value;
            strDateTime2 = dateTime2.Value;
            // Filters a freshly built listing rather than the cached table, then caches the
            // filtered copy so that paging stays inside the filtered set.
            view = GetBackupTable().DefaultView;
            // The two date strings are inserted into the row filter exactly as entered, so a value
            // the filter cannot parse throws here.
            view.RowFilter = string.Concat(new string[] { LookupString(3768), strDateTime1, LookupString(3806), strDateTime2, LookupString(228) });
            GridViewBackup.DataSource = view.ToTable();
            GridViewBackup.DataBind();
            ViewState[LookupString(2924)] = GridViewBackup.DataSource;
        }

        protected void ButtonDelete_Click(object sender, System.EventArgs e)
        {
            System.Data.DataTable dt;
            bool bSelect;
            int i;
            System.Web.UI.WebControls.CheckBox cb;
            string strFileName, strFilePath;
            // Deletion is refused in the remote mode, because there the backups are not files in
            // the local folder.
            if (IsRemoteDatabase())
            {
                new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3856));
                return;
            }
            dt = (System.Data.DataTable)ViewState[LookupString(2924)];
            bSelect = false;
            // Only rows on the current grid page are checked, so selections on other pages are not
            // seen.
            for (i = 0; i < GridViewBackup.Rows.Count; i++)
            {
                cb = (System.Web.UI.WebControls.CheckBox)GridViewBackup.Rows[i].Cells[0].FindControl(LookupString(3894));
                if (!cb.Checked)
                {
                    continue;
                }
                bSelect = true;
                strFileName = GridViewBackup.Rows[i].Cells[2].Text;
                // Removes the matching row from the cached table; if the name is not found, Select
                // returns no rows and [0] throws.
                dt.Rows.Remove(dt.Select(LookupString(3076) + strFileName + LookupString(228))[0]);
                strFilePath = Server.MapPath(LookupString(3142) + strFileName + LookupString(3166));
                // The row is removed from the table even when the file is missing; the delete call
                // runs only when the file exists.
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }
            }
            if (bSelect)
            {
                GridViewBackup.DataSource = dt;
                GridViewBackup.DataBind();
            }
            else
            {
                new Utils().WebMessageBox2(UpdatePanelMain, LookupString(3926));
            }
        }

        protected void GridViewBackup_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            // Page indexes outside 0 to PageCount-1 are ignored and leave the grid unchanged.
            if (e.NewPageIndex < 0 || e.NewPageIndex >= GridViewBackup.PageCount)
            {
                return;
            }
            GridViewBackup.PageIndex = e.NewPageIndex;
            GridViewBackup.DataSource = ViewState[LookupString(2924)];
            GridViewBackup.DataBind();
        }

        protected void DropDownListGo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            System.Web.UI.WebControls.DropDownList go;
            go = (System.Web.UI.WebControls.DropDownList)GridViewBackup.BottomPagerRow.Cells[0].FindControl(LookupString(3950));
            // The dropdown's index equals the zero-based page index, because
            // GridViewBackup_DataBound adds one item per page in order: the item "1" sits at index
            // 0.
            GridViewBackup.PageIndex = go.SelectedIndex;
            GridViewBackup.DataSource = ViewState[LookupString(2924)];
            GridViewBackup.DataBind();
        }

        protected void DropDownListPageSize_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            System.Web.UI.WebControls.DropDownList go;
            go = (System.Web.UI.WebControls.DropDownList)GridViewBackup.BottomPagerRow.Cells[0].FindControl(LookupString(3982));
            // The selected value is parsed as the new page size, so a non-numeric item would
            // throw.
            GridViewBackup.PageSize = int.Parse(go.SelectedValue);
            GridViewBackup.DataSource = ViewState[LookupString(2924)];
            GridViewBackup.DataBind();
        }

        protected void CheckBoxSelectAll_CheckedChanged(object sender, System.EventArgs e)
        {
            System.Web.UI.WebControls.CheckBox cbHeader, cbRow;
            int rowIndex;
            // Copies the header checkbox state onto every row checkbox on the current page.
            cbHeader = (System.Web.UI.WebControls.CheckBox)GridViewBackup.HeaderRow.Cells[0].FindControl(LookupString(4026));
            for (rowIndex = 0; rowIndex < GridViewBackup.Rows.Count; rowIndex++)
            {
                cbRow = (System.Web.UI.WebControls.CheckBox)GridViewBackup.Rows[rowIndex].Cells[0].FindControl(LookupString(3894));
                cbRow.Checked = cbHeader.Checked;
            }
        }

        protected void CheckBoxSelect_CheckedChanged(object sender, System.EventArgs e)
        {
            System.Web.UI.WebControls.CheckBox header;
            bool flag;
            int j;
            System.Web.UI.WebControls.CheckBox rowCb;
            header = (System.Web.UI.WebControls.CheckBox)GridViewBackup.HeaderRow.Cells[0].FindControl(LookupString(4026));
            // The flag stays true only while every row is checked: the states true, false, true
            // yield false. With no rows the header becomes checked.
            flag = true;
            for (j = 0; j < GridViewBackup.Rows.Count; j++)
            {
                rowCb = (System.Web.UI.WebControls.CheckBox)GridViewBackup.Rows[j].Cells[0].FindControl(LookupString(3894));
                flag = flag ? rowCb.Checked : false;
            }
            header.Checked = flag;
        }

        protected void GridViewBackup_DataBound(object sender, System.EventArgs e)
        {
            System.Web.UI.WebControls.DropDownList go, pageSize;
            System.Web.UI.WebControls.ListItem item;
            int j;
            // Without a bottom pager row there is nothing to fill, so this returns early.
            if (GridViewBackup.BottomPagerRow == null)
            {
                return;
            }
            GridViewBackup.BottomPagerRow.Visible = true;
            go = (System.Web.UI.WebControls.DropDownList)GridViewBackup.BottomPagerRow.Cells[0].FindControl(LookupString(3950));
            // Adds one item per page with 1-based text, so a PageCount of 3 gives "1", "2" and
            // "3", and it selects the current page's item.
            for (j = 0; j < GridViewBackup.PageCount; j++)
            {
                item = new System.Web.UI.WebControls.ListItem((j + 1).ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (j == GridViewBackup.PageIndex)
                {
                    item.Selected = true;
                }
                go.Items.Add(item);
            }
            pageSize = (System.Web.UI.WebControls.DropDownList)GridViewBackup.BottomPagerRow.Cells[0].FindControl(LookupString(3982));
            // SelectedValue must match an existing item in the page-size list, or setting it
            // throws.
            pageSize.SelectedValue = GridViewBackup.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        protected void GridViewBackup_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType != System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                return;
            }
            // In the remote mode a control in cell 5 of each data row is hidden.
            if (IsRemoteDatabase())
            {
                e.Row.Cells[5].FindControl(LookupString(4064)).Visible = false;
            }
        }

        /// <summary>
        /// Builds a new table with name, date and size columns from either the server listing or
        /// the local files, then returns a copy sorted by the view's Sort expression.
        /// </summary>
        private System.Data.DataTable GetBackupTable()
        {
            System.Data.DataTable dtResult;
            Data objData;
            int j;
            System.Data.DataRow row;
            FileInfo fileInfo;
            FileInfo[] files;
            System.Data.DataView dataView;
            dtResult = new System.Data.DataTable();
            // Column types are resolved from runtime type handles, and the remote rows and file
            // rows below are written into these three columns in the same order.
            dtResult.Columns.Add(LookupString(3310), Type.GetTypeFromHandle(GetTypeHandle(16777219)));
            dtResult.Columns.Add(LookupString(3358), Type.GetTypeFromHandle(GetTypeHandle(16777340)));
            dtResult.Columns.Add(LookupString(3420), Type.GetTypeFromHandle(GetTypeHandle(16777341)));
            if (IsRemoteDatabase())
            {
                objData = new Data();
                try
                {
                    System.Data.DataTable tableBackupList = objData.Inquiry(LookupString(3242) + EscapeSqlLiteral(objData.GetDatabaseName()) + LookupString(4102)).Tables[0];
                    for (int i = 0; i < tableBackupList.Rows.Count; i++)
                    {
                        System.Data.DataRow dr1 = tableBackupList.Rows[i];
                        System.Data.DataRow dr2 = dtResult.NewRow();
                        dr2.BeginEdit();
                        dr2[LookupString(3310)] = dr1[LookupString(3330)];
                        dr2[LookupString(3358)] = dr1[LookupString(3386)];
                        dr2[LookupString(3420)] = dr1[LookupString(3444)];
                        dr2.EndEdit();
                        dtResult.Rows.Add(dr2);
                    }
                }
                catch (Exception exp)
                {
                    new Utils().WebMessageBox2(UpdatePanelMain, exp.Message);
                }
            }
            else
            {
                // Lists the files in the mapped backup folder that match the search pattern, and
                // stores each name without its extension, so the names match the ones the other
                // handlers rebuild with the suffix.
                files = new System.IO.DirectoryInfo(Server.MapPath(LookupString(4116))).GetFiles(LookupString(4138));
                for (j = 0; j < files.Length; j++)
                {
                    fileInfo = files[j];
                    row = dtResult.NewRow();
                    row.BeginEdit();
                    row[LookupString(3310)] = System.IO.Path.GetFileNameWithoutExtension(fileInfo.FullName);
                    row[LookupString(3358)] = fileInfo.CreationTime;
                    row[LookupString(3420)] = fileInfo.Length;
                    row.EndEdit();
                    dtResult.Rows.Add(row);
                }
            }
            dataView = dtResult.DefaultView;
            dataView.Sort = LookupString(4152);
            // ToTable copies the rows in the view's sorted order, so callers get a sorted table
            // rather than an unsorted one behind a view.
            return dataView.ToTable();
        }

        private bool IsRemoteDatabase()
        {
            // The mode is decided by an ordinary string comparison between the data directory and
            // a mapped path, so any difference in case or trailing separator counts as remote.
            return new Data().GetDatabaseDirectoryName() != Server.MapPath(LookupString(4190));
        }

        private void InitializeControls()
        {
            // In the remote mode this sets the tip text, adds an attribute to the name box and
            // fills the box with the database name.
            tips.InnerText = LookupString(4210);
            textFileName.Attributes.Add(LookupString(4316), LookupString(4336));
            textFileName.Value = new Data().GetDatabaseName();
        }

        public Backup()
        {
            Startup.ComponentInitializer.Initialize();
        }

        static Backup()
        {
            StaticInitializer.StaticInitializer.Initialize();
            // The static constructor runs once before the type is first used;
            // LicenseManager.Validate throws a LicenseException if the provider named in the
            // attribute grants no valid license.
            System.ComponentModel.LicenseManager.Validate(System.Type.GetTypeFromHandle(GetTypeHandle(33554440)));
        }

        internal static string LookupString(int id)
        {
            // Every user-visible text, column name, query fragment and control ID in this page is
            // fetched from the string table by its integer ID.
            return (string)ResourceStrings.StringTable.GetString(id);
        }

        internal static System.RuntimeTypeHandle GetTypeHandle(int token)
        {
            return RuntimeTypeResolver.TypeHandleResolver.dck0f6RHwcK0Y(token);
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so a value can sit inside a quoted SQL literal; null is
            // passed through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
