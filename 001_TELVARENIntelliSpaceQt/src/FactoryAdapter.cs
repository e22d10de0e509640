/*
 * Hooks the factory so each added element is first replaced by its Qt adapter, with group contents
 * adapted in place, and reports each new folder's page count to the Qt side.
 */
using System;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public class FactoryAdapter : LogicLayer.Factory
	{
		public FactoryAdapter ()
		{
		}
		
    protected override void OnAdded(ref ICanvasElement element)
    {
      if (element is IElementGroup)
      {
        DeserializationHelper.AdaptGroup(element as IElementGroup);
      }
      // A null result keeps the base hook from running.
      element = DeserializationHelper.Adapt(element);
      if (element != null)
        base.OnAdded(ref element);
    }
    
    public override IElementPageFolder NewFolder(string path)
    {
      IElementPageFolder folder = base.NewFolder(path);
      if (folder != null)
      {
        QtInterface.QSetPageNumber(folder.Count);
      }
      return folder;
    }
	}
}
