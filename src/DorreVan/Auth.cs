/*
 * Checks a user and password signature against staff data. The two-argument overload places both
 * values, with single quotes doubled, between text fragments from a resource string table and runs
 * the query through Data.Inquiry. The parameterless overload reads both values from the HTTP
 * session and accepts the result only when exactly one row matches.
 */
using System;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Net.NetworkInformation;
using System.Web.UI;
using Newtonsoft.Json;
using System.Management;
using DorreVan;

namespace DorreVan {
    public class Auth {
        public DataTable GetValidatedStaffTable(string strUser, string strPwdSign) {
            // The user value fills four slots and the signature one; a null input is concatenated
            // as empty text.
            string strSql = string.Concat(new string[] {
                GetLocalizedString(0), EscapeSql(strUser),
                GetLocalizedString(84), EscapeSql(strUser),
                GetLocalizedString(122), EscapeSql(strUser),
                GetLocalizedString(154), EscapeSql(strUser),
                GetLocalizedString(188), EscapeSql(strPwdSign),
                GetLocalizedString(228) });
            DataSet dsStaff = new Data().Inquiry(strSql);
            // Only the first result table is returned.
            return dsStaff.Tables[0];
        }

        
        public DataTable GetValidatedStaffTable() {
            // Session entries are cast directly, so a non-string value throws; a null user skips
            // the query.
            string strUser = (string)HttpContext.Current.Session[GetLocalizedString(234)], strPwdSign = (string)HttpContext.Current.Session[GetLocalizedString(246)];
            if (strUser != null) {
                DataTable dtStaff = GetValidatedStaffTable(strUser, strPwdSign);
                // Zero or several matching rows get the same response text as a missing session
                // user.
                if (dtStaff.Rows.Count != 1) {
                    HttpContext.Current.Response.Write(GetLocalizedString(264));
                    return null;
                }
                else {
                    return dtStaff;
                }
            }else{
                HttpContext.Current.Response.Write(GetLocalizedString(264));
                return null;
            }
        }

        internal static string GetLocalizedString(int offset) {
            return (string)ResourceStrings.StringTable.GetString(offset);
        }

        private static string EscapeSql(string value) {
            // Each single quote is doubled, so O'Neil becomes O''Neil.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
