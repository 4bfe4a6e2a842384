/*
 * Keeps the header select-all checkbox and the row checkboxes of GridViewLog in step. Ticking the
 * header sets every row to match. Changing any row ticks the header only when all rows are ticked.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void CheckBoxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cball = (CheckBox)GridViewLog.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll");

            for (int i = 0; i < GridViewLog.Rows.Count; i++)
            {
                CheckBox cbone = (CheckBox)GridViewLog.Rows[i].Cells[0].FindControl("CheckBoxSelect");

                // GridViewLog.Rows holds only the rows of the current page, so rows on other pages
                // are untouched.
                cbone.Checked = Convert.ToBoolean(cball.Checked);
            }//*对GridView的所有行的行的cell[0].checkbox的all进行循环赋值
        }//*CheckBoxSelectAll_CheckedChanged

        protected void CheckBoxSelect_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cball = (CheckBox)GridViewLog.HeaderRow.Cells[0].FindControl("CheckBoxSelectAll");

            // Starts true and is cleared by any unticked row, so an empty grid leaves the header
            // ticked.
            Boolean h = true;

            for (int j = 0; j < GridViewLog.Rows.Count; j++)
            {
                CheckBox cbone = (CheckBox)GridViewLog.Rows[j].Cells[0].FindControl("CheckBoxSelect");

                if (cbone.Checked == false) { h = false; }
            }//*stepOut
            cball.Checked = h;//*逐行检测selectall状态的合理性）
        }//*CheckBoxSelect_CheckedChanged
    }//*class
}//*namespace
