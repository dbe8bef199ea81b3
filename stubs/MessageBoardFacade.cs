// Stand-in for the Welbeza platform's message board (see ../shared/platform.md): posts and topics are
// XML records in the store. Each call returns null when it succeeds and an error message when not.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Welbeza.Solutions.Facade.MessageBoardFacade
{
    public class Post
    {
        private readonly string m_TenantName;

        public Post(string sessionID, string userID, string tenantName, string language)
        {
            m_TenantName = tenantName;
        }

        public string GetPost(ulong postID, string fields, string options, ref string postXml)
        {
            XmlDocument post = Store.LoadRecord(m_TenantName, "POST", postID.ToString());
            if (post == null)
                return "No post " + postID;
            Store.ExpandOwners(post, m_TenantName);
            postXml = post.OuterXml;
            return null;
        }

        /// <summary>
        /// Stores a new post (POSTOWNER and TOPICPOST) under the next POSTID, or, with CommentID, puts
        /// the FILESYSTEM in place of an existing post's. Hands back the stored POST.
        /// </summary>
        public string SavePost(ref string postXml)
        {
            XmlDocument post = new XmlDocument();
            post.LoadXml(postXml);
            XmlNode commentID = post.SelectSingleNode("POST/CommentID");
            string postID;
            if (commentID != null)
            {
                postID = commentID.InnerText.Trim();
                XmlDocument stored = Store.LoadRecord(m_TenantName, "POST", postID);
                if (stored == null)
                    return "No post " + postID;
                Store.DeleteFiles(stored, m_TenantName);
                foreach (XmlNode oldFiles in Store.Nodes(stored, "POST/FILESYSTEM"))
                    stored.DocumentElement.RemoveChild(oldFiles);
                stored.DocumentElement.AppendChild(stored.ImportNode(post.SelectSingleNode("POST/FILESYSTEM"), true));
                post = stored;
            }
            else
            {
                string topicID = post.SelectSingleNode("POST/TOPICPOST").InnerText.Trim();
                if (Store.LoadRecord(m_TenantName, "TOPIC", topicID) == null)
                    return "No topic " + topicID;
                postID = Store.NextId(Store.TenantPath(m_TenantName, @"Records\POST"));
                XmlElement postIDElement = post.CreateElement("POSTID");
                postIDElement.InnerText = postID;
                post.DocumentElement.PrependChild(postIDElement);
            }
            foreach (XmlNode operation in Store.Nodes(post, "//@Operation"))
                ((XmlAttribute)operation).OwnerElement.RemoveAttributeNode((XmlAttribute)operation);
            foreach (XmlNode file in Store.Nodes(post, "POST/FILESYSTEM/BINDER/FILE"))
            {
                foreach (XmlNode path in Store.Nodes(file, "PATH"))
                    file.RemoveChild(path);
                Store.AddChild(file, "OBJECTID", postID);
                Store.AddChild(file, "SCHEMAID", "POST");
            }
            post.Save(Store.RecordPath(m_TenantName, "POST", postID));
            postXml = post.OuterXml;
            return null;
        }

        /// <summary>Deletes each POSTID listed, with its stored files; nothing when one is not there.</summary>
        public string DeletePost(string postXml, string options)
        {
            XmlDocument list = new XmlDocument();
            list.LoadXml(postXml);
            List<XmlDocument> posts = new List<XmlDocument>();
            foreach (XmlNode postID in list.SelectNodes("POST/POSTID"))
            {
                XmlDocument post = Store.LoadRecord(m_TenantName, "POST", postID.InnerText);
                if (post == null)
                    return "No post " + postID.InnerText;
                posts.Add(post);
            }
            foreach (XmlDocument post in posts)
            {
                Store.DeleteFiles(post, m_TenantName);
                File.Delete(Store.RecordPath(m_TenantName, "POST", post.SelectSingleNode("POST/POSTID").InnerText));
            }
            return null;
        }
    }

    public class Topic
    {
        private readonly string m_TenantName;

        public Topic(string sessionID, string userID, string tenantName, string language)
        {
            m_TenantName = tenantName;
        }

        /// <summary>The topic with its owner and its posts in POSTID order, owners expanded.</summary>
        public string GetPostList(ulong topicID, ref string postListXml)
        {
            XmlDocument topic = Store.LoadRecord(m_TenantName, "TOPIC", topicID.ToString());
            if (topic == null)
                return "No topic " + topicID;
            Store.ExpandOwners(topic, m_TenantName);

            StringBuilder builder_List = new StringBuilder();
            builder_List.AppendFormat("<TOPICCOLLECTION><TOPIC><TOPICID>{0}</TOPICID>{1}<TOPICPOST>", topicID, topic.SelectSingleNode("TOPIC/TOPICOWNER").OuterXml);
            string postFolder = Store.TenantPath(m_TenantName, @"Records\POST");
            if (Directory.Exists(postFolder))
            {
                var posts = Directory.GetFiles(postFolder, "*.xml")
                    .Select(path => { XmlDocument post = new XmlDocument(); post.Load(path); return post; })
                    .Where(post => post.SelectSingleNode("POST/TOPICPOST").InnerText.Trim() == topicID.ToString())
                    .OrderBy(post => ulong.Parse(post.SelectSingleNode("POST/POSTID").InnerText));
                foreach (XmlDocument post in posts)
                {
                    Store.ExpandOwners(post, m_TenantName);
                    builder_List.Append(post.DocumentElement.OuterXml);
                }
            }
            builder_List.Append("</TOPICPOST></TOPIC></TOPICCOLLECTION>");
            postListXml = builder_List.ToString();
            return null;
        }

        public string GetTopic(string topicID, string fields, string options, ref string topicXml)
        {
            XmlDocument topic = Store.LoadRecord(m_TenantName, "TOPIC", topicID);
            if (topic == null)
                return "No topic " + topicID;
            topicXml = topic.OuterXml;
            return null;
        }
    }
}
