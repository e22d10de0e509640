/*
 * Loads one object graph from a file with BinaryFormatter and returns it as object for the caller
 * to cast. The file is opened read-only, and the finally closes it even when deserializing throws.
 * Any exception, including a missing file, reaches the caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace TELVAREN.Tools.Persistence
{
    public class ObjectReader
    {
        public static object read(string filename)
        {
            Stream fileStream = null;
            try
            {
                fileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                BinaryFormatter formatter = new BinaryFormatter();
                return formatter.Deserialize(fileStream);
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
    }
}
