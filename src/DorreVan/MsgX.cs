/*
 * An ASP.NET Web Forms page that lists inquiry messages in a paged GridView, lets staff add a
 * message, delete checked rows and read or post feedback on one row. On the first request
 * Page_Load checks the staff member and stores their staff table in ViewState, and every later
 * handler reads staff_id and login_id back from it. Each grid refresh calls QueryInquiry, which
 * builds a filter from the saved search text, the login id and the tree selection, then fetches
 * one page through Data.PagingX. BindPager then rebuilds the custom pager: the page-size list, the
 * page-count label and the go-to-page list. Pager handlers take the current page from
 * DropDownListGo and the total from LabelPages, so BindPager must run after every bind.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DorreVan
{
	[LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
	public class MsgX : System.Web.UI.Page
	{
		/// <summary>
		/// ASP.NET fills these fields from the markup controls whose IDs match, so renaming one
		/// here needs the same change in the markup.
		/// </summary>
		protected HtmlForm form1;
		protected UpdatePanel UpdatePanelMain;
		protected TreeView TreeViewMessage;
		protected HtmlGenericControl queryPart;
		protected DropDownList DropDownListQuery;
		protected HtmlInputText textQuery;
		protected Button ButtonQuery;
		protected Button ButtonAddMessage;
		protected Button ButtonDeleteMessage;
		protected GridView GridViewMessage;
		protected Panel PanelAddMessage;
		protected UpdatePanel UpdatePanelAddMessage1;
		protected Label LabelIdentityX1;
		protected Label LabelUserName1;
		protected Label LabelDepartment1;
		protected HtmlTextArea textAreaMessage;
		protected HtmlGenericControl addMessageMessage;
		protected HtmlImage addMessageCheck;
		protected HtmlGenericControl addMessageTips;
		protected UpdatePanel UpdatePanelAddMessage2;
		protected Button ButtonAddMessageOk;
		protected Panel PanelFeedbackModal;
		protected UpdatePanel UpdatePanelFeedback1;
		protected Label LabelID;
		protected Label LabelIdentityX2;
		protected Label LabelUserName2;
		protected Label LabelDepartment2;
		protected Label LabelMessageTime;
		protected Label LabelMessage;
		protected Label LabelFeedbackTime;
		protected Label LabelFeedback;
		protected HtmlTableRow feedBack;
		protected HtmlTextArea textAreaFeedback;
		protected HtmlGenericControl feedbackMessage;
		protected HtmlImage feedbackCheck;
		protected HtmlGenericControl feedbackTips;
		protected UpdatePanel UpdatePanelFeedback2;
		protected Button ButtonFeedbackOk;

		/// <summary>
		/// Runs once before the type is first used, and LicenseManager.Validate throws a
		/// LicenseException when the provider named on the class attribute grants no valid license,
		/// so the page cannot be built without one.
		/// </summary>
		static MsgX()
		{
			LicenseManager.Validate(typeof(MsgX));
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Setup happens only on the first GET. Postbacks depend on the ViewState entries
			// written below.
			if (IsPostBack)
			{
				return;
			}
			DataTable staffTable = new Auth().GetValidatedStaffTable();
			if (staffTable == null)
			{
				// With no validated staff table the page renders with no grid data.
				return;
			}
			string loginId = staffTable.Rows[0]["login_id"].ToString();
			// ClientQueryString is the raw text after '?', so the whole query string must equal
			// the login id. For example, login id 2 must request the page with "?2".
			if (loginId != ClientQueryString)
			{
				Response.Write(LookupText(264));
				return;
			}
			// Stored under a resource-keyed entry that QueryInquiry and the handlers cast back to
			// a DataTable, always reading Rows[0].
			ViewState[LookupText(9750)] = staffTable;
			// For these two login ids the search area, the feedback input row and its button are
			// hidden.
			if (loginId == LookupText(10298) || loginId == LookupText(10684))
			{
				queryPart.Visible = false;
				feedBack.Visible = false;
				ButtonFeedbackOk.Visible = false;
			}
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry("", 0, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, 0);
			// Set to an empty string so the pager handlers always cast a non-null condition.
			ViewState["treeViewSelectedValue"] = "";
		}

		/// <summary>
		/// QueryInquiry reads TreeViewMessage.SelectedValue itself, so a node change only resets to
		/// page 0 and clears any saved search.
		/// </summary>
		protected void TreeViewMessage_SelectedNodeChanged(object sender, EventArgs e)
		{
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry("", 0, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, 0);
			ViewState["treeViewSelectedValue"] = "";
		}

		protected void ButtonQuery_Click(object sender, EventArgs e)
		{
			string strQuery = "";

			if (textQuery.Value != "")
			{
				// EscapeSql doubles quotes, so "O'Neil" becomes "O''Neil". The dropdown value and
				// the text are joined by "/" with a resource suffix.
				strQuery = DropDownListQuery.SelectedValue + "/" + EscapeSql(textQuery.Value) + LookupText(228);
			}
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry(strQuery, 0, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, 0);
			// Saved so that paging, delete, add and feedback rebinds keep this search.
			ViewState["treeViewSelectedValue"] = strQuery;
		}

		protected void ButtonDeleteMessage_Click(object sender, EventArgs e)
		{
			bool anyChecked = false;
			DataRow staffRow = ((DataTable)ViewState[LookupText(9750)]).Rows[0];
			int id = (int)staffRow["login_id"];
			int staffId = (int)staffRow["staff_id"];
			for (int index = 0; index < GridViewMessage.Rows.Count; index++)
			{
				CheckBox controlCheckBox = (CheckBox)GridViewMessage.Rows[index].Cells[0].FindControl("CheckBoxSelect");
				if (controlCheckBox.Checked)
				{
					anyChecked = true;
					// DataKeys and Rows share the same row positions on the current page, so
					// "staff_id" must be listed in the grid's DataKeyNames.
					int dataKeyInquiry = (int)GridViewMessage.DataKeys[index]["staff_id"];
					Data objData = new Data();
					// Either statement gets the row key appended. The first runs when login id
					// isn't 1 or the row belongs to the current staff member, and the second runs
					// otherwise.
					if (id != 1 || staffId == dataKeyInquiry)
					{
						objData.Edit(LookupText(10794) + dataKeyInquiry);
					}
					else
					{
						objData.Edit(LookupText(10702) + dataKeyInquiry);
					}
				}
			}

			if (anyChecked)
			{
				DropDownList listGo = (DropDownList)GridViewMessage.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
				int indexPage = listGo.SelectedIndex;
				int pageCount;
				GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], indexPage, out pageCount);
				GridViewMessage.DataBind();
				// Deleting can shrink the page count. For example, with index 4 and a new
				// pageCount of 4, the last valid index 3 is shown.
				BindPager(pageCount, indexPage < pageCount ? indexPage : pageCount - 1);
			}
			else
			{
				// When nothing is checked, the tree is reset and a message box is shown through
				// the update panel.
				new Utils().ResettingTreeView(UpdatePanelMain);
				new Utils().WebMessageBox2(UpdatePanelMain, "Did not select any item!");
			}
		}

		/// <summary>
		/// Copies the header checkbox state onto every row checkbox.
		/// </summary>
		protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox chControl = (CheckBox)GridViewMessage.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll");
			for (int index = 0; index < GridViewMessage.Rows.Count; index++)
			{
				CheckBox currentCheckBox = (CheckBox)GridViewMessage.Rows[index].Cells[0].FindControl("CheckBoxSelect");
				currentCheckBox.Checked = chControl.Checked;
			}
		}

		protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox chControl = (CheckBox)GridViewMessage.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll");
			// Starts true, so the header ends checked only if every row is checked, and also when
			// there are no rows.
			bool chAllChecked = true;
			for (int index = 0; index < GridViewMessage.Rows.Count; index++)
			{
				CheckBox currentCheckBox = (CheckBox)GridViewMessage.Rows[index].Cells[0].FindControl("CheckBoxSelect");
				chAllChecked = chAllChecked && currentCheckBox.Checked;
			}
			chControl.Checked = chAllChecked;
		}

		protected void LinkButtonFirst_Click(object sender, EventArgs e)
		{
			DropDownList listGo = (DropDownList)GridViewMessage.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
			// BindPager adds one item per page in order, so the selected index is the zero-based
			// current page.
			int indexPage = listGo.SelectedIndex;
			if (indexPage == 0)
			{
				return;
			}
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], 0, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, 0);
		}

		protected void LinkButtonPrev_Click(object sender, EventArgs e)
		{
			DropDownList listGo = (DropDownList)GridViewMessage.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
			int indexPage = listGo.SelectedIndex;
			if (indexPage <= 0)
			{
				return;
			}
			indexPage--;
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], indexPage, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, indexPage);
		}

		protected void LinkButtonNext_Click(object sender, EventArgs e)
		{
			TableCell tableCell = GridViewMessage.BottomPagerRow.Cells[0];
			DropDownList listGo = (DropDownList)tableCell.FindControl("DropDownListGo");
			int indexPage = listGo.SelectedIndex;
			Label labelPages = (Label)tableCell.FindControl("LabelPages");
			// The total comes back from the label BindPager wrote. A label of "5" means the last
			// index is 4.
			int pageCount = Int32.Parse(labelPages.Text);
			if (indexPage >= pageCount - 1)
			{
				return;
			}
			indexPage++;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], indexPage, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, indexPage);
		}

		protected void LinkButtonLast_Click(object sender, EventArgs e)
		{
			TableCell tableCell = GridViewMessage.BottomPagerRow.Cells[0];
			DropDownList listGo = (DropDownList)tableCell.FindControl("DropDownListGo");
			int indexPage = listGo.SelectedIndex;
			Label labelPages = (Label)tableCell.FindControl("LabelPages");
			int pageCount = Int32.Parse(labelPages.Text);
			if (indexPage == pageCount - 1)
			{
				return;
			}
			// pageCount is overwritten by the out argument, so BindPager gets the fresh count and
			// last index.
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], pageCount - 1, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, pageCount - 1);
		}

		protected void DropDownListGo_SelectedIndexChanged(object sender, EventArgs e)
		{
			DropDownList listGo = (DropDownList)GridViewMessage.BottomPagerRow.Cells[0].FindControl("DropDownListGo");
			int indexPage = listGo.SelectedIndex;
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], indexPage, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, indexPage);
		}

		protected void DropDownListPageSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			TableCell tableCell = GridViewMessage.BottomPagerRow.Cells[0];
			DropDownList listPageSize = (DropDownList)tableCell.FindControl("DropDownListPageSize");
			// The new size must be set before the query because QueryInquiry passes
			// GridView.PageSize to PagingX.
			GridViewMessage.PageSize = Int32.Parse(listPageSize.SelectedValue);

			DropDownList listGo = (DropDownList)tableCell.FindControl("DropDownListGo");
			int selectedPageIndex = listGo.SelectedIndex;

			int pageCount;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], selectedPageIndex, out pageCount);
			GridViewMessage.DataBind();
			// A larger page size can cut the page count. With 60 rows, moving from page index 3 at
			// size 10 to size 50 gives pageCount 2, so index 1 is shown.
			BindPager(pageCount, selectedPageIndex < pageCount ? selectedPageIndex : pageCount - 1);
		}

		protected void GridViewMessage_DataBound(object sender, EventArgs e)
		{
			if (GridViewMessage.BottomPagerRow == null) return;

			// Each bind holds only one page of rows, so the GridView would otherwise hide its
			// pager row and the custom pager with it.
			GridViewMessage.BottomPagerRow.Visible = true;
		}

		protected void GridViewMessage_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType != DataControlRowType.DataRow)
			{
				return;
			}
			// Cell indexes 6, 8 and 9 follow the column order in the markup. For login id 2 or 3
			// the detail link gets a different caption.
			int iStatus = (int)((DataTable)ViewState[LookupText(9750)]).Rows[0]["login_id"];
			LinkButton linkButton = (LinkButton)e.Row.Cells[9].FindControl(LookupText(10860));
			if (iStatus == 2 || iStatus == 3)
			{
				linkButton.Text = LookupText(10892);
			}

			string strTemp = e.Row.Cells[6].Text;
			// Text longer than 8 characters is cut to its first 7 plus a resource suffix, and the
			// full text moves to the tooltip. A 10-character message shows 7 characters plus the
			// suffix.
			if (strTemp.Length > 8)
			{
				e.Row.Cells[6].Text = strTemp.Substring(0, 7) + LookupText(10900);
				e.Row.Cells[6].ToolTip = strTemp;
			}

			string strComment = e.Row.Cells[8].Text;
			// A comment cell that matches this resource text turns the detail link red.
			if (strComment == LookupText(10910))
			{
				linkButton.ForeColor = Color.Red;
			}
			if (strComment.Length > 8)
			{
				e.Row.Cells[8].Text = strComment.Substring(0, 7) + LookupText(10900);
				e.Row.Cells[8].ToolTip = strComment;
			}
		}

		protected void ButtonAddMessage_Click(object sender, EventArgs e)
		{
			// Shows the add dialog and fills its labels from the stored staff row.
			addMessageMessage.Style.Add("visibility", "visible");
			DataRow staffRow = ((DataTable)ViewState[LookupText(9750)]).Rows[0];
			LabelIdentityX1.Text = (string)staffRow["staff_title"];
			LabelUserName1.Text = (string)staffRow["staff_name"];
			LabelDepartment1.Text = (string)staffRow["department_title"];
		}

		protected void ButtonAddMessageOk_Click(object sender, EventArgs e)
		{
			Data objData = new Data();
			// Reads the largest inquiry_id so the new row can take the next value.
			DataTable dtX = objData.Inquiry("select inquiry_id from inquiry where inquiry_id = (select max(inquiry_id) from inquiry)").Tables[0];

			int id;
			// An empty table or a DBNull value, whose ToString is "", starts at 1. Otherwise a max
			// of 41 gives 42.
			if (dtX.Rows.Count == 0 || dtX.Rows[0][0].ToString() == "")
			{
				id = 1;
			}
			else
			{
				id = (int)dtX.Rows[0][0] + 1;
			}
			int staffId = (int)((DataTable)ViewState[LookupText(9750)]).Rows[0]["staff_id"];
			string strTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			string strMessage = textAreaMessage.Value;
			// The insert text is built from resource fragments interleaved with the id, staff id,
			// timestamp and escaped message.
			object[] r1 = { LookupText(10984), id, LookupText(11138), staffId, LookupText(5660),
							strTime, LookupText(5670), EscapeSql(strMessage), LookupText(11146) };
			objData.Edit(string.Concat(r1));

			// When no pager row was rendered, the refresh falls back to page 0.
			int indexPage = GridViewMessage.BottomPagerRow == null
				? 0
				: ((DropDownList)GridViewMessage.BottomPagerRow.Cells[0].FindControl("DropDownListGo")).SelectedIndex;
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], indexPage, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, indexPage);
			addMessageMessage.Style.Add("visibility", LookupText(10182));
		}

		protected void GridViewMessage_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			// Only the detail command is handled here, and all other row commands are ignored.
			if (e.CommandName != LookupText(10860))
			{
				return;
			}

			feedbackMessage.Style.Add("visibility", "visible");
			// CommandArgument is parsed as the row position into DataKeys.
			DataKey dataKeyInquiry = GridViewMessage.DataKeys[Int32.Parse((string)e.CommandArgument)];
			int pageCount;
			// The detail is re-queried using a resource prefix plus the row's staff_id key, and
			// only the first returned row fills the dialog.
			DataTable dt = QueryInquiry(LookupText(11164) + dataKeyInquiry["staff_id"], 0, out pageCount);
			DataRow dtRow = dt.Rows[0];
			LabelID.Text = dtRow["staff_id"].ToString();
			LabelIdentityX2.Text = (string)dtRow["staff_title"];
			LabelUserName2.Text = (string)dtRow["staff_name"];
			LabelDepartment2.Text = (string)dtRow["department_title"];
			LabelMessageTime.Text = dtRow["inquiry_create"].ToString();
			// HTML-encoded because Label renders its Text without encoding. ToString turns a
			// DBNull comment into "".
			LabelMessage.Text = System.Web.HttpUtility.HtmlEncode((string)dtRow["inquiry_message"]);
			LabelFeedbackTime.Text = dtRow["inquiry_comment_time"].ToString();
			LabelFeedback.Text = System.Web.HttpUtility.HtmlEncode(dtRow["inquiry_comment"].ToString());
		}

		protected void ButtonFeedbackOk_Click(object sender, EventArgs e)
		{
			if (TrialLicensing.LicenseState.Activated())
			{
				// TimeSpan.Days truncates toward zero. The save is skipped only when the last
				// check lies at least one whole day before now, since half a day earlier gives
				// Days 0.
				if (TrialLicensing.LicenseState.LastCheck() != DateTime.Parse(LookupText(2960)))
				{
					TimeSpan diff = TrialLicensing.LicenseState.LastCheck() - DateTime.Now;
					if (diff.Days < 0)
					{
						return;
					}
				}
				int inquiryCount = new Data().Inquiry(LookupText(3000)).Tables[0].Rows.Count;
				// The edition comes from the entry at index 5 of the Settings sorted list, which
				// is ordered by key.
				string edition = (string)((SortedList)TrialLicensing.LicenseState.Settings()).GetByIndex(5);
				if (edition == LookupText(3044))
				{
					// One edition stops at more than 299 counted rows and the other at more than
					// 599, and any other edition has no limit. Blocked saves return without a
					// message.
					if (inquiryCount > 299)
					{
						return;
					}
				}
				else if (edition == LookupText(3058))
				{
					if (inquiryCount > 599)
					{
						return;
					}
				}
			}

			string strTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			// The update is built from resource pieces, the escaped feedback, the timestamp and
			// LabelID.Text, which was set when the detail dialog was opened.
			string strComment = LookupText(11286) + EscapeSql(textAreaFeedback.Value);
			string[] r1 = { strComment, LookupText(11352), strTime, LookupText(11394), LabelID.Text };
			string qStringInquiry = string.Concat(r1);
			new Data().Edit(qStringInquiry);
			// The dialog labels show the saved values directly, without re-querying.
			LabelFeedbackTime.Text = strTime;
			LabelFeedback.Text = textAreaFeedback.Value;

			int indexPage = ((DropDownList)GridViewMessage.BottomPagerRow.Cells[0].FindControl("DropDownListGo")).SelectedIndex;
			int pageCount;
			GridViewMessage.DataSource = QueryInquiry((string)ViewState["treeViewSelectedValue"], indexPage, out pageCount);
			GridViewMessage.DataBind();
			BindPager(pageCount, indexPage);
			feedbackMessage.Style.Add("visibility", LookupText(10182));
		}

		/// <summary>
		/// Returns only the requested page, with the total page count from PagingX in pageCount.
		/// </summary>
		private DataTable QueryInquiry(string condition, int pageIndex, out int pageCount)
		{
			DataRow dtRow = ((DataTable)ViewState[LookupText(9750)]).Rows[0];
			// A non-empty search gets a resource suffix so later clauses can follow, and an empty
			// one stays empty.
			condition = condition == "" ? "" : condition + LookupText(10284);
			// Staff whose login id isn't 1 see only their own inquiries, and login id 1 gets a
			// resource clause instead.
			if ((int)dtRow["login_id"] != 1)
			{
				condition = condition + "and inquiry.staff_id = " + dtRow["staff_id"];
			}
			else
			{
				condition = condition + LookupText(11424);
			}
			string treeViewSelectedValue = TreeViewMessage.SelectedValue;
			if (treeViewSelectedValue != null)
			{
				// Only these two tree values add a filter, and any other selection adds nothing.
				if (treeViewSelectedValue == LookupText(4926))
				{
					condition = condition + LookupText(11478);
				}
				else if (treeViewSelectedValue == LookupText(10298))
				{
					condition = condition + LookupText(11562);
				}
			}
			int cPageSize = GridViewMessage.PageSize;
			// The left join adds the rows whose state is 2 or 3, while the inner joins drop
			// inquiries without a matching staff or department. The column aliases give the names
			// the handlers read, and rows are ordered newest update first.
			return new Data().PagingX(
					"inquiry left join(" +
					" select inquiry.inquiry_id,inquiry.staff_id,inquiry.message,inquiry.inquiry_state,inquiry.inquiry_create,inquiry.inquiry_update,inquiry.inquiry_creator_id,inquiry.inquiry_updater_id" +
					" from inquiry inner join" +
					" (select inquiry_id from inquiry where inquiry_state in (2,3)) as tableA" +
					" on inquiry.inquiry_id = tableA.inquiry_id order by inquiry.inquiry_id desc" +
					" ) as tableB" +
					" on inquiry.inquiry_id=tableB.inquiry_id" +
					" inner join staff on inquiry.staff_id = staff.staff_id inner join department on staff.department_id = department.department_id ",
					"inquiry.inquiry_id,staff.staff_id,staff.staff_name as staff_name,staff.staff_title as staff_title,department.department_id,department.department_title as department_title," +
					"inquiry.inquiry_message as inquiry_message,staff.staff_name as staff_comment,staff.staff_title as staff_comment_title,inquiry.inquiry_comment," +
					"inquiry.inquiry_comment_time,inquiry.inquiry_state,inquiry.inquiry_create,inquiry.inquiry_update,inquiry.inquiry_creator_id,inquiry.inquiry_updater_id",
					condition,
					"inquiry.inquiry_update desc",
					cPageSize, pageIndex, out pageCount).Tables[0];
		}

		private void BindPager(int pageCount, int pageIndex)
		{
			// Without a pager row there is nothing to sync.
			if (GridViewMessage.BottomPagerRow == null) return;
			TableCell tableCell = GridViewMessage.BottomPagerRow.Cells[0];
			DropDownList listPageSize = (DropDownList)tableCell.FindControl("DropDownListPageSize");
			// Uses invariant culture so the value matches the list's item values.
			listPageSize.SelectedValue = GridViewMessage.PageSize.ToString(CultureInfo.InvariantCulture);
			Label labelPages = (Label)tableCell.FindControl("LabelPages");
			labelPages.Text = pageCount.ToString(CultureInfo.InvariantCulture);
			DropDownList listGo = (DropDownList)tableCell.FindControl("DropDownListGo");
			// DataBind rebuilds the pager row, so the list starts empty here. A pageCount of 3
			// adds "1", "2" and "3".
			for (int i = 0; i < pageCount; i++)
			{
				int currentPages = i + 1;
				ListItem litem = new ListItem(currentPages.ToString(CultureInfo.InvariantCulture));
				listGo.Items.Add(litem);
			}
			// The index must fall within the added items, which is why callers clamp it to
			// pageCount - 1.
			listGo.SelectedIndex = pageIndex;
		}

		private static string EscapeSql(string value)
		{
			// Doubles each single quote, and null is returned as null.
			return value == null ? null : value.Replace("'", "''");
		}

		private static string LookupText(int id)
		{
			// Fetches the text stored under this numeric id in ResourceStrings.StringTable.
			return (string)ResourceStrings.StringTable.GetString(id);
		}
	}
}
