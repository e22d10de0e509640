/*
 * Builds one shared chain of canvas input layers, each new layer wrapping the previous one around
 * a base selection decoration, and switches which drawing tool in that chain is active. The
 * private constructor stacks the selection, lasso, manipulation, indicator, context-menu, trash
 * and cloud layers first, then the tool layers, then a project layer. Each tool layer is also kept
 * in a field so Enable can flip its IsEnabled flag. Enable deselects and switches tools off,
 * records the new ActionType and then enables one layer configured from its args. Menu actions,
 * ClearAll and Redraw report their results through OnSelectionActionUpdate.
 */
using System;
using ComponentLayer;
using LogicLayer;
using LogicLayer.ActionLayer;
using LogicLayer.Data;
using LogicLayer.Elements;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

namespace TELVAREN.IntelliSpace.Qt
{
	public class LayerFacade : AbstractLayerAdapter
	{
		private static LayerFacade _Instance;

		public static LayerFacade Instance
		{
			get
			{
				// The first access runs the private constructor, which builds the whole layer
				// chain once.
				if(_Instance == null) {
					_Instance = new LayerFacade();
				}
				return _Instance;
			}
		}


////////////////////////////////////////////////////////////////////////////////////////////////

		RulerLayer Ruler;
		CompassLayer Compass;
		ProtractorLayer Protractor;

		/// <summary>
		/// These fields hold the same objects that are placed in the Selection chain, so toggling
		/// IsEnabled on them changes the live chain.
		/// </summary>
		StrokeLayer Stroke;
		ShapeLayer Shape;
		ArrowLayer Arrow;
		EraserLayer Eraser;
		FillBucketLayer Fill;
		TextEditLayer TextEdit;
		InkRecognitionLayer InkReco;
		ShapeRecognitionLayer ShapeReco;
		CurtainLayer Curtain;
		StampLayer Stamp;

		public event EventHandler ActionTypeChanged;
		/// <summary>
		/// Enable sets this, but the public setter lets other code change it without raising
		/// ActionTypeChanged.
		/// </summary>
		public ActionType CurrentActionType
		{
			get;
			set;
		}


