/*
 * Turns objects into protobuf byte arrays and back using protobuf-net. The generic pair handles
 * one object without framing. The other pair handles several objects in sequence, each with a
 * Base128 length prefix. The two pairs do not mix: bytes from the params overload must be read
 * with the Type[] overload, and in the same order.
 */
using System;
using System.IO;
using ProtoBuf;

namespace SOLVIZA.RemoteLink.Serialization
{
    public class ProtobufSerializer : ISerializer
    {
        public byte[] Serialize(params object[] elements)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    // Element i is tagged with field number i + 1, so the third element gets field
                    // 3, which Deserialize maps back to elementTypes[2].
                    ProtoBuf.Serializer.NonGeneric.SerializeWithLengthPrefix(ms, elements[i], PrefixStyle.Base128, 1 + i);
                }
                byte[] packageData = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(packageData, 0, packageData.Length);
                return packageData;
            }
        }

        public byte[] Serialize<T>(T instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(ms, instance);
                byte[] packageData = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(packageData, 0, packageData.Length);
                return packageData;
            }
        }

        public T Deserialize<T>(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                return ProtoBuf.Serializer.Deserialize<T>(ms);
            }
        }
        
        public object[] Deserialize(byte[] bytes, Type[] elementTypes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            { 
                int count = elementTypes.Length;
                object[] collection = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // A frame missing from the bytes leaves its slot null, because
                    // TryDeserializeWithLengthPrefix returns false instead of throwing. A field
                    // number above the type count would index past elementTypes.
                    ProtoBuf.Serializer.NonGeneric.TryDeserializeWithLengthPrefix(ms, PrefixStyle.Base128, delegate (int field) { return elementTypes[field - 1]; }, out collection[i]);
                }
                return collection;
            }
        }
    }
}
