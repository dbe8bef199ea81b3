/*
 * A rectangle given by its left and top position and its size, written by XmlSerializer as four
 * integer attributes; Annotation holds one as its optional frame element.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace QuavoVik
{
    [Serializable]
    public class Frame
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create an instance while it reads.
        /// </summary>
        public Frame()
        { }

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

        [XmlAttribute("width")]
        public int width
        {
            get { return _width; }
            set { _width = value; }
        }
        private int _height;

        [XmlAttribute("height")]
        public int height
        {
            get { return _height; }
            set { _height = value; }
        }

    }
}
