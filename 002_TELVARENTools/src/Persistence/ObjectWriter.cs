/*
 * Saves an object graph to a file with BinaryFormatter; ObjectReader.read loads it back.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace TELVAREN.Tools.Persistence
{
    public class ObjectWriter
    {
        public static void write(object obj, string filename)
        {
            Stream fileStream = null;
            // FileMode.Create overwrites an existing file. The finally closes the stream even if
            // serializing throws.
            fileStream = File.Open(filename, FileMode.Create);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fileStream, obj);
            }
            finally
            {
                fileStream.Close();
            }
        }
    }
}
