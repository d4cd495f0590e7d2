// Stand-in for the object serializer library (namespace Polenter.Serialization): an object graph to bytes
// and back, with the runtime's binary formatter. The types serialized must be [Serializable].
// Also declares the namespace CloudSerializer, which the game imports from the cloud save library.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Polenter.Serialization
{
    public static class Serializer
    {
        public static byte[] Serialize(object data)
        {
            MemoryStream ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, data);
            return ms.ToArray();
        }

        public static T Deserialize<T>(byte[] data)
        {
            return (T)new BinaryFormatter().Deserialize(new MemoryStream(data));
        }
    }
}

namespace CloudSerializer
{
    // The game only imports this namespace and uses nothing in it; a namespace exists only with a type in it.
    internal static class NamespaceMarker
    {
    }
}
