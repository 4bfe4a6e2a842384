/*
 * Checks that posting Frame.aspx back as a LinkButtonReload click ends the session: the answer is
 * a 302 to /Login.aspx, and the same browser then gets the login form.
 */
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace DorreVan.Tests
{
    [Collection("site")]
    public class FrameTests
    {
        [Fact]
        public void LogOutClearsTheSessionAndRedirectsToTheLoginPage()
        {
            using var browser = new Browser();
            string frame = browser.GetPage("Frame.aspx");
            Assert.Contains("id=\"LinkButtonReload\"", frame);

            // Browser.Post carries over the frame page's hidden fields, and __EVENTTARGET names
            // the control whose server-side click event runs.
            var response = browser.Post("Frame.aspx", frame, new Dictionary<string, string> { ["__EVENTTARGET"] = "LinkButtonReload", ["__EVENTARGUMENT"] = "" });

            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("/Login.aspx", response.Headers.Location.OriginalString);
            Assert.Contains("id=\"txtUser\"", browser.GetPage("Login.aspx"));
        }
    }
}
