/*
 * Image element contract: a picture given by path or bytes, loaded from a stream by InitImage,
 * clipped by a ShapeElement.
 */
using System;
using System.IO;

namespace ComponentLayer.Elements.Interface
{
	public interface IImageElement:ICanvasElement,IInvalidateable
	{

		string Path { get; set; }
		byte[] Data { get; set; }

		event EventHandler DataChanged;
		
		
		ShapeElement ClippingArea { get; set; }
		
		double ScaleRatio { get; set; }
		
		void InitImage(Stream stream);
		void InitImage(Stream stream, long length);


	}
}
