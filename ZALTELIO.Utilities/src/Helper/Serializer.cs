/*
 * Turns objects of type T into XML strings and back with XmlSerializer.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALTELIO.Utilities.Helper
{
    public static class Serializer
    {
        /// <summary>
        /// Returns object, so callers must cast the result to T.
        /// </summary>
        public static object DeserializeObject<T>(string toDeserialize)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StringReader textReader = new StringReader(toDeserialize);
            // DTD processing is ignored and XmlResolver is null, so the reader fetches no external
            // DTD or entity.
            XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
            return xmlSerializer.Deserialize(xmlReader);
        }

        public static string SerializeObject<T>(T toSerialize)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StringWriter textWriter = new StringWriter();

            xmlSerializer.Serialize(textWriter, toSerialize);
            return textWriter.ToString();
        }
    }
}
