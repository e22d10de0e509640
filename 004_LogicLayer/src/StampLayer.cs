using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;

namespace LogicLayer
{
	/// <summary>
	/// This decorator inserts an image stamp
	/// </summary>
	public class StampLayer : SelectionLayerDecorator, IEnable
	{
		/// <summary>
		/// Reference to the Factory
		/// </summary>
		private IFactory InnerFactory;

		/// <summary>
		/// reference to the container
		/// </summary>
		private IContainer InnerContainer;

		/// <summary>
		/// Is this action enabled
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Whether the last down went on to the decorated layer, which then gets its moves and up.
		/// </summary>
		private bool DownPassedOn;

		/// <summary>
		/// Default Ctor
		/// </summary>
		/// <param name="selection"></param>
		/// <param name="factory"></param>
		/// <param name="container"></param>
		public StampLayer(ISelectionLayer selection, IFactory factory, IContainer container) : base(selection)
		{
			InnerFactory = factory;
			InnerContainer = container;
		}

		/// <summary>
		/// Add an image to the canvas based at the pointerDown
		/// </summary>
		/// <param name="id"></param>
		/// <param name="p"></param>
		/// <param name="source"></param>
		public override void PointerDown(int id, EVector p, object source)
		{
			// Stamping only happens when enabled and the stamp file exists; otherwise the pointer
			// falls through to the decorated selection layer.
			DownPassedOn = !(IsEnabled && Settings.Instance.StampPath != null && System.IO.File.Exists(Settings.Instance.StampPath));
			if (!DownPassedOn)
			{
				var stamp = InnerFactory.NewImage(Settings.Instance.StampPath);

				// Offsetting by half the image size puts the stamp's centre on the pointer, e.g. a
				// 100x40 stamp at (300,200) lands at (250,180).
				stamp.Transform = new ComponentLayer.Attributes.ETransform().DoTranslate(p - new EVector(stamp.Width / 2, stamp.Height / 2));//translate with regard to center of stamp

				InnerContainer.Add(stamp);
				OnActionUpdate(ActionType.Stamp, ActionState.Once, stamp);
			}
			else
			{
				base.PointerDown(id, p, source);
			}
		}

		public override void PointerMove(int id, EVector p, object source)
		{
			// While stamping, moves are swallowed so the inner layer never drags a selection that
			// was not started; without a stamp file the inner layer had the down and gets them.
			if (!IsEnabled || DownPassedOn)
				base.PointerMove(id, p, source);
		}

		public override void PointerUp(int id, EVector p, object source)
		{
			// Matches PointerMove: the inner layer only sees the up event when it also received
			// the down.
			if (!IsEnabled || DownPassedOn)
				base.PointerUp(id, p, source);
		}
	}
}
