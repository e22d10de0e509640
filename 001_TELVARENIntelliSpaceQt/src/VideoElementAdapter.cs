using System;
using LogicLayer;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;

namespace TELVAREN.IntelliSpace.Qt
{
    /// <summary>
    /// Adapter for the video element. Builds up the complete video element from
    /// three elements: an orange area, a play button (with handler for the button)
    /// and the name of the video.
    /// </summary>
    public class VideoElementAdapter : ElementAdapter, IVideoElement, ISerializableElement
    {
        /// <summary>
        /// Group which contains all other elements which belong to the video adapter.
        /// </summary>
        public IElementGroup Content;

        /// <summary>
        /// The video element
        /// </summary>
        VideoElement InnerVideoElement;

        /// <summary>
        /// Gets or sets the video file.
        /// </summary>
        /// <value>The video file.</value>
        public string VideoFile
        {
            get
            {
                return InnerVideoElement.VideoFile;
            }
            set
            {
                InnerVideoElement.VideoFile = value;
            }
        }

        /// <summary>
        /// The play button which starts the video.
        /// </summary>
        public ImageAdapter PlayIcon;

        /// <summary>
        /// The frame which indicates where to click on to start the video.
        /// </summary>
        ShapeAdapter Frame;

        /// <summary>
        /// The video name label.
        /// </summary>
        TextElementAdapter VideoNameLabel;

        /// <summary>
        /// Initializes a new instance of the <see cref="TELVAREN.IntelliSpace.Qt.VideoElementAdapter"/> class.
        /// </summary>
        /// <param name="videoelement">Video element to wrap.</param>
        public VideoElementAdapter(VideoElement videoelement)
            : base(videoelement)
        {
            // The wrapped element is kept so that VideoFile and SerializableType read and write
            // through to it rather than to a copy.
            InnerVideoElement = videoelement;
            Content = new ElementGroup();

            VideoNameLabel = new TextElementAdapter();
            VideoNameLabel.Text = System.IO.Path.GetFileNameWithoutExtension(videoelement.VideoFile);
            VideoNameLabel.PointSize = 22;
            VideoNameLabel.Stroke = EColor.Black;

            Frame = new ShapeAdapter();
            Frame.AddPoint(new EVector(0, 0));
            Frame.AddPoint(new EVector(160, 0));
            Frame.AddPoint(new EVector(160, 120));
            Frame.AddPoint(new EVector(0, 120));
            Frame.Fill = EColor.Orange;
            Frame.Stroke = EColor.Orange;

            PlayIcon = new ImageAdapter("res/play.png", false);
            PlayIcon.RedrawBuffer = true;
            // Centres the play icon horizontally in the 160-wide frame and vertically at 90, which
            // is the middle of the frame after its 30-unit downward shift (30 + 120 / 2).
            EVector pos = new EVector(80 - PlayIcon.Width / 2, 90 - PlayIcon.Height / 2);
            PlayIcon.Transform.DoTranslate(pos);
            pos = new EVector(0, 30);
            // Moves the frame down by 30 to leave room above it for the name label at the group's
            // origin.
            Frame.Transform.DoTranslate(pos);

            Content.Add(Frame);
            Content.Add(PlayIcon);
            Content.Add(VideoNameLabel);

            // The size is taken once from the assembled group, so later changes to the label text
            // do not resize the adapter.
            Width = Content.Width;
            Height = Content.Height;
        }

        public override void Invalidate()
        {
            // Invalidate can run from the base constructor before Content is assigned, so it
            // returns early in that case.
            if (Content == null) return;

            base.Invalidate();
            // Every child draws into this adapter's buffer, and DoNotResetBuffer stops each one
            // from replacing that shared buffer with its own.
            Content.Execute((args)=>
			{
				if (args is ElementAdapter)
				{
					(args as ElementAdapter).DoNotResetBuffer = true;
					(args as ElementAdapter).Buffer = this.Buffer;
					(args as ElementAdapter).Invalidate();
				}
			});
        }

        /// <summary>
        /// Gets the type of the serializable.
        /// </summary>
        /// <value>The type of the serializable.</value>
        public ComponentLayer.Elements.Interface.CanvasElement SerializableType
        {
            get
            {
                return InnerVideoElement;
            }
        }

        /// <summary>
        /// Handles a click on the video element.
        /// </summary>
        /// <param name="pos">Position of the event</param>
        public void Clicked(EVector pos)
        {
            // The icon's transform is only relative to the group, so for the hit test it is
            // temporarily composed with the adapter's transform and then restored.
            ETransform transform = PlayIcon.Transform.Clone();
            PlayIcon.Transform = Transform.Clone();
            PlayIcon.Transform.DoTranslateInTrans(transform.Translation);
            if (PlayIcon.HitTest(pos))
            {
                // The path is passed as a "file:" URI, so VideoFile is expected to be an absolute
                // local path.
                QtInterface.Instance.ShowVideo("file:" + VideoFile);
            }
            PlayIcon.Transform = transform;
        }
    }
}
