/*
 * Serves the login page. On first load it reads the first SystemSetting row to show the title, the
 * announcement and, if enabled, the captcha row. The login button checks the captcha, hashes the
 * password and looks up the staff row. Departments 1 to 3 are then sent onward, with their
 * credentials kept in Session. The captcha lives in Session["checkCode"], which both the login and
 * the key-up check read and may remove. Each attempt that gets past the empty-field checks is
 * written to LoginLog on a separate thread.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Threading;
using System.Management;
using System.Text;
using System.IO;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorreVan
{
    /// <summary>
    ///Default 的摘要说明。
    //商品货号
    /// </summary>
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (TrialLicensing.LicenseState.Activated())
                    this.title1.InnerText = (string)TrialLicensing.LicenseState.Settings().GetByIndex(1);

                // Takes only the first SystemSetting row; an empty table throws here, and a null
                // isCheckCode fails the bool cast below.
                DataRow dr = new Data().Inquiry("SELECT * FROM SystemSetting").Tables[0].Rows[0];
                // The announcement is set as markup, so any HTML stored in it is rendered as HTML.
                announcement.InnerHtml = (string)dr["announcement"];
                if (!(bool)dr["isCheckCode"])
                {
                    trRandomCodeInput.Visible = false;
                }
            }
        }

        /// <summary>
        /// 登陆系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonLogin_Click(object sender, EventArgs e)
        {
            string strUser = this.txtUser.Value;
            string txtPwd = this.txtPwd.Value;
            string randomCode = this.txtRandomCode.Value;

            // A missing session code compares unequal to any non-null input, so this fails unless
            // the captcha is switched off.
            bool checkCodeOk = string.Equals(randomCode, (string)this.Session["checkCode"], StringComparison.CurrentCultureIgnoreCase);
            if (!checkCodeOk)
                checkCodeOk = !(bool)new Data().Inquiry("SELECT * FROM SystemSetting").Tables[0].Rows[0]["isCheckCode"];

            if (strUser == "")
            {
                WarningAlert("请输入账户!");
                return;
            }

            if (txtPwd == "")
            {
                WarningAlert("请输入密码!");
                return;
            }

            // Removed only after both fields are filled, so each real attempt uses up the code and
            // the next try needs a new image.
            this.Session.Remove("checkCode");

            if (!checkCodeOk)
            {
                WarningAlert("请输入正确的验证码!");
                log(strUser, null, null, null, "Fail");
                return;
            }

            string pwd = new Utils().Hmacsha1Encrypt(txtPwd);
            DataTable vdt = new Auth().GetValidatedStaffTable(strUser, pwd);

            if (vdt.Rows.Count == 0)
            {
                WarningAlert("输入的账户或密码错误，请重试!");
                log(strUser, null, null, null, "Fail");
                return;
            }

            // These casts expect non-null values in every one of these columns.
            int departmentID = (int)vdt.Rows[0]["DepartmentID"];
            string identityX = (string)vdt.Rows[0]["identityX"];
            string userName = (string)vdt.Rows[0]["UserName"];
            string department = (string)vdt.Rows[0]["department"];

            // Departments 1 to 3 log in and 4 is refused and logged; any other ID ends the handler
            // with no message and no log entry.
            switch (departmentID)
            {
                case 1:
                case 2:
                case 3:
                    this.Session["strUser"] = strUser;
                    this.Session["pwd"] = pwd;
                    // Logged before the redirect because Response.Redirect(string) ends the
                    // response and the code after it does not run.
                    log(strUser, identityX, userName, department, "Success");
                    Response.Redirect("StockCode_Download.aspx");
                    break;
                case 4:
                    WarningAlert("该账户非法登录，请重试!");
                    log(strUser, identityX, userName, department, "Fail");
                    break;
            }
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        /// <param name="msg"></param>
        private void WarningAlert(string msg)
        {
            // The message goes into the tips element, and UpdateLogin() is then run through
            // UpdatePanelLogin.
            this.tips.InnerText = msg;
            Utils clsUtils = new Utils();
            clsUtils.ScriptExecute2(UpdatePanelLogin, "UpdateLogin();");
        }

        private void log(string strUser, string identityX, string userName, string department, string isSucess)
        {
            //开线程进行日志记录
            ThreadStart job = null;            
            
            // Without a Via header the socket address is used; with one, the X-Forwarded-For value
            // is stored as it is, and a missing header is logged as DBNull.
            string ip = Request.ServerVariables["HTTP_VIA"] == null ? Request.ServerVariables["REMOTE_ADDR"] : Request.ServerVariables["HTTP_X_FORWARDED_FOR"];//获取IP

            // The IP is read on the request thread because the worker thread has no request to
            // read from.
            job = () => WriteLoginLog(strUser, identityX, userName, department, ip, isSucess);

            Thread thread = new Thread(job);

            thread.Start();
        }

        /// <summary>
        /// 写入登录日志（在 log 开的线程上执行，没有 HttpContext）
        /// </summary>
        private static void WriteLoginLog(string strUser, string identityX, string userName, string department, string ip, string isSucess)
        {
            // Null strings become DBNull, and the time is the server's local clock when the thread
            // runs.
            new Data().Edit("INSERT INTO LoginLog (strUser, identityX, UserName, department, ip, isSucess, Time) VALUES (@strUser, @identityX, @UserName, @department, @ip, @isSucess, @Time)",
                new SqlParameter("@strUser", (object)strUser ?? DBNull.Value),
                new SqlParameter("@identityX", (object)identityX ?? DBNull.Value),
                new SqlParameter("@UserName", (object)userName ?? DBNull.Value),
                new SqlParameter("@department", (object)department ?? DBNull.Value),
                new SqlParameter("@ip", (object)ip ?? DBNull.Value),
                new SqlParameter("@isSucess", isSucess),
                new SqlParameter("@Time", DateTime.Now));
        }

        public string GetResponseString(string url, string encoding)
        {
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "text/html";
            using (System.Net.WebResponse response = request.GetResponse())
            {
                System.IO.Stream stream = response.GetResponseStream();
                // Encoding.GetEncoding throws for an unknown encoding name.
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(encoding));
                string result = reader.ReadToEnd();
                reader.Close();
                response.Close();
                return result;
            }
        }

        protected void ButtonOnKeyUp_Click(object sender, EventArgs e)
        {
            string code = this.txtRandomCode.Value;
            string checkCode = (string)this.Session["checkCode"];
            // Gives a live check while the user types, showing a tick or cross image without
            // logging in or writing a log.
            bool checkCodeOk = string.Equals(code, checkCode, StringComparison.CurrentCultureIgnoreCase);
            // 输入满位数仍不符即作废验证码，须换新图再试
            if (!checkCodeOk && checkCode != null && code.Length >= checkCode.Length)
                this.Session.Remove("checkCode");
            this.imgCheck.Src = checkCodeOk ? "Images/true.png" : "Images/false.png";
            this.imgCheck.Style.Add("display", "inline-block");
        }
    }
}
