/*
 * Exercises the Service methods the Flash player calls, against tenant "demo" in the test data
 * folder. Each test first adds a comment to discussion 7 through AddComment, then reads or deletes
 * it through the other methods. Comments from earlier tests stay in the store. So tests pick out
 * their own comment by the returned id, or compare counts, and never assume the discussion starts
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace QuavoVik.Tests
{
    /// <summary>The Flash player's calls, as the gateway makes them, over the stub store's tenant "demo".</summary>
    public class ServiceTests
    {
        const string Tenant = "demo", Session = "2001", Language = "en-US";
        /// <summary>
        /// The background is a base64 string; GetCommentBackground is expected to write its decoded
        /// bytes to a file.
        /// </summary>
        const string Background = "iVBORw0KGgoAAAANSUhEUg==";
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own Service
        /// for user 2.
        /// </summary>
        readonly Service service = new Service { SessionID = Session, UserID = "2", TenantName = Tenant, Language = Language };

        /// <summary>
        /// The comment is placed at 00:00:12 of discussion 7. It carries a size-2 pen annotation
        /// with one point (10,20) and a text annotation framed at 5,6 with size 70 by 80.
        /// ErrorPaths passes a null background to make the save fail.
        /// </summary>
        static Comment NewComment(string background)
        {
            Comment comment = new Comment { DiscussionID = 7, AddedAt = "00:00:12", Background = background };
            Annotation pen = new Annotation { type = "pen", ps = 2 };
            pen.points.Add(new Point { x = 10, y = 20 });
            comment.AnnotationList.Add(pen);
            comment.AnnotationList.Add(new Annotation { type = "text", frame = new Frame { x = 5, y = 6, width = 70, height = 80 }, text = "Look here" });
            return comment;
        }

        ulong Add(string userId)
        {
            // The first entry echoes the int passed in (9 here), and the second is the new
            // comment's id.
            List<string> result = service.AddComment(NewComment(Background), Session, Language, Tenant, userId, 9);
            Assert.Equal("9", result[0]);
            return ulong.Parse(result[1]);
        }

        /// <summary>
        /// Reads discussion 7 as user 2, limited to the given reviewers; none gives the unfiltered
        /// list used for counting.
        /// </summary>
        List<Comment> Comments(params string[] reviewers)
        {
            return service.GetDiscussion(7, Session, Language, Tenant, "2", reviewers.ToList()).CommentList;
        }

        static void AssertAnnotations(Comment comment)
        {
            Assert.Equal(new[] { "pen", "text" }, comment.AnnotationList.Select(a => a.type));
            Assert.Equal(20, comment.AnnotationList[0].points.Single().y);
            Assert.Equal(70, comment.AnnotationList[1].frame.width);
            Assert.Equal("Look here", comment.AnnotationList[1].text);
        }

        [Fact]
        public void AddCommentThenGetDiscussion()
        {
            ulong id = Add("2");
            Discussion discussion = service.GetDiscussion(7, Session, Language, Tenant, "2", new List<string>());

            Assert.Equal(1UL, discussion.CreatedBy);
            Assert.StartsWith("/demo/Download/", discussion.Source);
            Assert.EndsWith("clip.flv", discussion.Source);
            Assert.Equal(640, discussion.SourceWidth);
            Assert.Equal(360, discussion.SourceHeight);
            // Single is matched on the id because other tests' comments share the discussion.
            Comment comment = discussion.CommentList.Single(c => c.CommentID == id);
            Assert.Equal(7UL, comment.DiscussionID);
            Assert.Equal(2UL, comment.AddedBy);
            Assert.Equal("bob", comment.AddedBy_LoginName);
            Assert.Equal("Bob Stone", comment.AddedBy_UserName);
            // The background is filed on the comment's own POST record, so its object id equals
            // the comment id.
            Assert.Equal(id.ToString(), comment.Background_ObjectID);
            Assert.Equal("POST", comment.Background_SchemaID);
            AssertAnnotations(comment);
        }

        [Fact]
        public void GetComment()
        {
            ulong id = Add("2");
            AssertAnnotations(service.GetComment(7, id));
        }

        [Fact]
        public void GetCommentBackground()
        {
            ulong id = Add("2");
            List<string> result = service.GetCommentBackground("POST", id.ToString(), Session, Language, Tenant, "2", "clip.flv", id);

            // The result list holds the object id, the download URL of the written Background.png,
            // and the file name passed in.
            Assert.Equal(id.ToString(), result[0]);
            Assert.StartsWith("/demo/Download/", result[1]);
            Assert.EndsWith("Background.png", result[1]);
            // The URL is resolved under the data folder in the test's base directory. The file's
            // bytes must equal the decoded base64 background.
            Assert.Equal(Convert.FromBase64String(Background), File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data" + result[1])));
            Assert.Equal("clip.flv", result[2]);
        }

        [Fact]
        public void DeleteComment()
        {
            ulong id = Add("2");
            // A null return means the delete succeeded.
            Assert.Null(service.DeleteComment(id.ToString(), Session, Language, Tenant, "2"));
            Assert.DoesNotContain(Comments(), c => c.CommentID == id);
        }

        [Fact]
        public void GetDiscussionListsOnlyTheReviewersComments()
        {
            ulong ann = Add("1"), bob = Add("2");
            // Reviewers are given as user ids, so passing "1" must leave only comments added by
            // user 1.
            List<Comment> comments = Comments("1");

            Assert.Contains(comments, c => c.CommentID == ann);
            Assert.DoesNotContain(comments, c => c.CommentID == bob);
            Assert.All(comments, c => Assert.Equal(1UL, c.AddedBy));
        }

        [Fact]
        public void ErrorPaths()
        {
            // The count is taken first because the store is shared. An unchanged count after the
            // failed add shows that no partial comment was stored.
            int count = Comments().Count;
            List<string> result = service.AddComment(NewComment(null), Session, Language, Tenant, "2", 4);
            Assert.Equal("4", result[0]);
            Assert.StartsWith("An error occurred: ", result[1]);
            Assert.Equal(count, Comments().Count);

            // For a post that does not exist, the result keeps its three-entry shape. The error
            // message takes the place of the URL.
            result = service.GetCommentBackground("POST", "999999", Session, Language, Tenant, "2", "clip.flv", 999999);
            Assert.Equal(new[] { "999999", "The file could not be retrieved.", "clip.flv" }, result);

            // A blank comment id still returns null.
            Assert.Null(service.DeleteComment(" ", Session, Language, Tenant, "2"));

            // topic 8's source is not in the file store
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/demo/Records/TOPIC/8.xml"), "<TOPIC><TOPICID>8</TOPICID><TOPICOWNER TYPE='RELATION'>1</TOPICOWNER><TOPICDESCRIPTION>640X360</TOPICDESCRIPTION><FILESYSTEM><BINDER><FILE><FIELDNAME>TOPICATTACHMENTS</FIELDNAME><OBJECTID>8</OBJECTID><SCHEMAID>TOPIC</SCHEMAID><FILEID>99</FILEID><NAME>gone.flv</NAME></FILE></BINDER></FILESYSTEM></TOPIC>");
            // The file store has no FILEID 99, so Source comes back as an empty string rather than
            // the call throwing.
            Assert.Equal("", service.GetDiscussion(8, Session, Language, Tenant, "2", new List<string>()).Source);
        }
    }
}
