/*
 * Holds one sprite placement from a level file and reads and writes it as XML attributes through
 * IXmlSerializable. Position is stored as a single "X/Y" string, and the visible flag as the text
 * of the bool. selected is kept in memory only and never written. ReadXml expects the attributes
 * WriteXml produces and moves the reader on when done.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;

namespace Game2
{
    public class SpriteData : IXmlSerializable
    {

        /*sprite*/
        [XmlAttribute("type")]
        public string type;
        [XmlAttribute("sprite")]
        public string sprite;
        [XmlAttribute("position")]
        public Vector2 position;
        [XmlAttribute("rotation")]
        public float rotation;
        [XmlAttribute("scale")]
        public float scale;
        [XmlAttribute("intensity")]
        public int intensity;
        [XmlAttribute("alpha")]
        public int alpha;
        [XmlAttribute("visible")]
        public bool visible;
        public bool selected;

        /// <summary>
        /// Culture copy used only when parsing scale, and set only by the parameterless
        /// constructor.
        /// </summary>
        CultureInfo ci;

        public SpriteData()
        {
            ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            // Only the currency decimal separator is changed on the copy, which is then passed
            // with NumberStyles.Any when scale is read.
            ci.NumberFormat.CurrencyDecimalSeparator = ",";
        }

        public SpriteData(string type, string sprite, Vector2 position, float rotation, float scale, int intensity, int alpha, bool visible, bool selected)
        {
            this.type = type;
            this.sprite = sprite;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.intensity = intensity;
            this.alpha = alpha;
            this.visible = visible;
            this.selected = selected;
        }

        public void ReadXml(XmlReader reader)
        {
            type = reader.GetAttribute("type");
            sprite = reader.GetAttribute("sprite");
            // Splitting on '/' gives two parts: "120/340" becomes X 120 and Y 340.
            string[] temp = reader.GetAttribute("position").Split('/');
            // Position parts are read as WriteXml writes them, fractional values included.
            position = new Vector2(position.X = float.Parse(temp[0]), position.Y = float.Parse(temp[1]));
            rotation = float.Parse(reader.GetAttribute("rotation"));
            scale = float.Parse(reader.GetAttribute("scale"), NumberStyles.Any, ci);
            intensity = Int32.Parse(reader.GetAttribute("intensity"));
            alpha = Int32.Parse(reader.GetAttribute("alpha"));
            // Only the exact text "False" hides the sprite; "True", any other text or a missing
            // attribute leaves it visible.
            if (reader.GetAttribute("visible") == "False")
            {
                visible = false;
            }
            else
            {
                visible = true;
            }
            // Advances the reader past the current element so the calling serializer can continue
            // with the next one.
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("type", string.Format(type, new object[0]));
            writer.WriteAttributeString("sprite", string.Format(sprite, new object[0]));
            writer.WriteAttributeString("position", string.Format("{0}/{1}", position.X, position.Y));
            writer.WriteAttributeString("rotation", string.Format("{0}", rotation));
            writer.WriteAttributeString("scale", string.Format("{0}", scale));
            writer.WriteAttributeString("intensity", string.Format("{0}", intensity));
            writer.WriteAttributeString("alpha", string.Format("{0}", alpha));
            writer.WriteAttributeString("visible", string.Format("{0}", visible));

        }

        /// <summary>
        /// Returns an empty schema object rather than one describing the attributes.
        /// </summary>
        public XmlSchema GetSchema()
        {
            XmlSchema schema = new XmlSchema();
            return schema;
        }
    }
}
