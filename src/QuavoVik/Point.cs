/*
 * Point holds an x/y pair that XmlSerializer writes as attributes named x and y. The empty
 * constructor lets the serializer create instances.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace QuavoVik
{
    /// <summary>
    /// One "point" element of an Annotation's points list.
    /// </summary>
    [Serializable]
    public class Point
    {
        public Point()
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
    }
}
