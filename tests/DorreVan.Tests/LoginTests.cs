/*
 * Checks the login page against the SystemSetting row and checks the login postback. The
 * announcement and the captcha row follow the table, empty fields and a wrong captcha get a tip,
 * and a wrong captcha also writes a LoginLog row. Settings are changed directly in the SQLite file
 * through the shared Site, so every test in the "site" collection sees them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace DorreVan.Tests
{
    [Collection("site")]
    public class LoginTests
    {
        private readonly Site site;

        public LoginTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void LoginPageShowsTheAnnouncementAndTheCaptchaRowAsSystemSettingSays()
        {
            using var browser = new Browser();
            try
            {
                // The assert below expects the raw <b> markup inside the div, so the announcement
                // text reaches the page as HTML, not encoded.
                site.Execute("UPDATE SystemSetting SET announcement = @text, isCheckCode = 1", ("@text", "<b>Maintenance at 22:00</b>"));
                string page = browser.GetPage("");
                Assert.Contains("<div id=\"announcement\"><b>Maintenance at 22:00</b></div>", page);
                Assert.Contains("id=\"trRandomCodeInput\"", page);

                site.Execute("UPDATE SystemSetting SET isCheckCode = 0");
                page = browser.GetPage("");
                Assert.DoesNotContain("id=\"trRandomCodeInput\"", page);
                Assert.DoesNotContain("txtRandomCode", page);
            }
            finally
            {
                // The database is shared by the whole collection, and the wrong-captcha test
                // expects the code to be checked, so the setting is put back even when an assert
                // fails.
                site.Execute("UPDATE SystemSetting SET isCheckCode = 1");
            }
        }

        [Theory]
        [InlineData("", "secret", "请输入账户!")]
        [InlineData("alice", "", "请输入密码!")]
        public void LoginRefusesAnEmptyAccountOrPassword(string account, string password, string tips)
        {
            // The captcha "zzzz" is wrong in both cases, yet the tip is about the account or
            // password, so those checks come before the captcha check.
            Assert.Contains("<div id=\"tips\" style=\"display: none\">" + tips + "</div>", LogIn(account, password, "zzzz"));
        }

        [Fact]
        public void LoginWithAWrongCaptchaIsRefusedAndLogged()
        {
            // The GUID suffix makes the account unique, so the LoginLog query finds only this
            // run's row even if earlier runs left rows behind.
            string account = "wrong-captcha-" + Guid.NewGuid().ToString("N");
            Assert.Contains("请输入正确的验证码!", LogIn(account, "secret", "zzzz"));

            // The row is written on a thread of its own.
            for (int attempt = 0; attempt < 50; attempt++)
            {
                using var connection = site.OpenDatabase();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT ip, isSucess FROM LoginLog WHERE strUser = @user";
                command.Parameters.AddWithValue("@user", account);
                using var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // The logged ip is loopback because Site.Url always targets 127.0.0.1.
                    Assert.Equal("127.0.0.1", reader.GetString(0));
                    Assert.Equal("Fail", reader.GetString(1));
                    return;
                }
                Thread.Sleep(100);
            }
            Assert.Fail("no login-log row was written");
        }

        private static string LogIn(string account, string password, string captcha)
        {
            using var browser = new Browser();
            string page = browser.GetPage("Login.aspx");
            // With async set and ScriptManager1 naming the UpdatePanel and the button, the server
            // answers with a partial-page delta that holds the tips div.
            var response = browser.Post("Login.aspx", page, new Dictionary<string, string>
            {
                ["ScriptManager1"] = "UpdatePanelLogin|ButtonLogin",
                ["txtUser"] = account,
                ["txtPwd"] = password,
                ["txtRandomCode"] = captcha,
                ["ButtonLogin"] = "Login",
            }, async: true);
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
