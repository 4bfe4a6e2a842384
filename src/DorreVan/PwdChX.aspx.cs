/*
 * Lets the staff member returned by Auth change their password, on a page whose class must pass a
 * license check before it can be used. The first load fetches the validated staff table and
 * requires the query string to match that row's LStaffChkProc value. It then keeps the table in
 * view state. The OK click applies the license limits and validates the inputs. It compares the
 * HMAC-SHA1 of the old password with the stored hash, saves the new hash to TStaffBasicInfo and
 * updates the cached row.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Licensing3;
using TrialLicensing;
using DorreVan;

namespace DorreVan
{
    [LicenseProvider(typeof(StaffLicenseProvider))]
    public class PasswordChangePage : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected HtmlInputPassword txtOldPwd;
        protected HtmlInputPassword txtNewPwd;
        protected HtmlInputPassword txtNewPwdConfirm;
        protected UpdatePanel UpdatePanelChX;
        protected Button ButtonOk;

        static PasswordChangePage()
        {
            // This runs once, before the type is first used, and goes through the provider named
            // in the attribute; if validation throws, the page class cannot be initialised.
            LicenseManager.Validate(typeof(PasswordChangePage));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                DataTable dt;
                dt = new Auth().GetValidatedStaffTable();
                if (dt == null)
                {
                    return;
                }

                // The query string must equal this stored value exactly; on a mismatch the table
                // is not kept, so a later click finds no staff row and returns without a message.
                string sidCached = dt.Rows[0]["LStaffChkProc"].ToString();
                if (this.ClientQueryString != sidCached)
                {
                    Response.Write("非法操作！请重新登录。");
                    return;
                }
                // The click handler reads the staff id and stored hash from this copy instead of
                // querying again.
                this.ViewState["StaffTable"] = dt;
            }
        }

        protected void ButtonOk_Click(object sender, EventArgs e)
        {
            if (LicenseState.Activated())
            {
                // The age check is skipped when the last check equals this fixed date.
                if (LicenseState.LastCheck() != DateTime.Parse("2020-02-02 00:00:00"))
                {
                    TimeSpan tsLeft = LicenseState.LastCheck() - DateTime.Now;
                    // Days truncates toward zero, so the click stops only once the last check lies
                    // a full day or more in the past; 12 hours past gives 0 and continues.
                    if (tsLeft.Days < 0)
                    {
                        return;
                    }
                }

                int nStaffCount = new Data().Inquiry("SELECT LStaffId FROM TStaffBasicInfo").Tables[0].Rows.Count;
                // The sixth settings entry names the edition: 300 staff rows block Edition300 and
                // 600 block Edition600. Any other edition has no limit, and none of these checks
                // run when not activated.
                switch ((string)((SortedList)LicenseState.Settings()).GetByIndex(5))
                {
                    case "Edition300":
                        if (nStaffCount > 299)
                        {
                            return;
                        }
                        break;
                    case "Edition600":
                        if (nStaffCount > 599)
                        {
                            return;
                        }
                        break;
                }
            }

            if (txtOldPwd.Value == "")
            {
                new Utils().WebMessageBox2(UpdatePanelChX, "原密码不能为空！");
                return;
            }

            //验证新密码
            if (txtNewPwd.Value == "")
            {
                new Utils().WebMessageBox2(UpdatePanelChX, "新密码不能为空！");
                return;
            }
            // Accepts lengths 6 through 16 inclusive.
            if (txtNewPwd.Value.Length < 6||txtNewPwd.Value.Length >16)
            {
                new Utils().WebMessageBox2(UpdatePanelChX, "密码长度为6-16之间！");
                return;
            }
            if (txtNewPwd.Value != txtNewPwdConfirm.Value)
            {
                new Utils().WebMessageBox2(UpdatePanelChX, "两次输入的密码不相同！");
                return;
            }

            // 验证旧密码
            DataTable dtStaff = this.ViewState["StaffTable"] as DataTable;
            if (dtStaff == null || dtStaff.Rows.Count == 0)
            {
                return;
            }
            DataRow dr = dtStaff.Rows[0];
            int nStaffId = (int)dr["LStaffId"];
            string sOldEnc = (string)dr["LStaffPasswd"];
            // Both passwords are hashed the same way, so the old hash can be compared with the
            // stored one and the new hash saved as is.
            string sOldPw = new Utils().Hmacsha1Encrypt(txtOldPwd.Value);
            string sHmacsha1Encrypted = new Utils().Hmacsha1Encrypt(txtNewPwd.Value);
            if (sOldPw != sOldEnc)
            {
                new Utils().WebMessageBox2(UpdatePanelChX, "原密码不正确！");
                return;
            }

            // 把新密码Encrypt， 保存到数据库
            new Data().Edit("update TStaffBasicInfo set LStaffPasswd='" + sHmacsha1Encrypted + "' where LStaffId=" + nStaffId);
            // The next click on this page compares the old password against the new hash, because
            // the updated row travels in view state.
            dr["LStaffPasswd"] = sHmacsha1Encrypted;
            new Utils().WebMessageBox2(UpdatePanelChX, "密码修改成功！");

            string sCtlName = "UpdatePanelChX";
            // Passes the panel's name to the client-side hideconfirm function.
            new Utils().ScriptExecute2(UpdatePanelChX, "hideconfirm('" + sCtlName + "')");
        }
    }
}
