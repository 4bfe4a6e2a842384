using System.Collections.Generic;
using Xunit;

namespace DorreVan.Tests
{
    [Collection("site")]
    public class PagesTests
    {
        [Fact]
        public void EveryPageOpensWithNoSession()
        {
            using var browser = new Browser();
            foreach (string page in new[] { "Home", "PwdChX", "Setting", "LogX", "MsgX", "Backup", "Staff12", "Role", "tmpl", "View23", "Query", "Upld12" })
            {
                // GetPage asserts HTTP 200; the form is rendered by the page's own controls.
                Assert.Matches("<form method=\"post\" action=\"" + page + "\\.aspx\"[^>]* id=\"form1\">", browser.GetPage(page + ".aspx"));
            }
        }

        [Theory]
        [InlineData("Role", "ButtonDeleteRole")]
        [InlineData("Setting", "ButtonRegister")]
        [InlineData("Backup", "ButtonQuery")]
        public void PostbackWithNoSessionRunsNoHandler(string page, string button)
        {
            Assert.Equal("", PostButton(page, "UpdatePanelMain", button));
        }

        [Fact]
        public void MessageBoxSendsTheAlertWithoutScriptTagsOnAnAsyncPostback()
        {
            Assert.Contains("|scriptStartupBlock|ScriptContentNoTags|alert('原密码不能为空！');|", PostButton("PwdChX", "UpdatePanelChX", "ButtonOk"));
        }

        private static string PostButton(string page, string updatePanel, string button)
        {
            using var browser = new Browser();
            string html = browser.GetPage(page + ".aspx");
            var fields = new Dictionary<string, string> { ["ScriptManager1"] = updatePanel + "|" + button, [button] = button };
            return browser.Post(page + ".aspx", html, fields, async: true).Content.ReadAsStringAsync().Result;
        }
    }
}
