/*
 * Staff-grid event handlers: a delete that removes every checked row by its data key, and an
 * import that saves an uploaded CSV or Excel file under a temporary name, reads it into a
 * DataTable and passes each row to ValidateImportRow. ValidateImportRow checks the row, then
 * either updates the existing staff record or inserts one with the next free ID. Both handlers end
 * by rebinding the same page of GridViewStaff from the query kept in ViewState and rebuilding the
 * pager drop-downs. SqlText doubles quotes in every value placed into the built SQL text.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
	public partial class Staff12 : System.Web.UI.Page
	{
		#region ○メソッド 削除 - protected void ButtonDelete_Click
		/// <summary>
		/// 削除
		/// </summary>
		protected void ButtonDelete_Click(object sender, EventArgs e)
		{
			bool blChkOn; int intLoop, intPageIndex, intPageCount;
			CheckBox objCheckBox; string strID;

			#region 処理(Action)

			//_/_/_/_/_/ 削除
			blChkOn = false;
			// Rows holds only the grid's current page, so only checked rows on that page are
			// deleted.
			for(intLoop = 0; intLoop < GridViewStaff.Rows.Count; intLoop++)
			{
				objCheckBox = (CheckBox)GridViewStaff.Rows[intLoop].Cells[0].FindControl(GetLocalizedText(3894));
				if(objCheckBox.Checked)
				{
					blChkOn = true;
					// A row whose data-key value is empty still counts as checked but issues no
					// delete.
					strID = GridViewStaff.DataKeys[intLoop][GetLocalizedText(2214)].ToString();
					if(strID != "")
					{
						new Data().Edit(GetLocalizedText(13970) + SqlText(strID) + GetLocalizedText(12498));
					}
				}//Checkオン
			}//For用

			//_/_/_/_/_/ 選択なし
			if(blChkOn == false)
			{
				// Nothing was checked, so the grid is not rebound.
				new Utils().ResettingTreeView(UpdatePanelMain);
				new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(3926));
				return;
			}

			//_/_/_/_/_/ 再表示
			intPageIndex = 0;
			if(GridViewStaff.BottomPagerRow != null)
			{
				// The pager drop-down's SelectedIndex is the page currently shown; with no pager
				// row the grid reloads page 0.
				intPageIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl(GetLocalizedText(3950))).SelectedIndex;
			}
			GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intPageIndex, out intPageCount);
			GridViewStaff.DataBind();
			// After deletions the page count can shrink, so the old index is clamped, e.g. index 2
			// with only 2 pages left becomes 1.
			PopulateRowDropDowns(intPageCount, intPageIndex < intPageCount ? intPageIndex : intPageCount - 1);

			#endregion
		}
		#endregion
		#region ○メソッド 取込み - protected void ButtonImportStaffOk_Click
		/// <summary>
		/// 取込み
		/// </summary>
		protected void ButtonImportStaffOk_Click(object sender, EventArgs e)
		{
			int intStaffCount, intRowCount, intNewId, intLoop, intPageIndex, intPageCount;
			string strEdition, strExtension, strFileName, strMessage, strError;
			bool blAllOk, blAllNg;
			Data objData;
			DataTable objDataTable, objDataTableMax;
			TimeSpan objSpan;

			#region 処理(Action)

			//_/_/_/_/_/ ライセンスチェック
			if(IsTimeAvailable())
			{
				// When this check is active, the import returns with no message if the date
				// difference is negative or the staff count passes the limit for the edition read
				// from the provider value.
				if(AreDatesDifferent(GetProviderDate(), ParseDateTime(GetLocalizedText(2960))))
				{
					objSpan = GetDateDifference(GetProviderDate(), GetNow());
					if(objSpan.Days < 0) return;
				}
				intStaffCount = new Data().Inquiry((string)GetLocalizedText(3000)).Tables[0].Rows.Count;
				strEdition = (string)GetSortedListByIndex(GetProviderValue(), 5);
				if(strEdition != null)
				{
					if(strEdition == (string)GetLocalizedText(3044))
					{
						// 300 or more existing rows stops the import for this edition.
						if(intStaffCount > 299) return;
					}
					else if(strEdition == (string)GetLocalizedText(3058))
					{
						if(intStaffCount > 599) return;
					}
				}
			}

			new Utils().ResettingTreeView(UpdatePanelMain);

			//_/_/_/_/_/ ファイル選択チェック
			if(FileUploadStaff.HasFile == false)
			{
				new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(14032));
				return;
			}
			strExtension = Path.GetExtension(FileUploadStaff.FileName);
			// A GUID in "N" format (32 hex digits) plus the uploaded extension gives a unique
			// name, so concurrent uploads do not overwrite each other.
			strFileName = Server.MapPath(GetLocalizedText(14048) + Guid.NewGuid().ToString("N") + strExtension);
			blAllOk = true;
			blAllNg = true;

			try
			{
				//_/_/_/_/_/ ファイル読込み
				if(File.Exists(strFileName)) File.Delete(strFileName);
				FileUploadStaff.SaveAs(strFileName);
				objData = new Data();
				// Only this extension, compared case-insensitively, is read as CSV; any other
				// extension goes to the Excel reader.
				if(string.Equals(strExtension, GetLocalizedText(14074), StringComparison.CurrentCultureIgnoreCase))
				{
					objDataTable = objData.Csv2DataTable(strFileName);
				}
				else
				{
					objDataTable = objData.Excel2DataTable(strFileName);
				}

				intRowCount = objDataTable.Rows.Count;
				if(intRowCount == 0)
				{
					new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(14086));
					// Returning inside try still runs the finally block, so the temporary file is
					// removed.
					return;
				}

				//_/_/_/_/_/ 新規ID
				objDataTableMax = objData.Inquiry(GetLocalizedText(13582)).Tables[0];
				// An empty maximum (no staff yet) starts IDs at 1; otherwise the next ID is max +
				// 1, e.g. 41 gives 42.
				if(objDataTableMax.Rows[0][0].ToString() == "")
				{
					intNewId = 1;
				}
				else
				{
					intNewId = (int)objDataTableMax.Rows[0][0] + 1;
				}

				//_/_/_/_/_/ 1行ずつ取込み
				strMessage = "";
				for(intLoop = 0; intLoop < intRowCount; intLoop++)
				{
					if(ValidateImportRow(objDataTable.Rows[intLoop], intNewId, out strError))
					{
						// The ID advances after every successful row, updates included, so
						// inserted IDs may skip values.
						intNewId++;
						blAllNg = false;
					}
					else
					{
						blAllOk = false;
						// Row numbers in the message are 1-based.
						strMessage = strMessage + GetLocalizedText(5342) + (intLoop + 1) + GetLocalizedText(14102) + strError + GetLocalizedText(5692);
					}
				}

				//_/_/_/_/_/ 結果表示
				if(blAllOk)
				{
					new Utils().WebMessageBox2(UpdatePanelMain, string.Concat(GetLocalizedText(14108), intRowCount, GetLocalizedText(14128)));
				}
				else if(blAllNg)
				{
					new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(14134) + strMessage);
				}
				else
				{
					new Utils().WebMessageBox2(UpdatePanelMain, GetLocalizedText(14156) + strMessage);
				}
			}
			catch(Exception ex)
			{
				// After an exception blAllNg stays true unless an earlier row succeeded, and that
				// decides whether the grid is rebound below.
				new Utils().WebMessageBox2(UpdatePanelMain, ex.Message);
			}
			finally
			{
				if(File.Exists(strFileName)) File.Delete(strFileName);
			}

			// No row was written, so the grid has nothing new to show.
			if(blAllNg) return;

			//_/_/_/_/_/ 再表示
			intPageIndex = 0;
			if(GridViewStaff.BottomPagerRow != null)
			{
				intPageIndex = ((DropDownList)GridViewStaff.BottomPagerRow.Cells[0].FindControl(GetLocalizedText(3950))).SelectedIndex;
			}
			GridViewStaff.DataSource = GetPagedTable((string)ViewState[GetLocalizedText(9890)], intPageIndex, out intPageCount);
			GridViewStaff.DataBind();
			// The index is passed without clamping, since imports add or change rows but do not
			// remove them.
			PopulateRowDropDowns(intPageCount, intPageIndex);

			#endregion
		}
		#endregion
		#region ○メソッド - private bool ValidateImportRow
		/// <summary>
		/// 取込み行のチェックと登録・更新
		/// </summary>
		/// <param name="objRow">取込み行</param>
		/// <param name="intNewId">新規登録時のID</param>
		/// <param name="strMessage">エラー内容</param>
		/// <returns>[結果]True：正常、False：異常</returns>
		private bool ValidateImportRow(DataRow objRow, int intNewId, out string strMessage)
		{
			string strStaffId, strCategoryId, strEditorCategory, strPassword, strSql;
			Data objData;
			DataRow objBaseRow;
			int intAuthority;
			DataTable objEditorTable;

			#region 処理(Action)

			//_/_/_/_/_/ 必須チェック
			strStaffId = objRow[GetLocalizedText(14178)].ToString();
			// An empty staff ID fails the row before any query runs.
			if(strStaffId == "")
			{
				strMessage = GetLocalizedText(14198);
				return false;
			}

			//_/_/_/_/_/ カテゴリー存在チェック
			strCategoryId = objRow[GetLocalizedText(14214)].ToString();
			objData = new Data();
			if(objData.Inquiry(GetLocalizedText(14232) + SqlText(strCategoryId) + GetLocalizedText(228)).Tables[0].Rows.Count == 0)
			{
				strMessage = strCategoryId + GetLocalizedText(14324);
				return false;
			}

			//_/_/_/_/_/ 権限チェック
			objBaseRow = ((DataTable)ViewState[GetLocalizedText(9750)]).Rows[0];
			strEditorCategory = (string)objBaseRow[GetLocalizedText(4902)];
			intAuthority = (int)objBaseRow[GetLocalizedText(2902)];
			objEditorTable = objData.Inquiry(GetLocalizedText(10392)).Tables[0];
			// The editor-category check applies only to authority value 2; any other authority
			// skips it.
			if(intAuthority == 2 && new Utils().CategoryIsInEditorCategory(strCategoryId, strEditorCategory, objEditorTable) == false)
			{
				strMessage = GetLocalizedText(14334) + strCategoryId + GetLocalizedText(14346);
				return false;
			}

			// Exactly one matching staff row means update; zero matches, or more than one, takes
			// the insert branch.
			if(objData.Inquiry(GetLocalizedText(14358) + SqlText(strStaffId) + GetLocalizedText(228)).Tables[0].Rows.Count == 1)
			{
				//_/_/_/_/_/ 更新
				strSql = string.Concat(GetLocalizedText(14442), SqlText(objRow[GetLocalizedText(2440)]));
				strSql = strSql + GetLocalizedText(14504) + SqlText(strCategoryId);
				strSql = strSql + GetLocalizedText(14542) + SqlText(objRow[GetLocalizedText(14566)]);
				strSql = strSql + GetLocalizedText(14574) + SqlText(objRow[GetLocalizedText(14604)]);
				strSql = strSql + GetLocalizedText(14612) + SqlText(objRow[GetLocalizedText(14640)]);
				strPassword = objRow[GetLocalizedText(14654)].ToString();
				// An empty password leaves the stored hash unchanged on update.
				if(strPassword != "")
				{
					strSql = strSql + GetLocalizedText(14662) + new Utils().Hmacsha1Encrypt(strPassword);
				}
				strSql = strSql + GetLocalizedText(14694) + SqlText(strStaffId) + GetLocalizedText(228);
			}
			else
			{
				//_/_/_/_/_/ 登録
				strSql = string.Concat(GetLocalizedText(13636), intNewId);
				strSql = strSql + GetLocalizedText(5660) + SqlText(strStaffId);
				strSql = strSql + GetLocalizedText(5670) + SqlText(objRow[GetLocalizedText(2440)]);
				strSql = strSql + GetLocalizedText(5670) + SqlText(strCategoryId);
				strSql = strSql + GetLocalizedText(5670) + SqlText(objRow[GetLocalizedText(14566)]);
				strSql = strSql + GetLocalizedText(5670) + SqlText(objRow[GetLocalizedText(14604)]);
				strSql = strSql + GetLocalizedText(5670) + SqlText(objRow[GetLocalizedText(14640)]);
				// On insert the password is always hashed, even when the cell is empty.
				strSql = strSql + GetLocalizedText(5670) + new Utils().Hmacsha1Encrypt(objRow[GetLocalizedText(14654)].ToString());
				strSql = strSql + GetLocalizedText(13950);
			}
			objData.Edit(strSql);
			// Callers read strMessage only when the result is false.
			strMessage = null;
			return true;

			#endregion
		}
		#endregion
		#region ○メソッド - private static string SqlText
		/// <summary>
		/// SQL文字列用に引用符をエスケープする
		/// </summary>
		private static string SqlText(object objValue)
		{
			// Convert.ToString turns null and DBNull into an empty string; quotes are doubled,
			// e.g. it's becomes it''s.
			return Convert.ToString(objValue).Replace("'", "''");
		}
		#endregion
	}
}
