// Part of the project's helper library DR (see Dlib.cs): objects saved to and read from XML files.
using System.IO;
using System.Xml.Serialization;

namespace DR
{
    public static class XML
    {
        public static void SerializeObject<T>(T value, string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
                new XmlSerializer(typeof(T)).Serialize(writer, value);
        }

        public static T DeSerializeObject<T>(string path)
        {
            using (StreamReader reader = new StreamReader(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
