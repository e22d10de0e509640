/*
 * Builds one grid tile for a cloud image: a gray background rectangle of the given size, a title
 * in the right half and, after LoadThumb, a thumbnail scaled to fit the left half. Setting
 * IsSelected switches the background between orange and gray and raises SelectionStateChanged, and
 * the image's FullDownloadFinished is passed on to this item's own event.
 */
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Attributes;
using System;

using SysMath = System.Math;

namespace LogicLayer
{
    public class MyCloudDialogItem : ElementGroup
    {
        public event EventHandler SelectionStateChanged;
        public event EventHandler FullDownloadFinished;

        public IImageElement Thumb { get; private set; }

        public IImageElement FullImage
        {
            get
            {
                return CloudImage.FullImage;
            }
        }

        public MyCloudImageElement CloudImage { get; set; }

        private IPolygonElement Background;

        /// <summary>
        /// IsSelected can only be set; the background color is the only record of the state.
        /// </summary>
        public bool IsSelected
        {
            set
            {
                if(value)
                {
                    Background.Fill = EColor.Orange;
                }
                else
                {
                    Background.Fill = EColor.Gray;
                }
                
                if ( SelectionStateChanged != null )
                {
                    SelectionStateChanged.Invoke(this, null);
                }
            }
        }

        public MyCloudDialogItem(IFactory factory, string title, ESize size, MyCloudImageElement cloudimage)
        {
            CloudImage = cloudimage;
            ITextElement titletxt = factory.NewText();
            titletxt.Text = title;
            titletxt.Stroke = EColor.Black;
            titletxt.PointSize = 8;
            // The title starts 20 to the right of the middle, keeping it clear of the thumbnail,
            // which is capped at half the width.
            titletxt.Transform.DoTranslate(new EVector(size.Width/2 + 20, 20));
                       
            Background = factory.NewPolygon();
            Background.AddPoint(new EVector());
            Background.AddPoint(new EVector(size.Width, 0));
            Background.AddPoint(new EVector(size.Width, size.Height));
            Background.AddPoint(new EVector(0, size.Height));
            Background.StrokeThickness = 0;
            Background.Fill = EColor.Gray;
            
            Add(Background);
            Add(titletxt);

            this.Transform.DoTranslate(0, 30);
                        
            cloudimage.FullDownloadFinished += (sender,e)=>
            {
                if ( FullDownloadFinished != null )
                {
                    FullDownloadFinished.Invoke(sender,e);
                }
            };
        }
        
        public void LoadThumb()
        {
            Thumb = CloudImage.ThumbImage;
			if ( Thumb != null )
            {
                // The thumbnail's transform is a copy of the item's transform moved by 10,10, so
                // it is placed where the item is.
                Thumb.Transform = this.Transform.Clone().DoTranslate(10,10);
                Add(Thumb);
            }
            
            // Sizing to box
            ESize boxsize = new ESize(Background.Width,Background.Height);
            float xScale = 1;
            float yScale = 1;
            
            // Example for a 210 by 120 box and a 300 by 100 thumbnail at scale 1: xScale = 105 /
            // 300 = 0.35, the height check gives (100 + 20) = 120, which is not above 120, so
            // yScale stays 1 and the scale is 0.35.
            if(Thumb.Width > boxsize.Width/2)
            {
                xScale = (float)(boxsize.Width/2/Thumb.Width);
            }
            
            if(((Thumb.Height+20)*Thumb.Transform.Scale.Y) > boxsize.Height)
            {
                yScale = (float)(boxsize.Height/((Thumb.Height+20)*Thumb.Transform.Scale.Y));
            }
            
            float scale = xScale;
            // The smaller factor wins, and a yScale of 1 means the height needs no reduction.
            if(yScale != 1 && yScale < scale)
            {
                scale = yScale;
            }
                        
            EVector center = Background.Transform.Transform(new EVector());
            // Scaling is done about the background's origin in its transformed position.
            Thumb.Transform.DoScale(scale,scale,center);
        }
    }
}
