/*
 * Turns an XML image search response into image records. Under each entry's content properties it
 * reads the title, media URL, height and width, and from the Thumbnail child the width, height and
 * media URL. Elements are matched by local name only, so XML namespaces are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LogicLayer.MyCloud;

namespace LogicLayer
{
	public class BingApi2Parser
	{
		public static List<CloudImageInfo> Parse(string xml)
		{
			try
			{
				// Any exception, such as malformed XML or an entry missing a required element
				// (First throws), discards every result and returns an empty list.
				return (from entry in XDocument.Parse(xml).Root.Elements()
						where entry.Name.LocalName == "entry"
						from content in entry.Elements()
						where content.Name.LocalName == "content"
						from item in content.Elements()
						where item.Name.LocalName == "properties"
						select new CloudImageInfo()
							{
								   Title = (item.Elements()).First(i => i.Name.LocalName == "Title").Value,
								   Url = (item.Elements()).First(i => i.Name.LocalName == "MediaUrl").Value,
								   Height = (item.Elements()).First(i => i.Name.LocalName == "Height").Value,
								   Width = (item.Elements()).First(i => i.Name.LocalName == "Width").Value,
								   Thumbnail = new CloudImageInfo()
									   {
											Width = ((from i in item.Elements()
													 where i.Name.LocalName == "Thumbnail"
													 select i).Elements()).First(i => i.Name.LocalName == "Width").Value,
											Height = ((from i in item.Elements()
													  where i.Name.LocalName == "Thumbnail"
													  select i).Elements()).First(i => i.Name.LocalName == "Height").Value,
											Url = ((from i in item.Elements()
													where i.Name.LocalName == "Thumbnail"
													select i).Elements()).First(i => i.Name.LocalName == "MediaUrl").Value
									   }
							}).ToList();
			}
			catch
			{
				return new List<CloudImageInfo>();
			}
		}

	}
}