		private bool _TrackChildren;
		public bool TrackChildren
		{
			get
			{
				return _TrackChildren;
			}
			set
			{
				// Only the stroke and shape layers receive this flag.
				Stroke.TrackChildren = value;
				Shape.TrackChildren = value;
				_TrackChildren = value;
			}
		}

////////////////////////////////////////////////////////////////////////////////////////////////
		private  LayerFacade() : base(new SelectionLayerDecorationBase())
		{
			FactoryAdapter factory = new FactoryAdapter();

			// Each assignment wraps the current Selection, so this order fixes the nesting: a
			// layer created later encloses every layer created before it.
			Selection = new DirectSelectionLayer(Selection, ProjectAdapter.Instance);
			Selection = new LassoLayer(Selection, ProjectAdapter.Instance, factory, ProjectAdapter.Instance);
			Selection = new ManipulationLayer(Selection, factory, ProjectAdapter.Instance);
			Selection = new SelectionIndicatorLayer(Selection, factory, ProjectAdapter.Instance);
			Selection = new ContextMenuLayer(Selection, CreateMenus());
			Selection = new TrashbinLayer(Selection, new TrashWidgetAdapter(80, 80, WidgetType.Trash));
			MyCloudDialogAdapter dialog = new MyCloudDialogAdapter();
			Selection = new MyCloudLayer(Selection, new TrashWidgetAdapter(80, 80, WidgetType.Cloud), ProjectAdapter.Instance, dialog);

			// From here on, each tool layer is stored in its field before it becomes the new
			// Selection.
			Stroke = new StrokeLayer(Selection, ProjectAdapter.Instance, ProjectAdapter.Instance);
			Selection = Stroke;

			InkReco = new InkRecognitionLayer(Selection, ProjectAdapter.Instance, ProjectAdapter.Instance);
			Selection = InkReco;

			ShapeReco = new ShapeRecognitionLayer(Selection, ProjectAdapter.Instance, ProjectAdapter.Instance);
			Selection = ShapeReco;

			Eraser = new EraserLayer(Selection, ProjectAdapter.Instance, factory, ProjectAdapter.Instance);
			Selection = Eraser;
			
			Stamp = new StampLayer(Selection, ProjectAdapter.Instance, ProjectAdapter.Instance);
			Selection = Stamp;

			Fill = new FillBucketLayer(Selection, ProjectAdapter.Instance);
			Selection = Fill;

			TextEdit = new TextEditLayer(Selection, new TextEditHelper(), ProjectAdapter.Instance);
			Selection = TextEdit;

			Ruler = new RulerLayer(Selection, factory, new RulerUnitDialogHelper(), ProjectAdapter.Instance);
			Selection = Ruler;

			Compass = new CompassLayer(Selection, factory, ProjectAdapter.Instance);
			Selection = Compass;

			Protractor = new ProtractorLayer(Selection, factory, ProjectAdapter.Instance);
			Selection = Protractor;

			Curtain = new CurtainLayer(Selection, factory, ProjectAdapter.Instance);
			Selection = Curtain;

			Shape = new ShapeLayer(Selection, ProjectAdapter.Instance);
			Selection = Shape;

			Arrow = new ArrowLayer(Selection, factory, ProjectAdapter.Instance);
			Selection = Arrow;

			// The project layer is the outermost wrapper and has no field of its own.
			Selection = new ProjectLayer(Selection, ProjectAdapter.Instance);
		}
////////////////////////////////////////////////////////////////////////////////////////////////
		public void Enable(ActionType type, object args)
		{
			// DisableAll does not touch Ruler, Compass, Protractor or Curtain, so those stay
			// enabled after a later Enable call until something else turns them off.
			DisableAll();

			if(CurrentActionType != type && ActionTypeChanged != null) {
				CurrentActionType = type;
				ActionTypeChanged(this, null);
			}
			CurrentActionType = type;

			switch (type) {
				case ActionType.Shape:
				// A ShapeType or a boxed int is accepted; any other args leave the previous
				// Shape.Type in place.
				if(args != null && (args is ShapeType || args is int)) {
					Shape.Type = ((ShapeType)args);
					}

					Shape.IsEnabled = true;

					break;
				case ActionType.Arrow:

				if (args is ArrowArgsHelper)
				{
					ArrowArgsHelper arrowArgs = args as ArrowArgsHelper;
					Arrow.Ends = arrowArgs.Ends;
					Arrow.Type = arrowArgs.Type;
				}

				Arrow.IsEnabled = true;

				break;

				// Enable(Ruler) raises ActionTypeChanged and turns the ruler on. The nested
				// Enable(All) then runs DisableAll twice, raises the event again and leaves
				// CurrentActionType as All, while the ruler stays on.
				case ActionType.Ruler:
				Ruler.IsEnabled = true;
				Enable(ActionType.All);
				break;

				case ActionType.Compass:
				Compass.IsEnabled = true;
				Enable(ActionType.All);
				break;

				case ActionType.Protractor:
				Protractor.IsEnabled = true;
				Enable(ActionType.All);
				break;
				
				case ActionType.ImageStamp:
				Stamp.IsEnabled = true;
				break;

				case ActionType.Stroke:
				// Plain strokes auto-group; the two recognition modes below turn this off.
				Stroke.IsAutoGrouping = true;
				Stroke.IsEnabled = true;
				break;

				case ActionType.All:
				DisableAll();
				break;

				case ActionType.Eraser:
				// The erase mode changes only when args is an EraseMode; otherwise the previous
				// mode is kept.
				if(args != null && args is EraseMode) Eraser.Mode = ((EraseMode)args);
				Eraser.IsEnabled = true;
				break;

				case ActionType.FillBucket:
				Fill.IsEnabled = true;
				break;

				case ActionType.TextEdit:
				TextEdit.IsEnabled = true;
				break;

				case ActionType.InkRecognition:
				Stroke.IsAutoGrouping = false;
				InkReco.IsEnabled = true;
				break;

				case ActionType.ShapeRecognition:
				Stroke.IsAutoGrouping = false;
				ShapeReco.IsEnabled = true;
				break;

				// For these types the method only deselects, disables the tools and records the
				// type.
				case ActionType.ZoomIn:
				case ActionType.ZoomOut:
				case ActionType.Scroll:
				case ActionType.Reset:
				case ActionType.SelectAll:
				case ActionType.None:
				break;

				case ActionType.Curtain:
				Curtain.IsEnabled = true;
				break;
			}
		}
////////////////////////////////////////////////////////////////////////////////////////////////
		public void Enable(ActionType type)
		{
			Enable(type, null);
		}


