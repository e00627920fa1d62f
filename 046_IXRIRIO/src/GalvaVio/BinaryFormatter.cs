/*
 * Stores an object as binary XML produced by DataContractSerializer and reads it back. The
 * serializer is built from the object's runtime type when writing, so a reader must pass that same
 * type. The writer leaves the stream open, and the caller closes it.
 */
using System.Runtime.Serialization;
using System.IO;
using System.Xml;

namespace IXRIRIO.GalvaVio
{
    public class BinaryFormatter
    {
        public void Serialize(Stream serializationStream, object obj)
        {
            var serializer = new DataContractSerializer(obj.GetType());
            using (var writer
                   = XmlDictionaryWriter.CreateBinaryWriter(serializationStream, null, null, false))
            {
                serializer.WriteObject(writer, obj);
            }
        }

        public object Deserialize(Stream serializationStream, System.Type t)
        {
            // Reading always restarts from the beginning, so the stream must be seekable and must
            // hold exactly one serialized object.
            serializationStream.Position = 0;
            var serializer = new DataContractSerializer(t);
            using (var reader = XmlDictionaryReader.CreateBinaryReader(serializationStream, XmlDictionaryReaderQuotas.Max))
            {
                return serializer.ReadObject(reader);
            }
        }
    }

}
