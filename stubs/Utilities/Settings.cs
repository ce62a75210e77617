/*
 * Stand-in for Utilities.Settings<T> (the library is not served here), written from its callers:
 * a settings class derived from it is saved to and loaded from an XML file (XmlSerializer, so its
 * public fields and properties are what is kept).
 */
using System.IO;
using System.Xml.Serialization;

namespace Utilities
{
    public class Settings<T> where T : Settings<T>
    {
        public void Save(string path)
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                new XmlSerializer(typeof(T)).Serialize(stream, this);
        }

        public static T Load(string path, FileAccess access)
        {
            using (var stream = new FileStream(path, FileMode.Open, access))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
