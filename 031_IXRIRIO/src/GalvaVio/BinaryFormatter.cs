/*
 * Writes an object to a stream as binary XML through DataContractSerializer, and reads it back
 * from that stream when given the same type.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace IXRIRIO.GalvaVio
{
    public class BinaryFormatter
    {
        public void Serialize(Stream serializationStream, object obj)
        {
            var ser = new DataContractSerializer(obj.GetType());
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(serializationStream))
            {
                ser.WriteObject(writer, obj);
            }
        }
        public object Deserialize(Stream serializationStream, System.Type t)
        {
            // Reading restarts at offset zero, so the stream must support seeking.
            serializationStream.Position = 0;
            // The type passed here must match the runtime type used when serializing, because the
            // data contract is built from it.
            var ser = new DataContractSerializer(t);
            using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(serializationStream, XmlDictionaryReaderQuotas.Max))
            {
                return (ser.ReadObject(reader));                
            }
        }

    }
}
