using System.Collections;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace QuavoVik.Tests
{
    /// <summary>The QuavoVik control as a page renders it, for user 2 (bob) of the stub tenant "demo".</summary>
    public class ControlTests
    {
        static string Render(bool videoOnly, params string[] reviewers)
        {
            Welbeza.CustomControls.QuavoVik control = new Welbeza.CustomControls.QuavoVik
            {
                ID = "quavovik", VideoOnly = videoOnly, DiscussionId = 7, ReadOnly = true,
                Width = Unit.Pixel(640), Height = Unit.Pixel(360), ReviewerList = new ArrayList(reviewers),
                SessionID = "2001", UserID = "2", TenantName = "demo", Language = "en-US"
            };
            StringWriter html = new StringWriter();
            control.RenderControl(new HtmlTextWriter(html));
            return html.ToString();
        }

        [Fact]
        public void RenderPlayer()
        {
            string html = Render(true, "ann", "bob");
            Assert.Contains("<object  id='quavovik' type='application/x-shockwave-flash' width='651' height='453'  data='/demo/Common/Swf/alvideoannotation.swf'>", html);
            Assert.Contains("&lname=bob&luserName=Bob%20Stone&", html);
            Assert.Contains("&readonly=True&reviewers=ann%3Bbob%3B'", html);
        }

        [Fact]
        public void RenderEditor()
        {
            string html = Render(false, "ann");
            Assert.Contains("width='100%' height='100%'  data='/demo/Common/Swf/MediaEditor.swf'", html);
            Assert.Contains("&log=bob&fn=Bob%20Stone&ln=&", html);
            Assert.Contains("&rvs=ann%3B&", html);
        }
    }
}
