/*
 * Serves a settings page that only staff whose Right value is 1 may use. Page_Load checks the
 * login, and on the first request fills the license status through ShowRegisterInfo. Button
 * handlers save an ID value through Data, show a request code made from the license key, and store
 * an uploaded .txt registration file under key/ before refreshing the status. LicenseState is read
 * for activation, the last check time and settings.
 */
using Licensing3;
using ResourceStrings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TrialLicensing;

namespace DorreVan
{
    [LicenseProvider(typeof(StaffLicenseProvider))]
    public partial class Setting : System.Web.UI.Page
    {
        /// <summary>
        /// Runs once per application domain before first use of the type; if the provider rejects
        /// the license, Validate throws and the page type cannot be initialized.
        /// </summary>
        static Setting()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Setting));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var loginAttr = new Auth().GetValidatedStaffTable();

            if (loginAttr == null)
            {
                // On a postback with no valid login, the response ends so that no button handler
                // runs; a first request simply renders.
                if (IsPostBack) Response.End();
                return;
            }

            // Only staff with Right equal to 1 stay; others are redirected by script, and
            // Response.End stops further processing.
            if ((int)loginAttr.Rows[0]["Right"] != 1)
            {
                Response.Write("<script>window.location.href = 'Staff.aspx';</script>");
                Response.End();
            }

            if (IsPostBack)
                return;

            ShowRegisterInfo();
        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
            if (!LicenseState.Activated())
            {
                new Utils().WebMessageBox2(UpdatePanelMain, GetResourceString(16582));
                return;
            }

            var id = Request.Form["ctl00$MainContent$ID"];

            // A missing form field becomes an empty string before it is embedded.
            new Data().Edit(GetResourceString(16624) + (id ?? "").Replace("'", "''") + GetResourceString(10068));
            new Utils().WebMessageBox2(UpdatePanelMain, "设置成功");
        }

        protected void GenerateRequestCode_Click(object sender, EventArgs e)
        {
            new Utils().ScriptExecute2(UpdatePanelMain, "popup('注册码已提交');");
            // The value is "W/" followed by the license key.
            registerId.Value = "W" + "/" + LicenseState.LicenseKey();
        }

        protected void ButtonRegister_Click(object sender, EventArgs e)
        {
            if (FileUploadRegisterFile.HasFile == false)
            {
                new Utils().WebMessageBox2(UpdatePanelMain, "请先上传文件,注册码为文件格式");
                return;
            }

            string extname = System.IO.Path.GetExtension(FileUploadRegisterFile.PostedFile.FileName);

            if (extname != ".txt")
            {
                new Utils().WebMessageBox2(UpdatePanelMain, "上传格式只能为txt");
                return;
            }

            var filename = Server.MapPath("key/" + FileUploadRegisterFile.FileName);

            // Deleting first lets an upload with the same name replace the earlier file.
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }
            FileUploadRegisterFile.SaveAs(filename);
            new Utils().WebMessageBox2(UpdatePanelMain, "注册成功");
            ShowRegisterInfo();
        }

        private void ShowRegisterInfo()
        {
            if (LicenseState.Activated())
            {
                // This date equals DateTime.MinValue, meaning no last check is recorded; otherwise
                // whole days are shown, e.g. a LastCheck 10.5 days ahead gives 10.
                if (LicenseState.LastCheck() != DateTime.Parse("0001/1/1 0:00:00"))
                    registerInfo.InnerText = GetResourceString(16892) + (LicenseState.LastCheck() - DateTime.Now).Days + GetResourceString(16908);
                else
                    registerInfo.InnerText = GetResourceString(16918);
                // GetByIndex picks entries by their position in sorted-key order, not by key.
                display.InnerText = ((SortedList)LicenseState.Settings()).GetByIndex(1) + GetResourceString(14102) + ((SortedList)LicenseState.Settings()).GetByIndex(5) + GetResourceString(5692);
            }
            else {
                // For example, RetryCount 30 and GraceDays 12 display 18.
                registerInfo.InnerText = GetResourceString(16928) + (LicenseState.RetryCount() - LicenseState.GraceDays()) + GetResourceString(16908);
            }
        }

        protected string GetAnnouncement()
        {
            var info = new Data();
            var ar = info.Inquiry("announcement.Content");
            // Reads the first row of the first table, so an empty result throws.
            return (string)ar.Tables[0].Rows[0][GetResourceString(4658)];
        }

        private static string GetResourceString(int id)
        {
            return (string)StringTable.GetString(id);
        }
    }
}
