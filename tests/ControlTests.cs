/*
 * Renders the QuavoVik control into a string, as a page would, and checks fragments of the markup
 * and FlashVars it writes. The static constructor writes user 3's record into the test data folder
 * before any test renders. Each test checks both the player and the editor output for the two
 * users.
 */
using System;
using System.Collections;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace QuavoVik.Tests
{
    /// <summary>The QuavoVik control as a page renders it, for user 2 (bob) of the stub tenant "demo", and for a user 3 that the tests add, whose login name holds an apostrophe and an ampersand.</summary>
    public class ControlTests
    {
        static ControlTests()
        {
            // The static constructor runs once, before the first test. Because "&amp;" is an XML
            // escape, the stored login name parses to o'neil&co.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/demo/Users/3.xml"), "<USER><USERID>3</USERID><LOGINNAME>o'neil&amp;co</LOGINNAME></USER>");
        }

        static string Render(bool videoOnly, string userID, params string[] reviewers)
        {
            // Every render uses discussion 7, read-only mode, 640 by 360 pixels and session 2001.
            // Only the mode, user and reviewers vary.
            Welbeza.CustomControls.QuavoVik control = new Welbeza.CustomControls.QuavoVik
            {
                ID = "quavovik", VideoOnly = videoOnly, DiscussionId = 7, ReadOnly = true,
                Width = Unit.Pixel(640), Height = Unit.Pixel(360), ReviewerList = new ArrayList(reviewers),
                SessionID = "2001", UserID = userID, TenantName = "demo", Language = "en-US"
            };
            StringWriter html = new StringWriter();
            control.RenderControl(new HtmlTextWriter(html));
            return html.ToString();
        }

        [Fact]
        public void RenderPlayer()
        {
            string html = Render(true, "2", "ann", "bob");
            // The player's object comes out as 651 by 453 for a control set to 640 by 360.
            Assert.Contains("<object  id='quavovik' type='application/x-shockwave-flash' width='651' height='453'  data='/demo/Common/Swf/alvideoannotation.swf'>", html);
            // The space in the display name is percent-encoded as %20.
            Assert.Contains("&lname=bob&luserName=Bob%20Stone&", html);
            // Each reviewer is followed by ';', encoded as %3B, so the list ends with one.
            Assert.Contains("&readonly=True&reviewers=ann%3Bbob%3B'", html);
            // User 3 has no first or last name, so the display name falls back to the login name.
            // The apostrophe is encoded as %27 and the ampersand as %26.
            Assert.Contains("&lname=o%27neil%26co&luserName=o%27neil%26co&", Render(true, "3"));
        }

        [Fact]
        public void RenderEditor()
        {
            string html = Render(false, "2", "ann");
            // The editor fills its container at 100% whatever pixel size the control was given.
            Assert.Contains("width='100%' height='100%'  data='/demo/Common/Swf/MediaEditor.swf'", html);
            // The editor names its parameters log, fn and ln. The full name goes into fn, and ln
            // stays empty.
            Assert.Contains("&log=bob&fn=Bob%20Stone&ln=&", html);
            Assert.Contains("&rvs=ann%3B&", html);
            Assert.Contains("&log=o%27neil%26co&fn=o%27neil%26co&", Render(false, "3"));
        }
    }
}
