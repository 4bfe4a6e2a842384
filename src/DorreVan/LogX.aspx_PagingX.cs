/*
 * Builds the filter for one page of log rows and fetches that page. The staff row cached in
 * ViewState gives a level, a category key and a staff value; the tree selection and a login
 * address read through Data narrow the rows further, and Data.PagingX runs the final query with
 * the grid's page size.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        private DataTable PagingX(string condition, int pageIndex, out int pageCount)
        {
            string selectedValue = TreeViewLog.SelectedValue;
            DataRow staffRow = ((DataTable)ViewState[LookupString(9750)]).Rows[0];
            string staffValue = ((string)staffRow[LookupString(4880)]).Replace("'", "''");
            string categoryKey = (string)staffRow[LookupString(4902)];
            int level = (int)staffRow[LookupString(2902)];

            Data data = new Data();
            string loginAddr = ((string)data.Inquiry(LookupString(9806)).Tables[0].Rows[0]["cDefine30"]).Replace("'", "''");

            string allNodes = LookupString(4856);
            string ownNode = LookupString(4926);
            string otherNode = LookupString(10298);

            // A joining fragment is added to a non-empty caller condition unless a level 1 user
            // views all nodes, the one case where nothing is appended below.
            if (level != 1 || selectedValue != allNodes)
            {
                condition = condition == "" ? "" : condition + LookupString(10284);
            }

            // 具体的筛选条件在此书写
            switch (level)
            {
                case 1:
                    if (selectedValue == ownNode)
                    {
                        condition = condition + LookupString(10304) + loginAddr + LookupString(10348);
                    }
                    else if (selectedValue == otherNode)
                    {
                        condition = condition + LookupString(10356) + loginAddr + LookupString(10348);
                    }
                    break;

                case 2:
                    DataTable categoryTable = data.Inquiry(LookupString(10392)).Tables[0];
                    List<string> categoryList = new Utils().GetCategoryList(categoryKey, categoryTable);

                    // The category list must hold at least one entry, since its last item is read
                    // directly; for a, b, c the loop gives a, separator, b, separator, then c and
                    // the closing fragment.
                    condition = condition + LookupString(10484);
                    for (int i = 0; i < categoryList.Count - 1; i++)
                    {
                        condition = condition + categoryList[i] + LookupString(5670);
                    }
                    condition = condition + categoryList[categoryList.Count - 1] + LookupString(1782);

                    if (selectedValue == ownNode)
                    {
                        condition = condition + LookupString(10520) + loginAddr + LookupString(10348);
                    }
                    else if (selectedValue == otherNode)
                    {
                        condition = condition + LookupString(10574) + loginAddr + LookupString(10348);
                    }
                    break;

                case 3:
                    // Level 3 restricts rows by the escaped staff value before the node filter is
                    // applied.
                    condition = condition + LookupString(10620) + staffValue + LookupString(228);

                    if (selectedValue == ownNode)
                    {
                        condition = condition + LookupString(10520) + loginAddr + LookupString(10348);
                    }
                    else if (selectedValue == otherNode)
                    {
                        condition = condition + LookupString(10574) + loginAddr + LookupString(10348);
                    }
                    break;
            }

            // Only the first table is returned; pageCount comes back from Data.PagingX, and levels
            // other than 1 to 3 leave the condition unchanged.
            return data.PagingX("Ims3", "api2.0_logs", condition, "Time", GridViewLog.PageSize, pageIndex, out pageCount).Tables[0];
        }
    }//*class
}//*namespace
