/*
 * Contract for turning one instance, or an ordered set of objects, into bytes and back again.
 */
using System;

namespace SOLVIZA.RemoteLink
{
    namespace Serialization
    {
        public interface ISerializer
        {
            byte[] Serialize(params object[] elements);
            byte[] Serialize<T>(T instance);

            T Deserialize<T>(byte[] bytes);
            object[] Deserialize(byte[] bytes, Type[] elementTypes);
        }
    }
}
