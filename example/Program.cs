/*
 * Runs one call of the QuavoVik service or renders its web control from the command line. The
 * first five arguments give the tenant, user, session, language and method name. The same session
 * values are set on a Service instance and, for most methods, passed again as arguments. Service
 * results are printed as one JSON line. Render instead writes the control's HTML straight to
 * standard output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace QuavoVik.Example
{
    /// <summary>
    /// Does the part of the FluorineFx gateway and of the ASP.NET page that host the component:
    /// TENANT USERID SESSIONID LANGUAGE METHOD ARGS...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Five arguments are the least any method needs. Exit code 2 marks both a short
            // argument list and an unknown method.
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: QuavoVik.Example.exe TENANT USERID SESSIONID LANGUAGE METHOD ARGS...");
                return 2;
            }
            string tenant = args[0], userId = args[1], sessionId = args[2], language = args[3];
            // The rest array holds everything after METHOD. For example, "demo 2 2001 en-US
            // GetComment 7 15" gives the rest array ["7","15"]. Each case reads fixed positions in
            // this array, so the caller must supply them.
            string[] rest = args.Skip(5).ToArray();
            JavaScriptSerializer json = new JavaScriptSerializer();
            Service service = new Service { SessionID = sessionId, UserID = userId, TenantName = tenant, Language = language };
            object result;
            switch (args[4])
            {
                case "AddComment":
                    // The first extra argument is the path of a JSON file holding the Comment. The
                    // second is an int that the tests show echoed back as the first entry of the
                    // result.
                    Comment comment = json.Deserialize<Comment>(File.ReadAllText(rest[0]));
                    result = service.AddComment(comment, sessionId, language, tenant, userId, int.Parse(rest[1]));
                    break;
                case "GetDiscussion":
                    // The first extra argument is the discussion id, and every later one goes into
                    // the reviewer list. The tests show that this list limits the comments
                    // returned to those users.
                    result = service.GetDiscussion(ulong.Parse(rest[0]), sessionId, language, tenant, userId, rest.Skip(1).ToList());
                    break;
                case "GetComment":
                    result = service.GetComment(ulong.Parse(rest[0]), ulong.Parse(rest[1]));
                    break;
                case "GetCommentBackground":
                    // The extra arguments are the schema id, the object id, a file name, and a
                    // numeric id.
                    result = service.GetCommentBackground(rest[0], rest[1], sessionId, language, tenant, userId, rest[2], ulong.Parse(rest[3]));
                    break;
                case "DeleteComment":
                    result = service.DeleteComment(rest[0], sessionId, language, tenant, userId);
                    break;
                case "Render":
                    // A first extra argument of "player" selects VideoOnly, and any other value
                    // selects the editor. Width and height are taken as pixels, and every argument
                    // from the fifth on becomes a reviewer.
                    Welbeza.CustomControls.QuavoVik control = new Welbeza.CustomControls.QuavoVik
                    {
                        ID = "quavovik",
                        VideoOnly = rest[0] == "player",
                        DiscussionId = ulong.Parse(rest[1]),
                        Width = Unit.Pixel(int.Parse(rest[2])),
                        Height = Unit.Pixel(int.Parse(rest[3])),
                        ReviewerList = new ArrayList(rest.Skip(4).ToArray()),
                        SessionID = sessionId,
                        UserID = userId,
                        TenantName = tenant,
                        Language = language
                    };
                    HtmlTextWriter writer = new HtmlTextWriter(Console.Out);
                    control.RenderControl(writer);
                    writer.Flush();
                    Console.WriteLine();
                    // Render returns here so that its HTML is not also serialized as JSON.
                    return 0;
                default:
                    Console.Error.WriteLine("unknown method " + args[4]);
                    return 2;
            }
            // JavaScriptSerializer writes the list, Comment or Discussion that the chosen method
            // returned. A null result, as DeleteComment gives on success, prints as null.
            Console.WriteLine(json.Serialize(result));
            return 0;
        }
    }
}
