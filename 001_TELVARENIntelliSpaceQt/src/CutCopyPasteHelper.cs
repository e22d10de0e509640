/*
 * Copies a canvas element into an element group that is serialized to a buffer or an XML file, and
 * reads such a group back as a list of elements shifted by an offset that grows with each read.
 * Each put method wraps the element in a new group, marks that group temporary when the element is
 * itself a temporary group, and resets the shared offset to 15. Each read deserializes and adapts
 * the group. It then takes either the children of a temporary inner group or the first element
 * alone, translates each one by the offset in both axes, and raises the offset by 15.
 */
using System;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.Data;
using LogicLayer.Data.Persistence;
using TELVAREN.Tools.Maths;
using System.Collections.Generic;

namespace TELVAREN.IntelliSpace.Qt
{
    public class CutCopyPasteHelper
    {
        /// <summary>
        /// Offset used in both axes by the next read, shared by the buffer path and the file path.
        /// After a put it is 15, so reads that follow shift their elements by 15, then 30, then 45.
        /// </summary>
        private static int delta = 0;

        public static void PutElementInBuffer(ICanvasElement ele)
        {
            ElementGroup group = new ElementGroup();

            // A temporary group is added as a single child, and the wrapper takes on its flag,
            // because the readers test that flag to decide whether to unpack the group's children
            // instead of returning the group itself.
            if (ele is ElementGroup && (ele as ElementGroup).IsTemporary)
            {
                group.IsTemporary = true;
                group.Add(ele, true);
            }
            else
            {
                group.Add(ele);
            }

            XmlPersistence.SerializeInBuffer(group);

            delta = 15;
        }

        public static List<ICanvasElement> PickElementsFromBuffer()
        {
            List<ICanvasElement> list = new List<ICanvasElement>();

            try
            {
                ElementGroup group = XmlPersistence.DeserializeFromBuffer() as ElementGroup;
                DeserializationHelper.AdaptGroup(group);

                // Only a temporary wrapper whose first child is a group is unpacked. Any other
                // group yields exactly one element, its first child.
                if (group.IsTemporary && group[0] is ElementGroup)
                {
                    foreach (ICanvasElement e in ((ElementGroup)group[0]).Children)
                    {
                        e.Transform.DoTranslate(new EVector(delta, delta));
                        list.Add(e);
                    }
                }
                else
                {
                    ICanvasElement ce = group[0];
                    ce.Transform.DoTranslate(new EVector(delta, delta));
                    list.Add(ce);
                }
                // The offset grows only after deserializing and translating succeed, so a failed
                // read leaves it unchanged.
                delta += 15;
            }
            catch
            {
                // Any exception ends up here, including one from a result that is not an element
                // group. The list is returned as it stands at that point, often empty.
                Console.WriteLine("Null was Stroed in Buffer");
            }
            return list;
        }

        public static void PutElementInXml(ICanvasElement ele, String fileName)
        {
            ElementGroup group = new ElementGroup();

            if (ele is ElementGroup && (ele as ElementGroup).IsTemporary)
            {
                group.IsTemporary = true;
                group.Add(ele, true);
            }
            else
            {
                group.Add(ele);
            }

            XmlPersistence.Serialize(fileName, group);

            delta = 15;
        }

        public static List<ICanvasElement> GetElementsFromXml(String fileName)
        {
            List<ICanvasElement> list = new List<ICanvasElement>();

            try
            {
                ElementGroup group = XmlPersistence.Deserialize(fileName) as ElementGroup;
                DeserializationHelper.AdaptGroup(group);

                if (group.IsTemporary && group[0] is ElementGroup)
                {
                    foreach (ICanvasElement e in ((ElementGroup)group[0]).Children)
                    {
                        e.Transform.DoTranslate(new EVector(delta, delta));
                        list.Add(e);
                    }
                }
                else
                {
                    ICanvasElement ce = group[0];
                    ce.Transform.DoTranslate(new EVector(delta, delta));
                    list.Add(ce);
                }

                delta += 15;
            }
            catch (Exception e)
            {
                // The error is printed, and the list is returned with whatever elements were added
                // before the failure.
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }

            return list;
        }
    }
}
