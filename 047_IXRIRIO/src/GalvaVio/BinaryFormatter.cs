using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

namespace IXRIRIO.GalvaVio
{
    public class BinaryFormatter
    {
        //
        // Serialize -  Writes the object to the specified stream in binary XML format
        //
        public void Serialize(Stream serializationStream, object obj)
        {
            // The contract comes from the runtime type, so Deserialize must be given that same
            // type.
            DataContractSerializer dSerializer = new DataContractSerializer(obj.GetType());

            // Disposing the writer flushes the binary XML into the stream; without it the output
            // could be incomplete.
            using (var writer = XmlDictionaryWriter.CreateBinaryWriter(serializationStream, null, null, false))
            {
                dSerializer.WriteObject(writer, obj);
            }
        }


        //
        // Deserialize -  Deserializes the stream and creates an object of class t
        //
        public object Deserialize(Stream serializationStream, Type t)
        {
            // need to set the stream pointer to the beginning
            serializationStream.Position = 0;

            DataContractSerializer dSerializer = new DataContractSerializer(t);

            // Max quotas lift the reader's limits on depth, string length and array size, so large
            // settings objects read back whole; the stream must have been written by Serialize.
            using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(serializationStream,XmlDictionaryReaderQuotas.Max))
            {
                return dSerializer.ReadObject(reader);
            }
        }

    }
}
