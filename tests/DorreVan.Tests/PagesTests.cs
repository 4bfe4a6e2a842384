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
    }
}
