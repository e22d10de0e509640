/*
 * Wraps one search result and creates its thumbnail and full image elements on first use through
 * the factory. The thumbnail downloads on the calling thread the first time it is read, while the
 * full image returns a loading placeholder at once and downloads on a BackgroundWorker. When that
 * download completes, the downloaded image takes the placeholder's place, gets its path set and is
 * sent as the sender of FullDownloadFinished. Any download failure swaps in an error image
 * instead.
 */
using System;
using System.IO;

using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.MyCloud;
using TELVAREN.Tools.Maths;
using System.ComponentModel;
using ComponentLayer;

using SysMath = System.Math;

namespace LogicLayer
{
    public class MyCloudImageElement : CanvasElement
    {
        public event EventHandler FullDownloadFinished;

        public CloudImageInfo ImageInfo { get; set; }

        private IImageElement _FullImage;
        /// <summary>
        /// Only the first read creates the placeholder and starts the download; later reads return
        /// whatever image is current.
        /// </summary>
        public IImageElement FullImage
        {
            get
            {
                if(_FullImage == null)
                {
                    _FullImage = InnerFactory.NewImage("loadingdummy.png");
					InitImage(ImageInfo, ref _FullImage, true);
                }
                return _FullImage;
            }
        }

        private IImageElement _ThumbImage;
        public IImageElement ThumbImage
        {
            get
            {
                if ( _ThumbImage == null )
                {
                    _ThumbImage= InnerFactory.NewImage(null);
                    InitImage(ImageInfo.Thumbnail, ref _ThumbImage, false);
                }
                if ( _ThumbImage != null )
                {
                    // Each read of the thumbnail resets its transform to this element's transform.
                    _ThumbImage.Transform = this.Transform;
                }
                return _ThumbImage;
            }
        }

        public IFactory InnerFactory { get; set; }

        public MyCloudImageElement(CloudImageInfo info, IFactory factory)
        {
            ImageInfo = info;
            InnerFactory = factory;
        }

        private void InitImage(CloudImageInfo info, ref IImageElement img, bool async)
        {
            // The size comes from text via float.Parse, which uses the current culture and throws
            // on anything that is not a number.
            img.Width = float.Parse(info.Width);
            img.Height = float.Parse(info.Height);
            
            if ( async )
            {
                BackgroundWorker bgWorker = new BackgroundWorker();
                
                bgWorker.DoWork += ( sender, e ) =>
                {
                    IImageElement target = e.Argument as IImageElement;
                    DoDownload(info, ref target);
                    e.Result = target;
                };
                
                bgWorker.RunWorkerCompleted += ( sender, e ) =>
                {
                    // When the download failed, the result is a new error image rather than the
                    // placeholder; it takes the placeholder's place as the full image.
                    IImageElement target = e.Result as IImageElement;
                    _FullImage = target;
                    target.Path = info.DownloadPath;
                    if ( FullDownloadFinished != null )
                    {
                        FullDownloadFinished.Invoke(target, null);
                    }
                };
                // The placeholder is passed as the worker argument, and DoDownload fills it in on
                // the worker thread.
                bgWorker.RunWorkerAsync(img);
            }
            else
            {
                DoDownload(info, ref img);
            }
        }

        /// <summary>
        /// The ref parameter lets the failure path put the error image in place of the caller's
        /// image.
        /// </summary>
        private void DoDownload(CloudImageInfo info, ref IImageElement img)
        {
                try
                {
                    long length = -1;
                    Stream stream = ImageDownloader.Instance.GetImageDownloadStream(info.Url, out length);
                    img.InitImage(stream, length );
                    
                    // Marks the loaded image as needing to be redrawn.
                    img.NeedsInvalidate = true;
                }
                catch ( Exception ex )
                {
                    img = InnerFactory.NewImage("errorimg.png");
                    Console.WriteLine(info.Thumbnail.Url);
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
        }
    }
}
