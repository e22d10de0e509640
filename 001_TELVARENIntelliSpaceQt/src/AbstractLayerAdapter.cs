/*
 * Relays pointer events from the Qt interface singleton to an ISelectionLayer, turning Down, Move
 * and Up into the matching selection calls. It also re-raises the selection layer's ActionUpdate
 * as its own Update event. The pressed state lives in the selection layer, and handling can be
 * paused.
 */
using ComponentLayer;
using LogicLayer;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;

namespace TELVAREN.IntelliSpace.Qt
{
	/// <summary>
	/// Forwards pointer input from the Qt interface to the selection layer.
	/// </summary>
	public class AbstractLayerAdapter : IActionLayer
	{
		protected bool IsPointerPaused;

		public AbstractLayerAdapter(ISelectionLayer selection)
		{
			this.Selection = selection;

			QtInterface.Instance.PointerUpdate += HandleQtInterfaceInstancePointerUpdate;
		}

		protected void HandleQtInterfaceInstancePointerUpdate(object source, PointerEventArgs e)
		{
			if (e != null && e.Position != null)
				System.Console.WriteLine("abstractlayeradapter pointerup: " + e.Position.X.ToString() + " " + e.Position.Y.ToString());
			try
			{
				// Paused or incomplete events are dropped after logging, and any other PointerType
				// value matches no case and is ignored.
				if (IsPointerPaused || e == null || e.Position == null) return;
				switch ((PointerType)e.Type)
				{
					case PointerType.Down:
						this.IsDown = true;
						Selection.PointerDown(e.Id, e.Position.Clone, this);
					
						break;
					case PointerType.Move:

						Selection.PointerMove(e.Id, e.Position.Clone, this);
					
						break;
					case PointerType.Up:
						this.IsDown = false;
						Selection.PointerUp(e.Id, e.Position.Clone, this);
					
						break;
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions from the selection layer are logged and swallowed, so they do not
				// reach whatever raised PointerUpdate.
				System.Console.WriteLine(ex.Message + " " + ex.StackTrace);
			}
		}

		#region "selection and selectionactions"
		public event ActionUpdateEventHandler Update;

		private ISelectionLayer _Selection;
		public ISelectionLayer Selection
		{
			get
			{
				return _Selection;
			}
			set
			{
				// Unhooking the old layer first stops its updates from still reaching Update; the
				// new value must not be null, because the next line dereferences it to subscribe.
				if (_Selection != null)
					Selection.ActionUpdate -= OnSelectionActionUpdate;

				_Selection = value;
				Selection.ActionUpdate += OnSelectionActionUpdate;
			}
		}

		private bool IsDown
		{
			get { return Selection.IsDown; }
			set { Selection.IsDown = value; }
		}

		protected void OnSelectionActionUpdate(object sender, ActionUpdateEventArgs args)
		{
			if (Update != null)
				Update(sender, args);
		}
		#endregion

		public void PausePointer(bool paused)
		{
			IsPointerPaused = paused;
		}
	}
}
