/*
 * Turns a CanvasElement tree into XML with XmlSerializer and back, through a file, a single static
 * string buffer, or a memory-stream round trip that yields a deep copy. Only what XmlSerializer
 * handles, public read-write fields and properties, survives any of these paths. The buffer is
 * shared by the whole process: SerializeInBuffer overwrites it and DeserializeFromBuffer reads the
 * latest text.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;
using System.IO;

namespace LogicLayer.Data.Persistence
{
    public static class XmlPersistence
    {
        public static void Serialize(string filename, CanvasElement obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CanvasElement));
            // StreamWriter creates the file or overwrites an existing one.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, obj);
            }
        }

        public static object Deserialize(string filename) {
            if (File.Exists(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CanvasElement));
                using (StreamReader reader = new StreamReader(filename))
                {
                    return serializer.Deserialize(reader);
                }
            }

            // A missing file yields null instead of an exception, so callers must check the
            // result.
            return null;
        }

        private static string Buffer = null;

        public static void SerializeInBuffer(CanvasElement obj) {
            XmlSerializer ser = new XmlSerializer(typeof(CanvasElement));
            MemoryStream memStream = new MemoryStream();
            StreamWriter swr = new StreamWriter(memStream);
            ser.Serialize(swr, obj);
            // Rewinds to the start, because after writing the position sits at the end and reading
            // would return nothing.
            memStream.Position = 0;
            using (StreamReader sR = new StreamReader(memStream))
            {
                Buffer = sR.ReadToEnd();
                swr.Close();
            }
        }

        /// <summary>
        /// Must follow SerializeInBuffer: while Buffer is still null, Encoding.GetBytes throws
        /// ArgumentNullException.
        /// </summary>
        public static object DeserializeFromBuffer() {
            XmlSerializer ser = new XmlSerializer(typeof(CanvasElement));

            //Serialize from text to memory stream
            MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(Buffer));
            memStream.Position = 0;

            using (StreamReader sReader = new StreamReader(memStream))
            {
                return ser.Deserialize(sReader);
            }
        }

        public static object CloneElement(CanvasElement obj)
        {
            XmlSerializer ser = new XmlSerializer(typeof(CanvasElement));
            //Serialize to memory stream
            MemoryStream memStream = new MemoryStream();
            StreamWriter swr = new StreamWriter(memStream);
            ser.Serialize(swr, obj);

            //Serialize from memory stream to type
            memStream.Position = 0;
            using (StreamReader sR = new StreamReader(memStream))
            {
                // The copy is built from the XML text, so it shares no object references with obj.
                object cpy = ser.Deserialize(sR);
                swr.Close();
                return cpy;
            }
        }
    }
}
