/*
 * Writes a SpriteList to a fixed XML file and reads it back with XmlSerializer. The path is
 * relative to the working directory, three folders up, so both methods depend on where the program
 * is started.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Game2
{
    public class SaveLoadData
    {
        private XmlSerializer serializer =
    new XmlSerializer(typeof(SpriteList));
        public void Save(SpriteList spriteList)
        {
            System.IO.TextWriter textWriter = new System.IO.StreamWriter("..\\..\\..\\XMLData\\level.xml");

            serializer.Serialize(textWriter, spriteList);

            textWriter.Close();
        }

        public SpriteList Load()
        {
            using System.IO.TextReader textReader = new System.IO.StreamReader("..\\..\\..\\XMLData\\level.xml");

            // Refuses DTDs and resolves no external resources, so the level file can't pull in
            // outside content while it is deserialized.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ProhibitDtd = true;
            settings.XmlResolver = null;
            using XmlReader xmlReader = XmlReader.Create(textReader, settings);

            SpriteList spriteList = (SpriteList)serializer.Deserialize(xmlReader);

            xmlReader.Close();
            textReader.Close();

            return spriteList;
        }
    }
}
