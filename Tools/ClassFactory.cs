/*
 * Reads one object from a BinaryFormatter file; a missing file throws, and so does an object of
 * another type.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Tools
{
    public static class ClassFactory
    {
        /// <summary>从二进制序列化文件读出对象</summary>
        public static T LoadClass<T>(string file)
        {
            using (FileStream stream = File.OpenRead(file))
                return (T)new BinaryFormatter().Deserialize(stream);
        }
    }
}
