/*
 * Holds one drawn mark in a form that XmlSerializer can write and read. Its kind, position, size,
 * the ps and pc values and the wordwrap flag become XML attributes. The point list, the optional
 * frame and the text become child elements. To read one back, XmlSerializer creates an empty
 * instance with the parameterless constructor and fills it through the setters.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

namespace QuavoVik
{
    /**
	* The <code>Annotation</code>   Encapslates a visual anntoation to be saved in discussion comments.
	*/
    [Serializable]
    public class Annotation
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create an instance while it
        /// reads XML.
        /// </summary>
        public Annotation()
        { }

        private string _type;

        [XmlAttribute("type")]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }

        private int _ps;

        [XmlAttribute("ps")]
        public int ps
        {
            get { return _ps; }
            set { _ps = value; }
        }

        private string _pc;

        [XmlAttribute("pc")]
        public string pc
        {
            get { return _pc; }
            set { _pc = value; }
        }

        private int _x;

        [XmlAttribute("x")]
        public int x
        {
            get { return _x; }
            set { _x = value; }
        }
        private int _y;

        [XmlAttribute("y")]
        public int y
        {
            get { return _y; }
            set { _y = value; }
        }
        private int _width;

        /// <remarks>Not applicable for pen, pointer</remarks>
        [XmlAttribute("width")]
        public int width
        {
            get { return _width; }
            set { _width = value; }
        }
        private int _height;

        /// <remarks>Not applicable for pen, pointer</remarks>
        [XmlAttribute("height")]
        public int height
        {
            get { return _height; }
            set { _height = value; }
        }
        private List<Point> _points;

        /// <summary>
        /// Each item is written as its own point element directly inside the annotation, with no
        /// wrapping list element.
        /// </summary>
        [XmlElement("point")]
        public List<Point> points
        {
            get
            {
                // The list is created empty on first read, so the getter never returns null, even
                // after null was assigned, and callers can add points without checking first.
                if (_points == null)
                    _points = new List<Point>();
                return _points;
            }
            set { _points = value; }
        }
        private Frame _frame;

        [XmlElement("frame")]
        public Frame frame
        {
            get { return _frame; }
            set { _frame = value; }
        }
        /// <summary>
        /// Stays null unless set, and XmlSerializer writes no text element for a null string.
        /// </summary>
        private string _text = null;

        /// <remarks>Applicable only for text annotations</remarks>
        [XmlElement("text")]
        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        private bool _wordwrap = false;

        /// <remarks>Applicable only for text annotations</remarks>
        [XmlAttribute("wordwrap")]
        public bool wordwrap
        {
            get { return _wordwrap; }
            set { _wordwrap = value; }
        }
    }
}
