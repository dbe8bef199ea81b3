/*
 * Exposes remote operations for a message-board discussion whose comments are posts carrying a
 * serialized Comment (comments.xml) and a background image (Background.png) as attachments. Each
 * public entry point except GetComment first copies its session, user, tenant and language
 * arguments into instance properties; the facades and file helpers then read that shared state, so
 * GetComment works only after another call has set it on the same instance. Reads go through the
 * two GetFile overloads, which find an attachment in post XML, ask FileFacade for its stored path
 * and have FileTransfer place it in the tenant download folder. AddComment writes both attachments
 * to a temporary folder, uploads them, then saves the post that references them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Web;
using System.Web.Security;
using System.IO;
using Welbeza;
using Welbeza.IOProxy;
using Welbeza.Solutions;
using FluorineFx;

namespace QuavoVik
{
    /// <summary>
    /// The FluorineFx attribute exposes the public methods of this class to remoting clients.
    /// </summary>
    [RemotingService]
    public class Service
    {
        /// <summary>
        /// Facade fields are replaced by a new instance on each call that uses them, so they hold
        /// only the most recent call's facade; DeleteComment declares a local with the same name
        /// that hides obj_PostFacade.
        /// </summary>
        Welbeza.Solutions.Facade.MessageBoardFacade.Post obj_PostFacade = null;
        Welbeza.Solutions.Facade.CommonFacade.FileFacade obj_FileFacade = null;
        Welbeza.Solutions.Facade.CommonFacade.FileTransfer obj_FileTransfer = null;

        #region Declaration & Definitions

        /// <summary>
        /// Null until a public entry point assigns them; they feed every facade constructor and the
        /// download file names built in GetFile.
        /// </summary>
        private string m_SessionID = null;
        private string m_UserID = null;
        private string m_TenantName = null;
        public string SessionID
        {
            get
            {
                return m_SessionID;
            }
            set
            {
                m_SessionID = value;
            }
        }

        public string UserID
        {
            get
            {
                return m_UserID;
            }
            set
            {
                m_UserID = value;
            }
        }

        public string TenantName
        {
            get
            {
                return m_TenantName;
            }
            set
            {
                m_TenantName = value;
            }
        }

        public string Language
        {
            get
            {
                return m_Language;
            }
            set
            {
                m_Language = value;
            }
        }

        /// <summary>
        /// Binder field under which both comment attachments are stored and looked up.
        /// </summary>
        private const string AttachmentFieldName = "POSTATTACHMENTS";
        private string m_Language;

        public Comment GetComment(UInt64 DiscussionId, UInt64 CommentID)
        {
            Comment obj_Comment = null;
            string str_GetPostRes = null;
            string postDetail = null;
            XPathDocument xpDoc_Post;
            XPathNavigator xpNav_Post;
            string str_FilePath;

            try
            {
                //obtaining comment

                obj_PostFacade = new Welbeza.Solutions.Facade.MessageBoardFacade.Post(SessionID, UserID, TenantName, Language);
                // An empty or null result means success, and postDetail then holds the post XML
                // whose root is POST.
                str_GetPostRes = obj_PostFacade.GetPost(CommentID, "", "", ref postDetail);

                if (string.IsNullOrEmpty(str_GetPostRes))
                {
                    xpDoc_Post = new XPathDocument(new StringReader(postDetail));
                    xpNav_Post = xpDoc_Post.CreateNavigator().SelectSingleNode("POST");
                    // Downloads the comments.xml attachment of this post with overwrite on and
                    // returns its local path through str_FilePath.
                    str_GetPostRes = GetFile(xpNav_Post, AttachementType.Comments, out str_FilePath);

                    // The path is checked as well as the result, because GetFile can return null
                    // with an empty path only if its lookup never reached a file.
                    if (string.IsNullOrEmpty(str_GetPostRes) && File.Exists(str_FilePath))
                    {
                        XmlSerializer Serializer = new XmlSerializer(typeof(Comment));
                        using (TextReader Reader = new StreamReader(str_FilePath))
                        {
                            obj_Comment = (Comment)Serializer.Deserialize(Reader);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Null means the post, its attachment or the deserialization failed; every exception
            // is swallowed above, so the caller gets no reason.
            return obj_Comment;
        }

        // get entire background for comment again
        public List<string> GetCommentBackground(string Background_SchemaID, string Background_ObjectID, string sessionId, string language, string tenantName, string userId, string source, UInt64 commentId)
        {
            string getFileResult = null;
            string strPath = null;
            StringBuilder builder_ThumbnailUrl = null;
            StringBuilder builder_Error = null;
            // The result always starts with the comment ID and ends with source; the middle item
            // is either the image URL or an error message.
            List<string> Result = new List<string>();
            SessionID = sessionId;
            Language = language;
            TenantName = tenantName;
            UserID = userId;
            try
            {
                Result.Add(commentId.ToString());
                builder_ThumbnailUrl = new StringBuilder(100);
                builder_Error = new StringBuilder(100);

                // Overwrite is off, so a copy already downloaded for this session, or a
                // session-less cached copy, is reused instead of fetching again.
                getFileResult = GetFile(Background_ObjectID, AttachmentFieldName, Background_SchemaID, "Background.png", false, out strPath);
                // The URL is the tenant HTTP download base plus the file name after the last
                // backslash, e.g. "D:\dl\42_777_Background.png" gives base +
                // "42_777_Background.png"; on failure strPath is empty, LastIndexOf gives -1 and
                // the name part is empty, but the error branch below replaces it.
                builder_ThumbnailUrl.AppendFormat("{0}{1}", ALSolutionCommon.GetHTTPDownloadFilePath(TenantName), strPath.Substring(strPath.LastIndexOf(@"\") + 1));

                if (!string.IsNullOrEmpty(getFileResult))
                {
                    Result.Add(getFileResult);
                    Result.Add(source);
                    return Result;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are turned into a localized prefix plus the message, keeping the
                // three-item shape of the result.
                builder_Error.AppendFormat("{0}: {1}", Localization.GetString("ALErrorResource", TenantName, "EXCEPTION_shared"), ex.Message);
                Result.Add(builder_Error.ToString());
                Result.Add(source);
                return Result;
            }

            Result.Add(builder_ThumbnailUrl.ToString());
            Result.Add(source);
            return Result;
        }

        /// <summary>
        /// Returns null when the list is blank or the deletion succeeded, the facade's message when
        /// it reports a failure, or an exception message.
        /// </summary>
        public string DeleteComment( string str_CommentIDList , string sessionId, string language, string tenantName, string userId)
        {
            StringBuilder builder_XML = null;
            string str_FullXML = null;
            string str_Out = null;
            string[] commentID_List = null;
            Welbeza.Solutions.Facade.MessageBoardFacade.Post obj_PostFacade = null;

            try
            {
                SessionID = sessionId;
                Language = language;
                TenantName = tenantName;
                UserID = userId;
                obj_PostFacade = new Welbeza.Solutions.Facade.MessageBoardFacade.Post(SessionID, UserID, TenantName, Language);
                builder_XML = new StringBuilder();
                // A null list throws here and comes back as the exception message; a
                // whitespace-only list skips deletion entirely.
                if(str_CommentIDList.Trim().Length > 0)
                {
                    // IDs are not trimmed, so "5,7" yields
                    // <POST><POSTID>5</POSTID><POSTID>7</POSTID></POST> while "5, 7" keeps the
                    // space inside the second element.
                    commentID_List = str_CommentIDList.Split(',');
                    builder_XML.AppendFormat("<POST>");
                    foreach(string CommentID in commentID_List)
                    {
                        builder_XML.AppendFormat("<POSTID>{0}</POSTID>",CommentID);
                    }
                    builder_XML.AppendFormat("</POST>");
                    str_FullXML = builder_XML.ToString();
                    str_Out = obj_PostFacade.DeletePost(str_FullXML,"");
                    if (!string.IsNullOrEmpty(str_Out))
                    {
                        return str_Out;
                    }
                }
            }
            catch (Exception ex)
            {
                    str_Out = ex.Message;
                    
            }     
            return str_Out;
        }

        /// <summary>
        /// Builds a Discussion from every post of the topic plus the topic's own source file and
        /// size; an empty reviewerList admits every comment, otherwise only those owned by a listed
        /// user ID.
        /// </summary>
        public Discussion GetDiscussion(UInt64 DiscussionId, string sessionId, string language, string tenantName, string userId, List<string> reviewerList)
        {
            Welbeza.Solutions.Facade.MessageBoardFacade.Topic obj_TopicFacade = null;
            string strGetPostListRes = null;
            string postListOuterXml = null;
            XPathDocument xpDoc_PostList;
            XPathNavigator xpNav_PostList;
            string str_FilePath;
            XmlSerializer Serializer;
            TextReader Reader;
            Comment obj_Comment = null;

            XPathNodeIterator xpI_Comments;
            Discussion obj_Discussion = null;
            UInt64 tempUint64 = 0;

            string getTopicResult;
            string topicOuterXml = null;
            XPathDocument xpDoc_Post;
            XPathNavigator xpNav_Post;
            String sourcePath;
            StringBuilder builder_Source ;

            Int32 srcWidth, srcHeight;

            SessionID = sessionId;
            Language = language;
            TenantName = tenantName;
            UserID = userId;
            try
            {
                //obtaining thumbnails/postID for comments to restore from review

                Localization.SetCultureForPage(Language, TenantName);
                obj_Discussion = new Discussion();
                obj_TopicFacade = new Welbeza.Solutions.Facade.MessageBoardFacade.Topic(SessionID, UserID,TenantName,Language);
                // On success postListOuterXml holds TOPICCOLLECTION/TOPIC with one TOPICPOST/POST
                // per comment.
                strGetPostListRes = obj_TopicFacade.GetPostList(DiscussionId, ref postListOuterXml);

                if (string.IsNullOrEmpty(strGetPostListRes))
                {
                    
                    xpDoc_PostList = new XPathDocument(new StringReader(postListOuterXml));
                    xpNav_PostList = xpDoc_PostList.CreateNavigator();
                    xpI_Comments = xpNav_PostList.Select("TOPICCOLLECTION/TOPIC/TOPICPOST/POST");

                    //obtaining entire comments

                    foreach (XPathNavigator xpNav_Comment in xpI_Comments)
                    {
                        //if comment orginally added by reviewer or reviewer was allowed to see all Comments
                        if (reviewerList.Count == 0 || reviewerList.Contains(xpNav_Comment.SelectSingleNode("POSTOWNER/USER/USERID").Value))
                        {
                            // Each post's comments.xml is downloaded with overwrite on;
                            // strGetPostListRes is reused per post, and a post whose file cannot
                            // be fetched is skipped rather than failing the whole discussion.
                            strGetPostListRes = GetFile(xpNav_Comment, AttachementType.Comments, out str_FilePath);

                            if (string.IsNullOrEmpty(strGetPostListRes) && File.Exists(str_FilePath))
                            { 
                                Serializer = new XmlSerializer(typeof(Comment));
                                using (Reader = new StreamReader(str_FilePath))
                                {
                                    obj_Comment = (Comment)Serializer.Deserialize(Reader);
                                }
                                // Identity and ownership come from the post XML, not from the
                                // serialized file, so they reflect the stored post even if the
                                // file holds other values.
                                obj_Comment.DiscussionID = DiscussionId;
                                // A non-numeric POSTID leaves CommentID at 0, whereas the owner ID
                                // below uses Parse and throws, aborting the whole call.
                                UInt64.TryParse(xpNav_Comment.SelectSingleNode("POSTID").Value, out tempUint64);
                                obj_Comment.CommentID = tempUint64;
                                obj_Comment.AddedBy = UInt64.Parse(xpNav_Comment.SelectSingleNode("POSTOWNER/USER/USERID").Value);
                                obj_Comment.AddedBy_LoginName = xpNav_Comment.SelectSingleNode("POSTOWNER/USER/LOGINNAME").Value;
                                obj_Comment.AddedBy_UserName = ALCommon.FormatUserName(xpNav_Comment.SelectSingleNode("POSTOWNER/USER").OuterXml, TenantName, Language);
                                // Copies the attachment IDs that GetCommentBackground later needs
                                // to fetch this comment's Background.png.
                                SetBackgroundParameters(xpNav_Comment, obj_Comment);                                    

                                obj_Discussion.CommentList.Add(obj_Comment);
                            }
                        }
                    }

                    // Takes the owner of the first TOPIC node; if the post list failed this is
                    // skipped and CreatedBy and DiscussionId keep their defaults.
                    obj_Discussion.CreatedBy = System.Convert.ToUInt64(xpNav_PostList.SelectSingleNode("TOPICCOLLECTION/TOPIC/TOPICOWNER/USER/USERID").Value);
                    obj_Discussion.DiscussionId = DiscussionId;

                }

                // The topic is read separately from its posts, so source and size are filled even
                // when the post list failed.
                getTopicResult = obj_TopicFacade.GetTopic(DiscussionId.ToString(), null, null, ref topicOuterXml);

                if (string.IsNullOrEmpty(getTopicResult))
                {
                    xpDoc_Post = new XPathDocument(new StringReader(topicOuterXml));
                    xpNav_Post = xpDoc_Post.CreateNavigator();

                    getTopicResult = GetSourceFile(xpNav_Post, out sourcePath);

                    if (string.IsNullOrEmpty(getTopicResult))
                    {
                        builder_Source = new StringBuilder(100);
                        // The public source URL is the HTTP download base plus the local file name
                        // after its last backslash.
                        builder_Source.AppendFormat("{0}{1}", ALSolutionCommon.GetHTTPDownloadFilePath(TenantName), sourcePath.Substring(sourcePath.LastIndexOf(@"\") + 1));
                        obj_Discussion.Source = builder_Source.ToString();
                    }

                    // TOPICDESCRIPTION holds the source size as WIDTHXHEIGHT: "800X600" sets 800
                    // and 600, "800" sets only the width, and a lowercase "800x600" stays one
                    // piece, fails to parse and sets neither.
                    if (!String.IsNullOrEmpty(xpNav_Post.SelectSingleNode("TOPIC/TOPICDESCRIPTION").Value))
                    {
                        string[] strSize = xpNav_Post.SelectSingleNode("TOPIC/TOPICDESCRIPTION").Value.Split('X');

                        if (Int32.TryParse(strSize[0], out srcWidth))
                            obj_Discussion.SourceWidth = srcWidth;

                        if (strSize.Length > 1 && Int32.TryParse(strSize[1], out srcHeight))
                            obj_Discussion.SourceHeight = srcHeight;
                    }
                }

            }
            catch (Exception ex)
            {
                // Unlike the other entry points, exceptions here reach the caller instead of
                // becoming a returned message.
                throw ex;
            }

            return obj_Discussion;
        }


        /// <summary>
        /// Procedure to retrieve file from the respective schema.
        /// </summary>
        /// <param name="xpNav_Post"></param>
        /// <param name="attachementType"></param>
        /// <param name="str_FilePath"></param>
        /// <returns>String value.</returns>
        private string GetFile(XPathNavigator xpNav_Post, AttachementType attachementType, out string str_FilePath)
        {
            // Returns null on success with the local path in str_FilePath; otherwise a localized
            // failure message or an exception message, with the path left empty.
            string str_Res = null;
            string str_ObjectID = null; 
            string str_FieldName = null;
            string str_SchemaID = null; 
            string str_FileName = null;
            XPathNavigator xpNav_File = null;
            string fileXPath = null;
            string sErrMsg = null;
            Boolean overWriteExisitingFile = true;

            str_FilePath = string.Empty;

            try
            {
                switch (attachementType)
                {
                    case AttachementType.Comments:
                            // The NAME text must match exactly, including case, for the attachment
                            // to be found.
                            fileXPath = "FILESYSTEM/BINDER/FILE/NAME[text()='comments.xml']";
                            break;
                    case AttachementType.Background:
                            fileXPath = "FILESYSTEM/BINDER/FILE/NAME[text()='Background.png']";
                            break;
                    case AttachementType.Thumbnail:
                            fileXPath = "FILESYSTEM/BINDER/FILE/NAME[text()='Thumbnail.png']";
                            break;
                }

                xpNav_File = xpNav_Post.SelectSingleNode(fileXPath);
                if (xpNav_File != null)
                {
                    // The match is the NAME child, so moving to its parent FILE gives access to
                    // the sibling OBJECTID, FIELDNAME and SCHEMAID values.
                    xpNav_File.MoveToParent();
                    str_ObjectID = xpNav_File.SelectSingleNode("OBJECTID").Value;
                    str_FieldName = xpNav_File.SelectSingleNode("FIELDNAME").Value;
                    str_SchemaID = xpNav_File.SelectSingleNode("SCHEMAID").Value;
                    str_FileName = xpNav_File.SelectSingleNode("NAME").Value;
                }
                else
                {
                    sErrMsg = Localization.GetString("ALErrorResource", TenantName, "ERR_GETFILE_FAILED_shared");
                    return sErrMsg;
                }

                // Overwrite is always on here, so a fresh copy is requested under the
                // session-specific name each time.
                str_Res = GetFile(str_ObjectID, str_FieldName, str_SchemaID, str_FileName, overWriteExisitingFile, out str_FilePath);

                // Any inner failure is replaced by the same generic localized message, hiding the
                // inner detail.
                if (str_Res != null)
                {
                    sErrMsg = Localization.GetString("ALErrorResource", TenantName, "ERR_GETFILE_FAILED_shared");
                    return sErrMsg;
                }

                return str_Res;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
 
        /// <summary>
        /// Procedure to retrieve file from the respective schema.
        /// </summary>
        /// <param name="str_ObjectID"></param>
        /// <param name="str_FieldName"></param>
        /// <param name="str_SchemaID"></param>
        /// <param name="str_FileName"></param>
        /// <param name="OverWriteExisitingFile"></param>
        /// <param name="str_FilePath"></param>
        /// <returns>String value.</returns>
        private string GetFile(string str_ObjectID, string str_FieldName, string str_SchemaID, string str_FileName, bool OverWriteExisitingFile, out string str_FilePath)
        {
            // Builds a request name ObjectID_SessionID_FileName (e.g. "42_777_comments.xml"),
            // optionally reuses a cached copy, otherwise asks FileFacade for the stored path and
            // has FileTransfer write the file to the tenant download folder under that name; null
            // means success and str_FilePath is set only on success.
            string str_Res = null;
            StringBuilder str_Builder = null;
            StringBuilder str_Builder_FileRequest;           
            string str_InValue = null;
            string str_File_Path = null;
            string str_Message;
            XPathDocument xpDoc_FileCollection;
            XPathNavigator xpNav_FileCollection;
            
            str_FilePath = string.Empty;

            str_Builder = new StringBuilder(100);

            try
            {
                obj_FileTransfer = new Welbeza.Solutions.Facade.CommonFacade.FileTransfer(SessionID, UserID, TenantName, Language);

                str_Builder_FileRequest = new StringBuilder(100);
                #region to avoid 'access is denied' exception in copy
                    StringBuilder strPath;

                    strPath = new StringBuilder(100);
                    str_Builder_FileRequest.AppendFormat("{0}_{1}_{2}", str_ObjectID, SessionID,str_FileName);

                    // The request name must contain no invalid file-name characters or directory
                    // separators, which keeps the joined path inside the download folder;
                    // otherwise a localized failure is returned.
                    if (!IsPlainFileName(str_Builder_FileRequest.ToString()))
                    {
                        str_Message = Localization.GetString("ALErrorResource", TenantName, "ERR_GETFILE_FAILED_shared");
                        return str_Message;
                    }

                    if(!OverWriteExisitingFile)
                    {
                        strPath.AppendFormat("{0}{1}", ALSolutionCommon.GetDownloadFilePath(TenantName), str_Builder_FileRequest.ToString());
                        // With overwrite off, a file already downloaded for this session is
                        // returned without any facade call.
                        if (File.Exists(strPath.ToString()))
                        {
                            str_FilePath = strPath.ToString();
                            return null;
                        }

                        // From here the request name is the session-less ObjectID_FileName (e.g.
                        // "42_comments.xml"); if that file is also missing, the download below is
                        // stored under this session-less name, which later calls copy from.
                        str_Builder_FileRequest.Remove(0, str_Builder_FileRequest.Length);
                        strPath.Remove(0, strPath.Length);
                        str_Builder_FileRequest.AppendFormat("{0}_{1}", str_ObjectID, str_FileName);
                        strPath.AppendFormat("{0}{1}", ALSolutionCommon.GetDownloadFilePath(TenantName), str_Builder_FileRequest.ToString());

                        if (File.Exists(strPath.ToString()))
                        {
                            StringBuilder absPath;

                            absPath = new StringBuilder(100);

                            // The copy target is the session-specific name, which was just found
                            // missing, so later calls in this session take the first branch.
                            absPath.AppendFormat("{0}{1}_{2}_{3}", ALSolutionCommon.GetDownloadFilePath(TenantName),str_ObjectID, SessionID, str_FileName);
                            File.Copy(strPath.ToString(), absPath.ToString());
                            str_FilePath = absPath.ToString();
                            return null;
                        }
                    }
                #endregion
                str_Builder.AppendFormat("<FILESYSTEM ObjectID='{0}'>", str_ObjectID);
                str_Builder.AppendFormat("<FILE FileRequired='YES'>");
                str_Builder.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", str_FieldName);
                str_Builder.AppendFormat("<OBJECTID>{0}</OBJECTID>", str_ObjectID);
                str_Builder.AppendFormat("<SCHEMAID>{0}</SCHEMAID>", str_SchemaID);
                // Encoding runs after the request name was built, so the local file name keeps the
                // raw name while only the NAME element is encoded.
                ALSolutionCommon.EncodeSpecialCharacters(ref str_FileName);
                str_Builder.AppendFormat("<NAME>{0}</NAME>", str_FileName);
                str_Builder.AppendFormat("</FILE>");
                str_Builder.AppendFormat("</FILESYSTEM>");
                
                str_InValue = str_Builder.ToString();
                obj_FileFacade = new Welbeza.Solutions.Facade.CommonFacade.FileFacade(SessionID, UserID, TenantName, Language);
                // On success FileFacade rewrites str_InValue in place, and its
                // FILESYSTEM/FILE/PATH element gives the stored location.
                str_Res = obj_FileFacade.GetFile(ref str_InValue);

                if (str_Res != null)
                {
                    str_Message = Localization.GetString("ALErrorResource", TenantName, "ERR_GETFILE_FAILED_shared");
                    return str_Message;
                }

                xpDoc_FileCollection = new XPathDocument(new StringReader(str_InValue));
                xpNav_FileCollection = xpDoc_FileCollection.CreateNavigator();
                str_File_Path = xpNav_FileCollection.SelectSingleNode("FILESYSTEM/FILE/PATH").Value;
                str_File_Path = ALSolutionCommon.TrimAndReplaceSpecialChars(str_File_Path);

                str_Builder = new StringBuilder(100);
                str_Builder.AppendFormat(@"<FILESYSTEM><FILE FileRequired='YES'><SOURCEPATH>{0}</SOURCEPATH></FILE></FILESYSTEM>", str_File_Path);
                // Any doubled apostrophe in the built request collapses to a single one before it
                // is sent.
                str_Builder.Replace("''", "'");

                str_InValue = str_Builder.ToString();

                // FileTransfer is told both the destination folder and the file name, and the
                // returned path is composed from the same two values.
                obj_FileTransfer.GetFilePath = ALSolutionCommon.GetDownloadFilePath(TenantName);
                obj_FileTransfer.DownloadFileName = str_Builder_FileRequest.ToString();
                str_Res = obj_FileTransfer.GetFile(ref str_InValue);

                if (str_Res != null)
                {
                    str_Message = Localization.GetString("ALErrorResource", TenantName, "ERR_GETFILE_FAILED_shared");
                    return str_Message;
                }

                str_FilePath = obj_FileTransfer.GetFilePath + str_Builder_FileRequest.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return str_Res;
        }

        
        /// <summary>
        /// True only for a non-empty name without invalid file-name characters or either directory
        /// separator: "42_777_a.png" passes, "..\a.png" fails.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName.IndexOf(Path.DirectorySeparatorChar) < 0
                && fileName.IndexOf(Path.AltDirectorySeparatorChar) < 0;
        }

        /// <summary>
        /// Appends to the binder a FILE element marked for creation with the given order, the
        /// attachment field name, the file name as both NAME and DISPLAYNAME, and the path.
        /// </summary>
        private void CreateFileNode(XmlDocument xmlDoc_Post, XmlElement xmlEle_Binder, string str_FileName, string str_FilePath, string str_Order)
        {
            XmlElement xmlEle_File = null;
            XmlElement xmlEle_TempFilePart = null;

            xmlEle_File = xmlDoc_Post.CreateElement("FILE");
            xmlEle_File.SetAttribute("Operation", "Create");
            xmlEle_File.SetAttribute("Order", str_Order);
            xmlEle_Binder.AppendChild(xmlEle_File);
            
            xmlEle_TempFilePart = xmlDoc_Post.CreateElement("FIELDNAME");
            xmlEle_TempFilePart.InnerText = AttachmentFieldName;
            xmlEle_File.AppendChild(xmlEle_TempFilePart);           

            xmlEle_TempFilePart = xmlDoc_Post.CreateElement("DISPLAYNAME");
            xmlEle_TempFilePart.InnerText = str_FileName;
            xmlEle_File.AppendChild(xmlEle_TempFilePart);           

            xmlEle_TempFilePart = xmlDoc_Post.CreateElement("NAME");
            xmlEle_TempFilePart.InnerText = str_FileName;
            xmlEle_File.AppendChild(xmlEle_TempFilePart);

            xmlEle_TempFilePart = xmlDoc_Post.CreateElement("PATH");
            xmlEle_TempFilePart.InnerText = str_FilePath;
            xmlEle_File.AppendChild(xmlEle_TempFilePart);
        }
        
        /// <summary>
        /// Result[0] is tempid and Result[1] the saved post ID or an error. The comment is
        /// serialized to comments.xml and its base64 Background decoded to Background.png inside a
        /// temp folder, each is uploaded, the returned FILE XML is embedded in the post's binder,
        /// and the post is saved; the temp folder is removed in finally.
        /// </summary>
        public List<string> AddComment(Comment obj_Comment, string sessionId, string language, string tenantName, string userId, int tempid)
        {
            string postID = null;
            StringBuilder builder_Error;
            StringBuilder tempBuilder;
            UInt64 UniqueID = 0;
            int commentOrder = 1;
            StringBuilder tempAbsPath;
            Welbeza.Solutions.Facade.CommonFacade.FileTransfer obj_Upload = null;
            StringBuilder postXMLStr;
            StringBuilder FileRequestBuilder;
            string postRes;
            StringBuilder TempContextInfo;
            List<string> Result = new List<string>();
            Result.Add(tempid.ToString());

            XmlSerializer Serializer;
            StringBuilder folderPath = null;
            StringBuilder xmlFilePath;

            builder_Error = new StringBuilder(100);
           
            Context ioproxyContext = null;
            TempContextInfo = new StringBuilder(100);
            try
            {
                SessionID = sessionId;
                Language = language;
                TenantName = tenantName;
                UserID = userId;
                // The unique ID names the temp subfolder, so concurrent calls in one session get
                // separate folders.
                ALCommon.GenerateUniqueID(ref UniqueID);
                folderPath = new StringBuilder(150);
                xmlFilePath = new StringBuilder(150);

                tempAbsPath = new StringBuilder(100);

                tempAbsPath.AppendFormat("{0}", ALSolutionCommon.GetTempPath(SessionID));

                obj_PostFacade = new Welbeza.Solutions.Facade.MessageBoardFacade.Post(SessionID, UserID, TenantName, Language);
                postXMLStr = new StringBuilder();
               
                postXMLStr.AppendFormat("<POST>");
                // A nonzero CommentID sends it back as an update with no owner or topic relation;
                // zero creates a new post owned by AddedBy or, if AddedBy is 0, by the current
                // UserID, linked to DiscussionID.
                if (obj_Comment.CommentID != 0)
                {
                    postXMLStr.AppendFormat("<CommentID>{0}</CommentID>", obj_Comment.CommentID.ToString());
                }
                if (obj_Comment.CommentID == 0)
                {
                    string strPostOwner = "0";
                    if (obj_Comment.AddedBy != 0)
                        strPostOwner = obj_Comment.AddedBy.ToString();
                    else
                        strPostOwner = UserID.ToString();

                    postXMLStr.AppendFormat("<POSTOWNER TYPE='RELATION'>{0}</POSTOWNER>", strPostOwner);
                    postXMLStr.AppendFormat("<TOPICPOST TYPE='RELATION'>{0}</TOPICPOST>", obj_Comment.DiscussionID.ToString());
                }

                    postXMLStr.AppendFormat("<FILESYSTEM>");
                    postXMLStr.AppendFormat("<BINDER Operation='Create'>");
                    postXMLStr.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", AttachmentFieldName);
                    postXMLStr.AppendFormat("<NAME>{0}</NAME>", "MESSAGEBOARD_POST_ATTACHMENTS");

                    //create comments XMl file
                    StringWriter Writer = new StringWriter();
                    Serializer = new XmlSerializer(typeof(Comment));
                    Serializer.Serialize(Writer, obj_Comment);

                    // The folder is temp path + "\" + unique ID, e.g. "...\temp\9001", holding
                    // both attachments.
                    folderPath.AppendFormat(@"{0}\{1}", tempAbsPath.ToString(),UniqueID);
                    
                    Directory.CreateDirectory(folderPath.ToString());
                    
                    xmlFilePath.AppendFormat(@"{0}\comments.xml", folderPath.ToString());

                // CreateNew throws if the file exists, which the fresh unique folder prevents.
                FileStream FileStream = new FileStream(xmlFilePath.ToString(), FileMode.CreateNew);
                UTF8Encoding MyEncoding = new UTF8Encoding();
                byte[] buffer = MyEncoding.GetBytes(Writer.ToString());
                FileStream.Write(buffer, 0, buffer.Length);
                FileStream.Close();

                obj_Upload = new Welbeza.Solutions.Facade.CommonFacade.FileTransfer(SessionID, UserID, TenantName, Language);

                FileRequestBuilder = new StringBuilder();
                FileRequestBuilder.AppendFormat("<FILE Operation='CREATE' Order='{0}'>", commentOrder.ToString());
                FileRequestBuilder.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", AttachmentFieldName);
                FileRequestBuilder.AppendFormat("<PATH>{0}</PATH>", xmlFilePath);
                FileRequestBuilder.AppendFormat("<NAME>{0}</NAME>", "comments.xml");
                FileRequestBuilder.AppendFormat("<DISPLAYNAME>{0}</DISPLAYNAME>", "comments.xml");
                FileRequestBuilder.AppendFormat("</FILE>");

                tempBuilder = new StringBuilder();
                tempBuilder.AppendFormat("<FILECOLLECTION>{0}</FILECOLLECTION>", FileRequestBuilder.ToString());
                postRes = tempBuilder.ToString();

                // SaveFile rewrites postRes in place; stripping the collection wrapper leaves bare
                // FILE elements that fit directly inside the BINDER.
                obj_Upload.SaveFile(ref postRes);

                postRes = postRes.Replace("<FILECOLLECTION>", "");
                postRes = postRes.Replace("</FILECOLLECTION>", "");

                postXMLStr.AppendFormat("{0}", postRes);

                // comments.xml is uploaded with Order 1 and Background.png with Order 2.
                commentOrder = commentOrder + 1;

                xmlFilePath.Remove(0, xmlFilePath.Length);
                xmlFilePath.AppendFormat(@"{0}\Background.png", folderPath.ToString());
                
                byte[] mybuffer;
                // A null or non-base64 Background throws here, so no post is saved and the error
                // becomes the second result item.
                mybuffer = Convert.FromBase64String(obj_Comment.Background);

                FileStream = new FileStream(xmlFilePath.ToString(), FileMode.CreateNew);
                FileStream.Write(mybuffer, 0, mybuffer.Length);
                FileStream.Close();

                obj_Upload = new Welbeza.Solutions.Facade.CommonFacade.FileTransfer(SessionID, UserID, TenantName, Language);

                FileRequestBuilder = new StringBuilder();
                FileRequestBuilder.AppendFormat("<FILE Operation='CREATE' Order='{0}'>", commentOrder.ToString());
                FileRequestBuilder.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", AttachmentFieldName);
                FileRequestBuilder.AppendFormat("<PATH>{0}</PATH>", xmlFilePath);
                FileRequestBuilder.AppendFormat("<NAME>{0}</NAME>", "Background.png");
                FileRequestBuilder.AppendFormat("<DISPLAYNAME>{0}</DISPLAYNAME>", "Background.png");
                FileRequestBuilder.AppendFormat("</FILE>");

                tempBuilder = new StringBuilder();
                tempBuilder.AppendFormat("<FILECOLLECTION>{0}</FILECOLLECTION>", FileRequestBuilder.ToString());
                postRes = tempBuilder.ToString();

                obj_Upload.SaveFile(ref postRes);

                postRes = postRes.Replace("<FILECOLLECTION>", "");
                postRes = postRes.Replace("</FILECOLLECTION>", "");

                postXMLStr.AppendFormat("{0}", postRes);

                postXMLStr.AppendFormat("</BINDER>");
                postXMLStr.AppendFormat("</FILESYSTEM>");
                postXMLStr.AppendFormat("</POST>");

                postRes = postXMLStr.ToString();

                // An empty return means success and postRes has been rewritten with the saved
                // POST, from which POSTID is read; any other return string is added to the result
                // as it is.
                postID = obj_PostFacade.SavePost(ref postRes);

                if (string.IsNullOrEmpty(postID))
                {
                    XPathDocument xpDoc_Post = null;
                    XPathNavigator xpNav_Post;

                    xpDoc_Post = new XPathDocument(new StringReader(postRes));
                    xpNav_Post = xpDoc_Post.CreateNavigator();

                    Result.Add(xpNav_Post.SelectSingleNode("POST/POSTID").Value);
                }
                else
                {
                    Result.Add(postID);
                }

                // The context info records the API name, managed thread ID and the post XML for
                // the folder deletion call below.
                TempContextInfo.AppendFormat(@"<ADDITIONALINFO>
                                                        <APINAME>ALCC_QuavoVik.Service.AddComment()</APINAME>
                                                        <THREADID>{0}</THREADID>",Thread.CurrentThread.ManagedThreadId);
                TempContextInfo.AppendFormat(@"{0}", postXMLStr.ToString());
                TempContextInfo.AppendFormat(@"</ADDITIONALINFO>");

                // UserID and SessionID must be numeric; if not, this throws after the post ID was
                // added, and the result gains a third error item.
                ioproxyContext = new Context(Convert.ToUInt64(UserID), Convert.ToUInt64(SessionID), TenantName, "QuavoVik", TempContextInfo.ToString());
            }
            catch (Exception Ex)
            {
                builder_Error.AppendFormat("{0}: {1}", Localization.GetString("ALErrorResource", TenantName, "EXCEPTION_shared"), Ex.Message);
                Result.Add(builder_Error.ToString());
            }
            finally
            {
                // Cleanup runs even after failure; ioproxyContext may still be null, and a failure
                // before the folder path was built, or any delete error, is silently ignored.
                try
                {
                    if (Directory.Exists(folderPath.ToString()))
                    {
                        SASMOMDirectory.DeleteFolder(folderPath.ToString(), ioproxyContext);
                    }
                }
                catch
                {
                }
            }
            return Result;
        }

        public void SaveThumbnail(string bitmapString)
        {
        }
        #endregion

        /// <summary>
        /// Each value selects the exact attachment name looked up by the navigator GetFile:
        /// comments.xml, Thumbnail.png or Background.png.
        /// </summary>
        private enum AttachementType
        {
            Comments,
            Thumbnail,
            Background,
        }

        /// <summary>
        /// The IDs are read from the comments.xml FILE node; GetCommentBackground later pairs its
        /// object and schema IDs with the name Background.png to fetch the image uploaded into the
        /// same binder. Nothing is set if comments.xml is absent.
        /// </summary>
        private void SetBackgroundParameters(XPathNavigator xpNav_Post, Comment obj_Comment)
        {
            XPathNavigator xpNav_File = null;

            xpNav_File = xpNav_Post.SelectSingleNode("FILESYSTEM/BINDER/FILE/NAME[text()='comments.xml']");
            if (xpNav_File != null)
            {
                xpNav_File.MoveToParent();
                obj_Comment.Background_ObjectID = xpNav_File.SelectSingleNode("OBJECTID").Value;
                obj_Comment.Background_SchemaID = xpNav_File.SelectSingleNode("SCHEMAID").Value;
                obj_Comment.Background_FileID = xpNav_File.SelectSingleNode("FILEID").Value;
            }
        }

        /// <summary>
        /// Uses the first FILE in the topic's binder with overwrite off, so cached copies are
        /// reused; a missing node throws and comes back as the exception message, with SourcePath
        /// left empty.
        /// </summary>
        private string GetSourceFile(XPathNavigator xpNav_Topic, out string SourcePath)
        {
            XPathNavigator xpNav_File = null;
            string str_ObjectID = null;
            string str_FieldName = null;
            string str_SchemaID = null;
            string str_FileName = null;
            string str_Res = null;

            SourcePath = string.Empty;

            try
            {
                xpNav_File = xpNav_Topic.SelectSingleNode("TOPIC/FILESYSTEM/BINDER/FILE");
                str_ObjectID = xpNav_File.SelectSingleNode("OBJECTID").Value;
                str_FieldName = xpNav_File.SelectSingleNode("FIELDNAME").Value;
                str_FileName = xpNav_File.SelectSingleNode("NAME").Value;
                str_SchemaID = xpNav_File.SelectSingleNode("SCHEMAID").Value;

                str_Res = GetFile(str_ObjectID, str_FieldName, str_SchemaID, str_FileName, false, out SourcePath);
            }
            catch (Exception Ex)
            {
                str_Res = Ex.Message;
            }

            return str_Res;

        }
    }
}
