/*
 * ASP.NET page code-behind that takes an uploaded CSV or Excel file, checks each row against
 * database lookups, and inserts the accepted rows into a table chosen by the selected template. It
 * then writes an upload log row and shows records in a grid that can be paged, filtered, edited
 * and deleted. Page_Load validates the staff row against the query string and stores the staff
 * table and an empty filter condition in ViewState. Later handlers read both values back from
 * ViewState. Every grid action re-queries through QueryRecords and then calls BindPager. Most of
 * them read the current page from the pager's drop-down, so they expect a bottom pager row to
 * exist.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DorreVan
{
	[LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
	public partial class Upld12 : Page
	{
		protected HtmlForm form1;
		protected UpdatePanel UpdatePanelMain;
		protected DropDownList DropDownListTemplate;
		protected LinkButton LinkButtonDownloadTemplate;
		protected FileUpload FileUploadWisTb;
		protected HtmlTextArea textAreaNote;
		protected Button ButtonWisTbUpload;
		/// <summary>
		/// dateTime1 and dateTime2 hold the range bounds as raw text, which ButtonQuery_Click
		/// places into the filter condition.
		/// </summary>
		protected HtmlInputText dateTime1;
		protected HtmlInputText dateTime2;
		protected Button ButtonQuery;
		protected Button ButtonDelete;
		protected GridView GridViewRecord;

		/// <summary>
		/// Runs once for the type, before its first use. LicenseManager.Validate uses the provider
		/// named in the attribute and throws LicenseException when no valid license is granted, so
		/// the page type cannot be used.
		/// </summary>
		static Upld12()
		{
			StaticInitializer.StaticInitializer.Initialize();
			LicenseManager.Validate(Type.GetTypeFromHandle(RuntimeTypeResolver.TypeHandleResolver.dck0f6RHwcK0Y(33554453)));
		}

		public Upld12()
		{
			Startup.ComponentInitializer.Initialize();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Setup happens only on the first request. Postbacks depend on the staff table and
			// condition already kept in ViewState.
			if (IsPostBack)
			{
				return;
			}
			DataTable staffTable = new Auth().GetValidatedStaffTable();
			// A null table leaves the page empty, and ViewState stays unset.
			if (staffTable == null)
			{
				return;
			}
			// The column value is compared with the raw query string. On a mismatch, a message is
			// written and setup stops before the staff table is stored.
			string staffValue = staffTable.Rows[0][GetString(2902)].ToString();
			if (staffValue != ClientQueryString)
			{
				Response.Write(GetString(264));
				return;
			}
			// QueryRecords, ImportRow and the upload log all read row 0 of this table from
			// ViewState.
			ViewState[GetString(9750)] = staffTable;
			LoadTemplates();
			int pageCount;
			GridViewRecord.DataSource = QueryRecords("", 0, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, 0);
			// An empty condition means the list is unfiltered. Grid handlers pass this stored
			// condition back to QueryRecords.
			ViewState[GetString(9890)] = "";
		}

		protected void LinkButtonDownloadTemplate_Click(object sender, EventArgs e)
		{
			// The template's display text, not its value, selects the download layout.
			string templateCode = DropDownListTemplate.SelectedItem.Text;
			new Data().WisField2Excel(new Utils().GetDownloadTemplateTable(templateCode), GetString(17700));
		}

		protected void ButtonWisTbUpload_Click(object sender, EventArgs e)
		{
			// When the license is activated and its last-check date differs from a fixed parsed
			// date, upload stops silently once that date has passed. For example, a last check two
			// days before now gives Days = -2 and returns. TimeSpan.Days truncates toward zero, so
			// a gap of under a day gives 0 and does not block.
			if (TrialLicensing.LicenseState.Activated())
			{
				if (TrialLicensing.LicenseState.LastCheck() != DateTime.Parse(GetString(2960)))
				{
					TimeSpan timeSpan = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
					if (timeSpan.Days < 0)
					{
						return;
					}
				}
				int recordCount = new Data().Inquiry(GetString(3000)).Tables[0].Rows.Count;
				// Entry 5 of the settings list selects a row cap. One edition blocks at 300 or
				// more counted rows (recordCount > 299), another at 600 or more. A null or other
				// value sets no cap.
				string edition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);
				if (edition != null)
				{
					if (edition == GetString(3044))
					{
						if (recordCount > 299)
						{
							return;
						}
					}
					else if (edition == GetString(3058))
					{
						if (recordCount > 599)
						{
							return;
						}
					}
				}
			}

			if (!FileUploadWisTb.HasFile)
			{
				new Utils().WebMessageBox2(UpdatePanelMain, GetString(14032));
				return;
			}

			string extension = Path.GetExtension(FileUploadWisTb.FileName);
			// The file is saved under a fresh 32-hex-digit GUID name and keeps the original
			// extension, which decides the reader below.
			string uploadFilePath = Server.MapPath(GetString(19736) + Guid.NewGuid().ToString("N") + extension);
			bool allSucceeded = true;
			// Both flags start true. A success clears noneSucceeded and a failure clears
			// allSucceeded, so together they separate all, none and mixed outcomes.
			bool noneSucceeded = true;
			Data data = new Data();
			try
			{
				if (File.Exists(uploadFilePath))
				{
					File.Delete(uploadFilePath);
				}
				FileUploadWisTb.SaveAs(uploadFilePath);
				DataTable dataTable;
				// A case-insensitive match on one extension string picks the CSV reader. Any other
				// extension goes to the Excel reader.
				if (string.Equals(extension, GetString(14074), StringComparison.CurrentCultureIgnoreCase))
				{
					dataTable = data.Csv2DataTable(uploadFilePath);
				}
				else
				{
					dataTable = data.Excel2DataTable(uploadFilePath);
				}

				int rowCount = dataTable.Rows.Count;
				if (rowCount == 0)
				{
					new Utils().WebMessageBox2(UpdatePanelMain, GetString(14086));
					// Returning here still runs the finally block, which deletes the saved file.
					return;
				}

				string tableName = GetString(19762) + DropDownListTemplate.SelectedValue;
				DataTable maxTable = data.Inquiry(GetString(19776) + tableName).Tables[0];
				// The next serial is the current maximum plus one, or 1 when the maximum comes
				// back empty (DBNull gives ""). For example, a maximum of 41 gives 42.
				int serialNo = maxTable.Rows[0][0].ToString() == "" ? 1 : (int)maxTable.Rows[0][0] + 1;
				string message = "";
				for (int index = 0; index < rowCount; index++)
				{
					string rowMessage;
					// The serial advances only on success, so accepted rows get consecutive
					// numbers. If rows 1 and 3 pass and row 2 fails with a maximum of 41, they get
					// 42 and 43. Failure text cites the 1-based row number.
					if (ImportRow(dataTable.Rows[index], serialNo, out rowMessage))
					{
						serialNo++;
						noneSucceeded = false;
					}
					else
					{
						allSucceeded = false;
						message = string.Concat(new object[]
						{
							message,
							GetString(5342),
							index + 1,
							GetString(14102),
							rowMessage,
							GetString(5692)
						});
					}
				}

				if (allSucceeded)
				{
					// The reported count is the file's total row count, which equals the inserted
					// count only in this branch.
					new Utils().WebMessageBox2(UpdatePanelMain, string.Concat(GetString(19820), dataTable.Rows.Count, GetString(14128)));
				}
				else if (noneSucceeded)
				{
					new Utils().WebMessageBox2(UpdatePanelMain, GetString(19840) + message);
				}
				else
				{
					new Utils().WebMessageBox2(UpdatePanelMain, GetString(19862) + message);
				}
			}
			catch (Exception ex)
			{
				// Any exception from the reader, a row lookup or the database ends the loop. Rows
				// inserted before it stay inserted and leave noneSucceeded false, so the log below
				// is still written.
				new Utils().WebMessageBox2(UpdatePanelMain, ex.Message);
			}
			finally
			{
				if (File.Exists(uploadFilePath))
				{
					File.Delete(uploadFilePath);
				}
			}

			// A log entry is written only when at least one row was inserted.
			if (noneSucceeded)
			{
				return;
			}

			DataTable logTable = data.Inquiry(GetString(19884)).Tables[0];
			// The log id uses the same max-plus-one rule as the serial, starting at 1 on an empty
			// result.
			int logId = logTable.Rows[0][0].ToString() == "" ? 1 : (int)logTable.Rows[0][0] + 1;
			int staffId = (int)((DataTable)ViewState[GetString(9750)]).Rows[0][GetString(2214)];
			string fileName = Path.GetFileNameWithoutExtension(FileUploadWisTb.FileName);
			string templateName = DropDownListTemplate.SelectedItem.Text;
			string note = textAreaNote.Value;
			string uploadTime = DateTime.Now.ToString(GetString(5402));
			// Text values pass through SqlText, while the numeric ids and the formatted time are
			// concatenated directly.
			string logSql = string.Concat(new object[]
			{
				GetString(19940),
				logId,
				GetString(11138),
				staffId,
				GetString(5660),
				SqlText(fileName),
				GetString(5670),
				SqlText(templateName),
				GetString(5670),
				uploadTime,
				GetString(5670),
				SqlText(note),
				GetString(1782)
			});
			data.Edit(logSql);

			int pageIndex = 0;
			// Without a pager row the list is reloaded from page 0.
			if (GridViewRecord.BottomPagerRow != null)
			{
				DropDownList dropDownListGo = (DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950));
				pageIndex = dropDownListGo.SelectedIndex;
			}
			int pageCount;
			GridViewRecord.DataSource = QueryRecords("", pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		/// <summary>
		/// Checks run in order, and the first failure returns false with its message. Success
		/// inserts one row carrying serialNo. Reading a column the uploaded file lacks makes the
		/// DataRow indexer throw ArgumentException, which reaches the caller's catch.
		/// </summary>
		private bool ImportRow(DataRow row, int serialNo, out string message)
		{
			string tableName = GetString(19762) + DropDownListTemplate.SelectedValue;
			string templateName = DropDownListTemplate.SelectedItem.Text;
			message = null;

			string itemNo = row[GetString(2430)].ToString();
			// Requiring exactly one lookup row means the Rows[0] reads in IsFieldMatch and
			// IsOtherFieldMatch find a row. Zero matches or duplicates reject the row.
			if (!HasSingleInquiryValue(itemNo))
			{
				message = GetString(20118);
				return false;
			}
			string checkValue = row[GetString(2440)].ToString();
			if (!IsFieldMatch(checkValue, itemNo))
			{
				message = GetString(20134);
				return false;
			}
			string category = row[GetString(2448)].ToString();
			if (!IsOtherFieldMatch(category, itemNo))
			{
				message = GetString(20156);
				return false;
			}

			DataRow staffRow = ((DataTable)ViewState[GetString(9750)]).Rows[0];
			string staffCategory = (string)staffRow[GetString(4902)];
			int staffType = (int)staffRow[GetString(2902)];
			Data data = new Data();
			DataTable categoryTable = data.Inquiry(GetString(10392)).Tables[0];
			// Only staff of type 2 are limited. The row's category must pass
			// CategoryIsInEditorCategory against the staff row's category and the category table.
			if (staffType == 2 && !new Utils().CategoryIsInEditorCategory(category, staffCategory, categoryTable))
			{
				message = GetString(14334) + category + GetString(20178);
				return false;
			}

			int firstNumber;
			try
			{
				// int.Parse throws FormatException on empty or non-numeric text and
				// OverflowException outside the Int32 range. Both become the row's message.
				firstNumber = int.Parse(row[GetString(2456)].ToString());
			}
			catch (Exception ex)
			{
				message = GetString(20194) + ex.Message;
				return false;
			}
			int secondNumber;
			try
			{
				secondNumber = int.Parse(row[GetString(2462)].ToString());
			}
			catch (Exception ex)
			{
				message = GetString(20204) + ex.Message;
				return false;
			}

			// The template's field rows drive both the column list and the value list, so the two
			// loops must walk fieldTable in the same order.
			DataTable fieldTable = data.Inquiry(GetString(20214) + SqlText(templateName) + GetString(20338)).Tables[0];
			string sql = GetString(20384) + tableName + GetString(20412);
			for (int index = 0; index < fieldTable.Rows.Count; index++)
			{
				sql = string.Concat(sql, GetString(20476), fieldTable.Rows[index][GetString(2214)], GetString(17694));
			}
			sql = string.Concat(sql, GetString(20486), serialNo);
			sql = sql + GetString(5660) + SqlText(itemNo);
			sql = string.Concat(sql, GetString(5682), firstNumber);
			sql = string.Concat(sql, GetString(11138), secondNumber);
			for (int index = 0; index < fieldTable.Rows.Count; index++)
			{
				// Each value is read from the uploaded row by the heading stored in the field row,
				// so the file must have a column with that heading.
				sql = string.Concat(sql, GetString(5660), SqlText(row[(string)fieldTable.Rows[index][GetString(2402)]]), GetString(228));
			}
			sql += GetString(5692);
			data.Edit(sql);
			return true;
		}

		protected void ButtonQuery_Click(object sender, EventArgs e)
		{
			// Both dates are required before a filter is built.
			if (dateTime1.Value == "")
			{
				new Utils().WebMessageBox2(UpdatePanelMain, GetString(3724));
				return;
			}
			if (dateTime2.Value == "")
			{
				new Utils().WebMessageBox2(UpdatePanelMain, GetString(3746));
				return;
			}
			string fromDate = dateTime1.Value;
			string toDate = dateTime2.Value;
			string condition = string.Concat(new string[]
			{
				GetString(20510),
				SqlText(fromDate),
				GetString(20544),
				SqlText(toDate),
				GetString(228)
			});
			int pageCount;
			GridViewRecord.DataSource = QueryRecords(condition, 0, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, 0);
			// The condition is kept so that paging, editing and deleting reuse the same filter.
			ViewState[GetString(9890)] = condition;
		}

		protected void ButtonDelete_Click(object sender, EventArgs e)
		{
			bool anyChecked = false;
			// DataKeys shares indexes with Rows, so each checked row maps to its record id. One
			// delete statement is issued per checked row.
			for (int index = 0; index < GridViewRecord.Rows.Count; index++)
			{
				CheckBox checkBox = (CheckBox)GridViewRecord.Rows[index].Cells[0].FindControl(GetString(3894));
				if (checkBox.Checked)
				{
					anyChecked = true;
					string recordId = GridViewRecord.DataKeys[index][GetString(2214)].ToString();
					new Data().Edit(GetString(20588) + recordId);
				}
			}
			if (!anyChecked)
			{
				new Utils().WebMessageBox2(UpdatePanelMain, GetString(3926));
				return;
			}
			int pageIndex = ((DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950))).SelectedIndex;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			// The pager index is clamped in case deleting emptied the last page. For example,
			// index 3 with a new page count of 3 shows index 2.
			BindPager(pageCount, pageIndex < pageCount ? pageIndex : pageCount - 1);
		}

		protected void GridViewRecord_RowEditing(object sender, GridViewEditEventArgs e)
		{
			int pageIndex = ((DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950))).SelectedIndex;
			// Setting EditIndex before rebinding renders that row with TextBoxes, which
			// RowDataBound then sizes.
			GridViewRecord.EditIndex = e.NewEditIndex;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		protected void GridViewRecord_RowUpdating(object sender, GridViewUpdateEventArgs e)
		{
			string recordId = GridViewRecord.DataKeys[e.RowIndex][GetString(2214)].ToString();
			TableCellCollection cells = GridViewRecord.Rows[e.RowIndex].Cells;
			// Cells 2 and 5 are the editable columns. Their first control in edit mode is the
			// TextBox.
			string firstValue = ((TextBox)cells[2].Controls[0]).Text;
			string secondValue = ((TextBox)cells[5].Controls[0]).Text;
			string sql = string.Concat(new string[]
			{
				GetString(20652),
				SqlText(firstValue),
				GetString(20722),
				SqlText(secondValue),
				GetString(11394),
				recordId
			});
			new Data().Edit(sql);
			int pageIndex = ((DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950))).SelectedIndex;
			// Setting EditIndex to -1 leaves edit mode on the rebind.
			GridViewRecord.EditIndex = -1;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		protected void GridViewRecord_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
		{
			int pageIndex = ((DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950))).SelectedIndex;
			GridViewRecord.EditIndex = -1;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
		{
			// Copies the header checkbox state to every row's checkbox.
			CheckBox checkBoxAll = (CheckBox)GridViewRecord.HeaderRow.Cells[0].FindControl(GetString(4026));
			for (int index = 0; index < GridViewRecord.Rows.Count; index++)
			{
				CheckBox checkBox = (CheckBox)GridViewRecord.Rows[index].Cells[0].FindControl(GetString(3894));
				checkBox.Checked = checkBoxAll.Checked;
			}
		}

		protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox checkBoxAll = (CheckBox)GridViewRecord.HeaderRow.Cells[0].FindControl(GetString(4026));
			// The header box ends checked only when every row is checked. With no rows it stays
			// true.
			bool @checked = true;
			for (int index = 0; index < GridViewRecord.Rows.Count; index++)
			{
				CheckBox checkBox = (CheckBox)GridViewRecord.Rows[index].Cells[0].FindControl(GetString(3894));
				@checked = @checked && checkBox.Checked;
			}
			checkBoxAll.Checked = @checked;
		}

		protected void LinkButtonFirst_Click(object sender, EventArgs e)
		{
			DropDownList dropDownListGo = (DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950));
			int pageIndex = dropDownListGo.SelectedIndex;
			// Does nothing when already on the first page.
			if (pageIndex == 0)
			{
				return;
			}
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], 0, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, 0);
		}

		protected void LinkButtonPrev_Click(object sender, EventArgs e)
		{
			DropDownList dropDownListGo = (DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950));
			int pageIndex = dropDownListGo.SelectedIndex;
			if (pageIndex <= 0)
			{
				return;
			}
			pageIndex--;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		protected void LinkButtonNext_Click(object sender, EventArgs e)
		{
			TableCell pagerCell = GridViewRecord.BottomPagerRow.Cells[0];
			DropDownList dropDownListGo = (DropDownList)pagerCell.FindControl(GetString(3950));
			int pageIndex = dropDownListGo.SelectedIndex;
			Label labelPageCount = (Label)pagerCell.FindControl(GetString(10252));
			// The page count comes from the label text that BindPager wrote in invariant culture.
			// For example, with 5 pages at index 4 the click is ignored.
			int pageCount = int.Parse(labelPageCount.Text);
			if (pageIndex >= pageCount - 1)
			{
				return;
			}
			pageIndex++;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		protected void LinkButtonLast_Click(object sender, EventArgs e)
		{
			TableCell pagerCell = GridViewRecord.BottomPagerRow.Cells[0];
			DropDownList dropDownListGo = (DropDownList)pagerCell.FindControl(GetString(3950));
			int pageIndex = dropDownListGo.SelectedIndex;
			Label labelPageCount = (Label)pagerCell.FindControl(GetString(10252));
			int pageCount = int.Parse(labelPageCount.Text);
			if (pageIndex == pageCount - 1)
			{
				return;
			}
			// The argument pageCount - 1 is computed before the call. The out value then replaces
			// pageCount, so BindPager uses the fresh count.
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageCount - 1, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageCount - 1);
		}

		protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
		{
			DropDownList dropDownListGo = (DropDownList)GridViewRecord.BottomPagerRow.Cells[0].FindControl(GetString(3950));
			// The drop-down items are pages 1..N in order, so its SelectedIndex is the 0-based
			// page.
			int pageIndex = dropDownListGo.SelectedIndex;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex);
		}

		protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			TableCell pagerCell = GridViewRecord.BottomPagerRow.Cells[0];
			DropDownList dropDownListPageSize = (DropDownList)pagerCell.FindControl(GetString(3982));
			// The new size applies to the query because QueryRecords reads
			// GridViewRecord.PageSize. The old index is then clamped to the new page count.
			GridViewRecord.PageSize = int.Parse(dropDownListPageSize.SelectedValue);
			DropDownList dropDownListGo = (DropDownList)pagerCell.FindControl(GetString(3950));
			int pageIndex = dropDownListGo.SelectedIndex;
			int pageCount;
			GridViewRecord.DataSource = QueryRecords((string)ViewState[GetString(9890)], pageIndex, out pageCount);
			GridViewRecord.DataBind();
			BindPager(pageCount, pageIndex < pageCount ? pageIndex : pageCount - 1);
		}

		protected void GridViewRecord_DataBound(object sender, EventArgs e)
		{
			// Forces the bottom pager row visible whenever it exists.
			if (GridViewRecord.BottomPagerRow == null)
			{
				return;
			}
			GridViewRecord.BottomPagerRow.Visible = true;
		}

		protected void GridViewRecord_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			// Only rows in edit state, alone or combined with Alternate, are sized.
			if (e.Row.RowState != (DataControlRowState.Alternate | DataControlRowState.Edit) && e.Row.RowState != DataControlRowState.Edit)
			{
				return;
			}
			Bitmap bitmap = new Bitmap(200, 20);
			Graphics graphics = Graphics.FromImage(bitmap);
			Font font = new Font(GetString(14910), 10.5f);
			TextBox textBox1 = (TextBox)e.Row.Cells[2].Controls[0];
			// The text is measured with a fixed font on a scratch bitmap, and the width is
			// truncated to whole pixels with a floor. For example, 120.7 gives 120 px, while 30
			// rises to 69.
			SizeF size1 = graphics.MeasureString(textBox1.Text, font);
			int width1 = (int)size1.Width;
			textBox1.Width = Unit.Pixel(width1 > 69 ? width1 : 69);
			TextBox textBox2 = (TextBox)e.Row.Cells[5].Controls[0];
			SizeF size2 = graphics.MeasureString(textBox2.Text, font);
			int width2 = (int)size2.Width;
			textBox2.Width = Unit.Pixel(width2 > 47 ? width2 : 47);
			font.Dispose();
			graphics.Dispose();
			bitmap.Dispose();
		}

		private void LoadTemplates()
		{
			DataTable templateTable = new Data().Inquiry(GetString(20750)).Tables[0];
			for (int index = 0; index < templateTable.Rows.Count; index++)
			{
				// The item text is the template name. The value is its id, which ImportRow appends
				// to the target table name.
				ListItem item = new ListItem((string)templateTable.Rows[index][GetString(15832)], templateTable.Rows[index][GetString(2214)].ToString());
				DropDownListTemplate.Items.Add(item);
			}
		}

		private DataTable QueryRecords(string condition, int pageIndex, out int pageCount)
		{
			DataRow staffRow = ((DataTable)ViewState[GetString(9750)]).Rows[0];
			int staffType = (int)staffRow[GetString(2902)];
			int staffId = (int)staffRow[GetString(2214)];
			// Staff of type 2 see only rows for their own staff id. The filter is either the whole
			// condition or appended to the date condition.
			if (staffType == 2)
			{
				if (condition == "")
				{
					condition = string.Concat(GetString(11454), staffId);
				}
				else
				{
					condition = string.Concat(condition, GetString(20898), staffId);
				}
			}
			int pageSize = GridViewRecord.PageSize;
			// PagingX returns one page at the given index and size and reports the total page
			// count through pageCount.
			return new Data().PagingX(GetString(20932), GetString(10660), condition, GetString(10666), pageSize, pageIndex, out pageCount).Tables[0];
		}

		private void BindPager(int pageCount, int pageIndex)
		{
			if (GridViewRecord.BottomPagerRow == null)
			{
				return;
			}
			TableCell pagerCell = GridViewRecord.BottomPagerRow.Cells[0];
			DropDownList dropDownListPageSize = (DropDownList)pagerCell.FindControl(GetString(3982));
			dropDownListPageSize.SelectedValue = GridViewRecord.PageSize.ToString(CultureInfo.InvariantCulture);
			Label labelPageCount = (Label)pagerCell.FindControl(GetString(10252));
			labelPageCount.Text = pageCount.ToString(CultureInfo.InvariantCulture);
			DropDownList dropDownListGo = (DropDownList)pagerCell.FindControl(GetString(3950));
			// Adds one item per page, with 1-based text. pageIndex must lie within 0..pageCount-1
			// for the selection to match a page.
			for (int index = 0; index < pageCount; index++)
			{
				int pageNumber = index + 1;
				dropDownListGo.Items.Add(new ListItem(pageNumber.ToString(CultureInfo.InvariantCulture)));
			}
			dropDownListGo.SelectedIndex = pageIndex;
		}

		private static bool HasSingleInquiryValue(string itemNo)
		{
			// True only for exactly one matching row.
			return new Data().Inquiry(GetString(14358) + SqlText(itemNo) + GetString(228)).Tables[0].Rows.Count == 1;
		}

		private static bool IsFieldMatch(string value, string itemNo)
		{
			string fieldValue = (string)new Data().Inquiry(GetString(20948) + SqlText(itemNo) + GetString(228)).Tables[0].Rows[0][GetString(2068)];
			// The comparison is ordinal and case-sensitive.
			return value == fieldValue;
		}

		private static bool IsOtherFieldMatch(string value, string itemNo)
		{
			string fieldValue = (string)new Data().Inquiry(GetString(21044) + SqlText(itemNo) + GetString(228)).Tables[0].Rows[0][GetString(4902)];
			return value == fieldValue;
		}

		private static string SqlText(object value)
		{
			// Doubles each single quote, so it's becomes it''s inside a quoted SQL literal.
			// Convert.ToString turns null into an empty string.
			return Convert.ToString(value).Replace("'", "''");
		}

		internal static string GetString(int id)
		{
			// Every SQL fragment, column name, control ID and message on the page is looked up
			// here by numeric id.
			return (string)ResourceStrings.StringTable.GetString(id);
		}
	}
}
