using System;
using System.IO;
using System.Xml.Serialization;

namespace Brarorio.LM.Core.Common
{
    public static class SerializationHelper
    {
        /// <summary>
        /// Reads the file as XML into a new object of the given type. A file that is not XML, or
        /// whose root element is not the type's, throws InvalidOperationException.
        /// </summary>
        public static object DeserializeXmlFromFile(string fileName, Type type)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                return new XmlSerializer(type).Deserialize(fs);
            }
        }
    }
}