		private void DisableAll()
		{
			Deselect();

			Stroke.IsEnabled = false;

			Shape.IsEnabled = false;
			Eraser.IsEnabled = false;
			Arrow.IsEnabled = false;
			Fill.IsEnabled = false;
			TextEdit.IsEnabled = false;
			InkReco.IsEnabled = false;
			ShapeReco.IsEnabled = false;
			Stamp.IsEnabled = false;
		}

		public void TriggerStart()
		{
			OnSelectionActionUpdate(this, new ActionUpdateEventArgs(ActionType.Start, ActionState.Started));
		}

		public void ClearAll()
		{
			// Every element on the current page except page elements is marked deleted, and the
			// result is then reported as an eraser deletion.
			ProjectAdapter.Instance.CurrentPage.Execute(delegate(ICanvasElement args) {
				if (!(args is IElementPage))
				{
					args.MarkedDeleted = true;
                }
            });

			OnSelectionActionUpdate(this, new ActionUpdateEventArgs(ActionType.Eraser, ActionState.Deleted));
		}

		public void Redraw()
		{
			// Flags every ElementAdapter on both the top canvas and the current page as changed,
			// then reports a DebugRedraw completion.
			ProjectAdapter.Instance.TopCanvas.Execute(delegate(ICanvasElement args) {
				if(args is ElementAdapter)
					(args as ElementAdapter).HasChanged = true;
			});

			ProjectAdapter.Instance.CurrentPage.Execute(delegate(ICanvasElement args) {
				if(args is ElementAdapter)
					(args as ElementAdapter).HasChanged = true;
			});

			OnSelectionActionUpdate(this, new ActionUpdateEventArgs(ActionType.DebugRedraw, ActionState.Completed));
		}


		public void Deselect()
		{
			Selection.Deselect();
		}

		/// <summary>
		/// Builds the context menu tree. Each editing menu forwards its Update with itself as
		/// sender and then clears the selection. The recognise menu gets no Update handler and is
		/// added only when MainClass.IsEmbedded is false.
		/// </summary>
		private IMenuElement CreateMenus()
		{
			MenuAdapter rootMenu = new MenuAdapter(new RootMenu());

			DeleteMenu deleteMenu = new DeleteMenu(ProjectAdapter.Instance);
			deleteMenu.Update += delegate(object sender, ActionUpdateEventArgs args) {
				OnSelectionActionUpdate(deleteMenu, args);
				Deselect();
			};

			CutMenu cutMenu = new CutMenu(ProjectAdapter.Instance);
			cutMenu.Update += delegate(object sender, ActionUpdateEventArgs args) {
				OnSelectionActionUpdate(cutMenu, args);
				Deselect();
			};

			CopyHereMenu copyHereMenu = new CopyHereMenu(ProjectAdapter.Instance);
			copyHereMenu.Update += delegate(object sender, ActionUpdateEventArgs args) {
				OnSelectionActionUpdate(copyHereMenu, args);
				Deselect();
			};

			CopyPasteMenu copyPasteMenu = new CopyPasteMenu(ProjectAdapter.Instance);
			copyPasteMenu.Update += delegate(object sender, ActionUpdateEventArgs args) {
				OnSelectionActionUpdate(copyPasteMenu, args);
				Deselect();
			};

			CopyToNewPage copyToNewPageMenu = new CopyToNewPage(ProjectAdapter.Instance);
			copyToNewPageMenu.Update += delegate(object sender, ActionUpdateEventArgs args) {
				OnSelectionActionUpdate(copyToNewPageMenu, args);
				Deselect();
			};

			GroupMenu groupMenu = new GroupMenu(ProjectAdapter.Instance);
			groupMenu.Update += delegate(object sender, ActionUpdateEventArgs args) {
				OnSelectionActionUpdate(groupMenu, args);
				Deselect();
			};

			RecogniseMenu recognise = new RecogniseMenu(ProjectAdapter.Instance);

			rootMenu.Add(deleteMenu);
			rootMenu.Add(copyPasteMenu);
			rootMenu.Add(cutMenu);
			rootMenu.Add(copyHereMenu);
			rootMenu.Add(copyToNewPageMenu);
			rootMenu.Add(groupMenu);
			if (!MainClass.IsEmbedded)
			{
				rootMenu.Add(recognise);
			}

			return rootMenu;
		}



	}
}
