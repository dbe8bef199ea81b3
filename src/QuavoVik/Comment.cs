/*
 * Models a discussion's comments for XML exchange. Comment is serialized as a comment root
 * element: the author id, time text and thumbnail are attributes, and the annotations are repeated
 * Annotation elements. Its database ids, background references and author names carry XmlIgnore,
 * so they exist only in memory and are never written to or read from XML. Discussion gathers
 * comments together with a source and that source's height and width, and it has no XML markings
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Xml;

namespace QuavoVik
{
    [Serializable]
    [XmlRoot("comment")]
    public class Comment
    {
        public Comment()
        {
        }

        private ulong _addedBy;

        [XmlAttribute("AddedBy")]
        public ulong AddedBy
        {
            get { return _addedBy; }
            set { _addedBy = value; }
        }
        /// <summary>
        /// The time is held as text exactly as given; nothing here parses it or checks its format.
        /// </summary>
        private string _addedAt;

        [XmlAttribute("AddedAt")]
        public string AddedAt
        {
            get { return _addedAt; }
            set { _addedAt = value; }
        }
        private string _background;

        [XmlIgnore]
        public string Background
        {
            get { return _background; }
            set { _background = value; }

        }

        private string _thumbnail;

        [XmlAttribute("Thumbnail")]
        public string Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }

        /// <summary>
        /// CommentID and DiscussionID are both XmlIgnore, so a comment read back from XML has
        /// CommentID 0 and DiscussionID 0 until the caller sets them.
        /// </summary>
        private ulong m_CommentID = 0;

        [XmlIgnore]
        public ulong CommentID
        {
            get { return m_CommentID; }
            set { m_CommentID = value; }
        }

        private ulong m_DiscussionID;

        [XmlIgnore]
        public ulong DiscussionID
        {
            get { return m_DiscussionID; }
            set { m_DiscussionID = value; }
        }

        private string m_Background_FileID;

        [XmlIgnore]
        public string Background_FileID
        {
            get { return m_Background_FileID; }
            set { m_Background_FileID = value; }
        }

        private string m_Background_SchemaID;

        [XmlIgnore]
        public string Background_SchemaID
        {
            get { return m_Background_SchemaID; }
            set { m_Background_SchemaID = value; }
        }

        private string m_Background_ObjectID;

        [XmlIgnore]
        public string Background_ObjectID
        {
            get { return m_Background_ObjectID; }
            set { m_Background_ObjectID = value; }
        }

        private string m_AddedBy_UserName;

        [XmlIgnore]
        public string AddedBy_UserName
        {
            get { return m_AddedBy_UserName; }
            set { m_AddedBy_UserName = value; }
        }

        private string m_AddedBy_LoginName;

        [XmlIgnore]
        public string AddedBy_LoginName
        {
            get { return m_AddedBy_LoginName; }
            set { m_AddedBy_LoginName = value; }
        }

        private List<Annotation> _annotationList;

        /// <summary>
        /// Each annotation becomes an Annotation element directly under comment, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("Annotation")]
        public List<Annotation> AnnotationList
        {
            get
            {
                // Created empty on first read, so the getter never returns null, even after null
                // was assigned.
                if (_annotationList == null)
                    _annotationList = new List<Annotation>();
                return _annotationList;
            }
            set { _annotationList = value; }
        }

    }

    /// <summary>
    /// Unlike Comment, this class has no XmlRoot or XmlAttribute markings, so XmlSerializer would
    /// use its property names as element names.
    /// </summary>
    public class Discussion
    {
        private ulong _discussionId = 0;

        public ulong DiscussionId
        {
            get { return _discussionId; }
            set { _discussionId = value; }
        }

        private ulong _createdBy = 0;

        public ulong CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }

        /// <summary>
        /// Source starts as an empty string, and both sizes start at 0 until set.
        /// </summary>
        private string _source = "";

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        private int _sourceHeight = 0;

        public int SourceHeight
        {
            get { return _sourceHeight; }
            set { _sourceHeight = value; }
        }

        private int _sourceWidth = 0;

        public int SourceWidth
        {
            get { return _sourceWidth; }
            set { _sourceWidth = value; }
        }

        private List<Comment> _commentList;

        public List<Comment> CommentList
        {
            get
            {
                // Uses the same lazy creation as in Comment, so the list is never null when read.
                if (_commentList == null)
                    _commentList = new List<Comment>();
                return _commentList;
            }
            set { _commentList = value; }
        }
    }
}
