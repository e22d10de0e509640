/*
 * Connects the cloud image dialog to the canvas. A search runs on a background worker and hands
 * its results to the dialog as three column strings. A picked image is loaded, offset diagonally
 * by TranslateImage and added to the project. Local files load at once on the calling thread,
 * while remote URLs are downloaded on a worker and added in its completion handler. ImageCount is
 * shared by both paths and sets each new image's offset.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using LogicLayer.MyCloud;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace TELVAREN.IntelliSpace.Qt
{
	public class MyCloudDialogAdapter : MyCloudDialog
	{
		private bool IsSearching;
		/// <summary>
		/// Number of images placed since the last search or wrap, used to compute the diagonal
		/// offset in TranslateImage.
		/// </summary>
		private int ImageCount;
		
		public MyCloudDialogAdapter () : base(new FactoryAdapter())
		{
			QtInterface.Instance.CloudSearchRequested+= (object source, string text) => {
				PerformSearch(text);
			};
			
			QtInterface.Instance.CloudImagePicked+= (object source, string fileUrl) => {
				// Set by the download call and passed on to InitImage.
				long length = 0;
				Uri url = new Uri (fileUrl);
				BackgroundWorker bw = new BackgroundWorker ();
					
				bw.DoWork+= delegate(object sender, System.ComponentModel.DoWorkEventArgs e) {
					Stream stream = null;
					
					try
					{
						// The stream is loaded on the worker thread; on failure it stays null and
						// no image is added.
						if (url.IsFile)
						{
							stream = ImageElement.MakeFileStream(fileUrl);
						}
						else
						{
							stream = ImageDownloader.Instance.GetImageDownloadStream(fileUrl, out length);
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.Message);
						Console.WriteLine (ex.StackTrace);
					}
					
					e.Result = stream;
				};
					
				bw.RunWorkerCompleted+= delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
					Stream stream = e.Result as Stream;
					if (stream == null) {
						QtInterface.Instance.LoadingCloudImageFinished(fileUrl);
						return;
					}
					ImageElement img = new ImageElement ();
					bool isDocument = false;
					
					// An extension containing cnp marks the stream as a document rather than a
					// plain image.
					if (Path.GetExtension(fileUrl).Contains("cnp"))
					{
						isDocument = true;
					}
					
					img.InitImage(stream, length, isDocument);
					TranslateImage(img);
					ProjectAdapter.Instance.Add(new ImageAdapter(img));
					// HACK for force redraw
					LayerFacade.Instance.TriggerStart ();
					QtInterface.Instance.LoadingCloudImageFinished(fileUrl);
					
					ImageCount++;
				};
				
				// Local files load synchronously here, so the worker built above runs only for
				// remote URLs.
				if (url.IsFile)
				{
					try
					{
						ImageElement element = new ImageElement(fileUrl);
						TranslateImage(element);
						ProjectAdapter.Instance.Add(new ImageAdapter(element));
						// HACK for force redraw
						LayerFacade.Instance.TriggerStart ();
						ImageCount++;
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.Message);
						Console.WriteLine (ex.StackTrace);
					}
				}
				else
				{
					bw.RunWorkerAsync ();
				}
			};
			
		}
		
		void TranslateImage (IImageElement img)
		{
			// Each image is shifted 50 pixels further down and right. With ImageCount 3, x is 200
			// and the image moves to (200, 200).
			int x = 50 + ImageCount * 50;
			
			// When an image comes within 300 pixels of the screen's width or height, the count
			// resets. That image keeps its offset, and the following ones start near the corner
			// again.
			if (x + 300 > QtInterface.Instance.GetScreenSize().Width ||
				x + 300 > QtInterface.Instance.GetScreenSize().Height)
			{
				ImageCount = 0;
			}
			
			img.Transform.DoTranslate(x, x);
		}
		
		public override void Open ()
		{
			QtInterface.Instance.ShowCloudDialog("");
		}
		
		public override void PerformSearch (string keyword)
		{
			// A search started while another is running is ignored. IsSearching is cleared in the
			// completion handler.
			if (!IsSearching)
			{
				ImageCount = 0;
				IsSearching = true;
				QtInterface.Instance.ShowCloudDialog(keyword);
				
				BackgroundWorker bw = new BackgroundWorker ();
				
				bw.DoWork+= delegate(object sender, System.ComponentModel.DoWorkEventArgs e)
				{
					List<CloudImageInfo> results = EinsApi.Instance.SearchImages(keyword);
					
					if (results != null)
					{
						List<string> list = new List<string> ();
						
						// Splits the results into three columns, each holding thumbnail;url pairs
						// joined by ';'. Result j goes into column j % 3, so 10 results give 4, 3
						// and 3, and a single result fills the first column.
						for (int i = 0; i < 3; i ++)
						{
							list.Add("");
							for (int j = i; j < results.Count; j += 3)
							{
								string divider = ";";
								if (list[i] == "")
									divider = "";
								
								list[i] += divider + 
									results[j].Thumbnail.Url + ";" + 
									results[j].Url;
							}
						}
						
						e.Result = list;
					}
				};
				
				bw.RunWorkerCompleted+= delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
				{
					IsSearching = false;
					
					// A null result list from the search leaves e.Result unset, so nothing is
					// loaded.
					if (e.Result != null)
					{
						List<string> list = e.Result as List<string>;
						
						if (list.Count > 2)
						{
							QtInterface.Instance.CloudDialogLoadImages(list[0], list[1], list[2]);
						}
					}
				};
				
				bw.RunWorkerAsync ();
			}
		}
	}
}
