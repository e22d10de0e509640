using System;
using System.Threading;
using System.IO;
using System.Diagnostics;

using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

using TELVAREN.Tools.Maths;

using LogicLayer;
using LogicLayer.Data;

namespace TELVAREN.IntelliSpace.Qt
{
	public class ButtonClickedManager
	{
		#region Fields

		private bool IsMarker;

		private EraseMode LastEraseMode;

		private ActionType LastShapeAction = ActionType.ShapeRecognition;

		private ShapeType LastShapeType;
        
		private ArrowEnds LastArrowEnds;
        
		private LineType LastLineType;

		private ActionType LastAction = ActionType.Pen;

		private ActionType LastActionBeforeDesktop = ActionType.Pen;

		private IElementPage LastPage;

		private EColor LastColor;

		private bool IsDesktop;

		private bool IsActiveWidget;

		private bool IsRecording;

		private bool DeletePageWarning;

		private ScreenshotHelper Screenshot;

		private UpdateDrawConnector Updater;

		private ActionType LastTextAction = MainClass.IsEmbedded ? ActionType.KeyboardText : ActionType.TextReco;

		#endregion

		#region Constructor

		public ButtonClickedManager(UpdateDrawConnector updater)
		{
			Updater = updater;
		}

		#endregion

		/// <summary>
		/// Methode containing all gui->button->click eventhandlers
		/// </summary>
		public void Start()
		{
			var firstSelection = true;

			Screenshot = new ScreenshotHelper();
			Screenshot.ScreenshotFinished += (sender, e) => {
				if (e.SelectedElement != null) {
					if (IsActiveWidget) {
						if (LastPage != null) {
							LastPage.Add(e.SelectedElement);
						}

						if (LastAction != ActionType.Pen && LastAction != ActionType.Eraser) {
							QtInterface.QSetCanvasVisible(false);
						}
						LayerFacade.Instance.Enable(LastAction);
					} else {
						if (IsDesktop) {
							QtInterface.Instance.ToCanvas();
							ToCanvas();
						}
						e.SelectedElement.Transform.DoTranslate(new EVector(20, 20));
						ProjectAdapter.Instance.Add(e.SelectedElement);
						QtInterface.QSelectButton((int)ButtonType.Cursor);
					}
				}
			};


			QtInterface.Instance.StampPicked += (object sender, string path) => {
                Settings.Instance.StampPath = path;
            };
			QtInterface.Instance.PageSelected += (object source, IndexSelectedEventArgs args) => {
				ProjectAdapter.Instance.Folder.SelectPage(args.Index);

				if (!firstSelection) {
					LayerFacade.Instance.Deselect();
					LayerFacade.Instance.Redraw();
				} else {
					firstSelection = false;
				}
			};
			QtInterface.Instance.ColorChanged += (object source, EColor newColor) => {
				Settings.Instance.Stroke = newColor.Clone;
				Settings.Instance.Fill = newColor.Clone;
				ActivatePen();
			};
			QtInterface.Instance.CloudImagePicked += (a, b) => {
				QtInterface.QSelectButton((int)ButtonType.Cursor);
			};
			QtInterface.Instance.DialogClosed += (object source, DialogClosedEventArgs args) => {
				if (DeletePageWarning) {
					DeletePageWarning = false;
					if (args.Accepted == AcceptedType.Ok) {
						if (ProjectAdapter.Instance.Folder.Count == 1) {
							Updater.Clear();
						}
						ProjectAdapter.Instance.Folder.CurrentPage.Close();
						QtInterface.Instance.RemoveLastPage();
					}
				} else if (args.Dialog == DialogType.SaveBeforeExitDialog) {
					if (MainClass.IsEmbedded) {
						if (args.Accepted == AcceptedType.Ok) {
							Exit();
						}
					} else {
						if (args.Accepted == AcceptedType.Ok) {
							ProjectAdapter.Instance.Save();
						}
						Exit();
					}
				}
			};
			QtInterface.Instance.ButtonClickedUpdate += (object source, ButtonClickedEventArgs args) => {
				switch (args.Type) {
					case ButtonType.Extras:
						LastAction = ActionType.AppearanceMenu;
						break;
					case ButtonType.Keyboard:
						KeyboardHelper.ExecuteKeyBoard();
						break;
					case ButtonType.BlankBackground:
						ProjectAdapter.Instance.CurrentPage.BackGroundStyle = PageBackgroundStyle.Blank;
						LayerFacade.Instance.Redraw();
						break;
					case ButtonType.LineBackground:
						ProjectAdapter.Instance.CurrentPage.BackGroundStyle = PageBackgroundStyle.Ruled;
						LayerFacade.Instance.Redraw();
						break;
					case ButtonType.GridBackground:
						ProjectAdapter.Instance.CurrentPage.BackGroundStyle = PageBackgroundStyle.Gridded;
						LayerFacade.Instance.Redraw();
						break;
					case ButtonType.Trash:
						if (LayerFacade.Instance.Selection.SelectedElement != null) {
							LayerFacade.Instance.Selection.SelectedElement.MarkedDeleted = true;
							LayerFacade.Instance.Deselect();
							LayerFacade.Instance.Redraw();
						}
						break;
					case ButtonType.EyeSIGHT:
						#if MONO
						EyeSIGHT.Instance.Play(640, 480);
						#endif
						break;
					case ButtonType.EyeSIGHTClose:
						#if MONO
						EyeSIGHT.Instance.Stop();
						#endif
						break;
					case ButtonType.EyeSIGHTPause:
						#if MONO
						EyeSIGHT.Instance.Pause();
						#endif
						break;
					case ButtonType.EyeSIGHTPlay:
						#if MONO
						EyeSIGHT.Instance.Play(640, 480);
						#endif
						break;
					case ButtonType.EyeSIGHTCapture:
						#if MONO
						Console.WriteLine("Capture button ");
						EyeSIGHT.Instance.MakeSnapshot().RotateSimple(Gdk.PixbufRotation.Upsidedown).Save(Project.DefaultFolderPath + "EyeSIGHTCapture.png", "png");
						Thread.Sleep(100);
						if (File.Exists(Project.DefaultFolderPath + "EyeSIGHTCapture.png")) {
							ProjectAdapter.Instance.OpenFile(Project.DefaultFolderPath + "EyeSIGHTCapture.png");
							File.Delete(Project.DefaultFolderPath + "EyeSIGHTCapture.png");
						}

						LayerFacade.Instance.Redraw();
						QtInterface.QSelectButton((int)ButtonType.Cursor);
						#endif
						break;
					case ButtonType.Curtain:
						LayerFacade.Instance.Enable(ActionType.Curtain);
						break;
					case ButtonType.Browser:
						ToActiveWidget();

						QtInterface.QOpenWebBrowser();
						QtInterface.QSelectButton((int)ButtonType.Cursor);
						break;
					case ButtonType.BrowserClosed:
						QtInterface.QSetCanvasVisible(true);
						ToCanvasInactiveWidget();
						break;
					case ButtonType.FreehandScreenshot:
					case ButtonType.RectangleScreenshot:
					case ButtonType.EllipseScreenshot:
					case ButtonType.FullScreenshot:
						if (IsActiveWidget) {
							QtInterface.QSetCanvasVisible(true);
						}
						Screenshot.AddScreenshotToProject = false;
						if (args.Type == ButtonType.FreehandScreenshot) {
							Screenshot.Start(ScreenshotType.Freehand);
						} else if (args.Type == ButtonType.EllipseScreenshot) {
							Screenshot.Start(ScreenshotType.Ellipse);
						} else if (args.Type == ButtonType.RectangleScreenshot) {
							Screenshot.Start(ScreenshotType.Rect);
						} else if (args.Type == ButtonType.FullScreenshot) {
							Screenshot.Start(ScreenshotType.Full);
						}
						break;
					case ButtonType.Ruler:
						LayerFacade.Instance.Enable(ActionType.Ruler);
						break;
					case ButtonType.Compass:
						LayerFacade.Instance.Enable(ActionType.Compass);
						break;
					case ButtonType.Protractor:
						LayerFacade.Instance.Enable(ActionType.Protractor);
						break;
					case ButtonType.ToCanvas:
						ToCanvas();
						break;
					case ButtonType.ToDesktop:
						ToDesktop();
						break;
					case ButtonType.Copy:
						if (LayerFacade.Instance.Selection.SelectedElement != null) {
							ProjectAdapter.Instance.Copy(LayerFacade.Instance.Selection.SelectedElement);
						}
						break;
					case ButtonType.Paste:
						ProjectAdapter.Instance.Paste(null);
						LayerFacade.Instance.Redraw();
						break;

					case ButtonType.ThinStroke:
						var thickness = 2;
						Settings.Instance.StrokeThickness = IsMarker ? thickness + 5 : thickness;
						ActivatePen();
						break;
					case ButtonType.MediumStroke:
						thickness = 5;
						Settings.Instance.StrokeThickness = IsMarker ? thickness + 5 : thickness;
						ActivatePen();
						break;

					case ButtonType.ThickStroke:
						thickness = 9;
						Settings.Instance.StrokeThickness = IsMarker ? thickness + 5 : thickness;
						ActivatePen();
						break;
					case ButtonType.Text:
						LayerFacade.Instance.Enable(LastTextAction);
						break;
					case ButtonType.TextReco:
						LastTextAction = ActionType.TextReco;
						LayerFacade.Instance.Enable(LastTextAction);
						break;
					case ButtonType.KeyboardText:
						LastTextAction = ActionType.KeyboardText;
						LayerFacade.Instance.Enable(LastTextAction);
						break;
					case ButtonType.Fill:
						LayerFacade.Instance.Enable(ActionType.Fill);
						break;
					case ButtonType.StampSelected:
						LayerFacade.Instance.Enable(ActionType.Stamp);
						break;
					case ButtonType.AddPage:
						ProjectAdapter.Instance.NewPage();
						LayerFacade.Instance.Redraw();
						LayerFacade.Instance.Deselect();
						break;
					case ButtonType.RemovePage:
						DeletePageWarning = true;
						QtInterface.Instance.ShowMessageBox("Delete the currently selected page?", true);
						break;
					case ButtonType.Save:
						ProjectAdapter.Instance.Save();
						break;
					case ButtonType.Open:
						ProjectAdapter.Instance.OpenFile(FileHelper.PickFile());
						LayerFacade.Instance.Redraw();
						QtInterface.QSelectButton((int)ButtonType.Cursor);
						break;
					case ButtonType.Record:
						if (IsRecording) {
							ScreenRecorderHelper.Instance.Stop();
							QtInterface.Instance.ToggleRecordBtn();
							IsRecording = false;
						} else {
							if (ScreenRecorderHelper.Instance.Start()) {
								QtInterface.Instance.ToggleRecordBtn();
								IsRecording = true;
							}
						}
						break;
					case ButtonType.Undo:
						ProjectAdapter.Instance.CurrentPage.Undo();
						LayerFacade.Instance.Redraw();
						break;
					case ButtonType.Redo:
						ProjectAdapter.Instance.CurrentPage.Redo();
						LayerFacade.Instance.Redraw();
						break;
					case ButtonType.Exit:
						if (MainClass.IsEmbedded) {
							QtInterface.Instance.ShowMessageBox("The system is going to shutdown!", true);
						} else {
							if (ProjectAdapter.Instance.CurrentPage.Count > 0 && !ProjectAdapter.Instance.HasSaved) {
								QtInterface.Instance.ShowMessageBox("The project was not saved, click 'ok' to save it or and 'cancel' to quit without saving.", true);
							} else {
								Exit();
							}
						}
						break;
					case ButtonType.Eraser:
						Screenshot.Stop();
						LastAction = ActionType.Eraser;
						LayerFacade.Instance.Enable(ActionType.Eraser, LastEraseMode);
						break;
					case ButtonType.EraseAll:
						LayerFacade.Instance.ClearAll();
						break;
					case ButtonType.StrokeEraser:
						LastEraseMode = EraseMode.Item;
						LayerFacade.Instance.Enable(ActionType.Eraser, LastEraseMode);
						break;
					case ButtonType.AreaEraser:
						LastEraseMode = EraseMode.Segment;
						LayerFacade.Instance.Enable(ActionType.Eraser, LastEraseMode);
						break;
					case ButtonType.Cursor:
						Screenshot.Stop();
						LastAction = ActionType.Pointer;
						LayerFacade.Instance.Enable(ActionType.Pointer);
						if (IsDesktop) {
							ProjectAdapter.Instance.CurrentPage.Clear();
							LayerFacade.Instance.Redraw();
						}
						if (IsActiveWidget) {
							QtInterface.QSetCanvasVisible(false);
						}
						break;
					case ButtonType.Pen:
						Screenshot.Stop();
						LastAction = ActionType.Pen;
						LayerFacade.Instance.Enable(ActionType.Pen);
						if (IsActiveWidget) {
							QtInterface.QSetCanvasVisible(true);
						}
						break;
					case ButtonType.Shape:
						object arg = (int)LastShapeType;
						if (LastShapeAction == ActionType.Line) {
							arg = new ArrowArgsHelper(LastArrowEnds, LastLineType);
						}
						LayerFacade.Instance.Enable(LastShapeAction, arg);
						break;
					case ButtonType.HandwritingShapeRecognition:
						LastShapeAction = ActionType.ShapeRecognition;
						LayerFacade.Instance.Enable(ActionType.ShapeRecognition);
						break;
					case ButtonType.EllipseShape:
						LastShapeAction = ActionType.Shape;
						LastShapeType = ShapeType.Ellipse;
						LayerFacade.Instance.Enable(ActionType.Shape, LastShapeType);
						break;
					case ButtonType.RectangleShape:
						LastShapeAction = ActionType.Shape;
						LastShapeType = ShapeType.Rectangle;
						LayerFacade.Instance.Enable(ActionType.Shape, LastShapeType);
						break;
					case ButtonType.TriangleShape:
						LastShapeAction = ActionType.Shape;
						LastShapeType = ShapeType.Triangle;
						LayerFacade.Instance.Enable(ActionType.Shape, LastShapeType);
						break;
					case ButtonType.HexagonShape:
						LastShapeAction = ActionType.Shape;
						LastShapeType = ShapeType.Polygon;
						LayerFacade.Instance.Enable(ActionType.Shape, LastShapeType);
						break;
					case ButtonType.LineShape:
						LastShapeAction = ActionType.Line;
						LastArrowEnds = ArrowEnds.None;
						LastLineType = LineType.Straight;
						LayerFacade.Instance.Enable(ActionType.Line, new ArrowArgsHelper(LastArrowEnds, LastLineType));
						break;
					case ButtonType.StartArrowShape:
						LastShapeAction = ActionType.Line;
						LastArrowEnds = ArrowEnds.End;
						LastLineType = LineType.Straight;
						LayerFacade.Instance.Enable(ActionType.Line, new ArrowArgsHelper(LastArrowEnds, LastLineType));
						break;
					case ButtonType.TwoEndArrow:
						LastShapeAction = ActionType.Line;
						LastArrowEnds = ArrowEnds.Both;
						LastLineType = LineType.Straight;
						LayerFacade.Instance.Enable(ActionType.Line, new ArrowArgsHelper(LastArrowEnds, LastLineType));
						break;
					case ButtonType.BentLine:
						LastShapeAction = ActionType.Line;
						LastArrowEnds = ArrowEnds.None;
						LastLineType = LineType.Bent;
						LayerFacade.Instance.Enable(ActionType.Line, new ArrowArgsHelper(LastArrowEnds, LastLineType));
						break;
					case ButtonType.EndBentArrow:
						LastShapeAction = ActionType.Line;
						LastArrowEnds = ArrowEnds.EndArrow;
						LastLineType = LineType.Bent;
						LayerFacade.Instance.Enable(ActionType.Line, new ArrowArgsHelper(LastArrowEnds, LastLineType));
						break;
					case ButtonType.TwoEndBentArrow:
						LastShapeAction = ActionType.Line;
						LastArrowEnds = ArrowEnds.Both;
						LastLineType = LineType.Bent;
						LayerFacade.Instance.Enable(ActionType.Line, new ArrowArgsHelper(LastArrowEnds, LastLineType));
						break;
					case ButtonType.NormalPen:
						LayerFacade.Instance.Enable(ActionType.Pen);
						Settings.Instance.Stroke.A = 255;
						Settings.Instance.Pen = PenStyle.Regular;
						if (IsMarker) {
							Settings.Instance.StrokeThickness -= 5d;
						}
						IsMarker = false;
						break;
					case ButtonType.MarkerPen:
						LayerFacade.Instance.Enable(ActionType.Pen);
						Settings.Instance.Stroke.A = 100;
						Settings.Instance.Pen = PenStyle.Highlighter;
						if (!IsMarker) {
							Settings.Instance.StrokeThickness += 5;
						}
						IsMarker = true;
						break;
					case ButtonType.PointerPaused:
						LayerFacade.Instance.PausePointer(true);
						break;
					case ButtonType.PointerResumed:
						LayerFacade.Instance.PausePointer(false);
						break;
					case ButtonType.CancelScreenshot:
						Screenshot.Stop();
						break;
				}
			};
		}

		/// <summary>
		/// The inverse of ToCanvas: the page, tool and colour are kept for the way back, and a
		/// transparent page lies over the desktop.
		/// </summary>
		private void ToDesktop()
		{
			if (!IsDesktop) {
				LastPage = ProjectAdapter.Instance.CurrentPage;
				LastActionBeforeDesktop = LastAction;
				LastColor = Settings.Instance.Stroke.Clone;
				ProjectAdapter.Instance.CurrentPage = new ElementPage { Fill = EColor.Transparent };
				LayerFacade.Instance.Redraw();
				IsDesktop = true;
			}
		}

		private void ToCanvas()
		{
			if (IsDesktop) {
				ProjectAdapter.Instance.CurrentPage = LastPage;
				LayerFacade.Instance.Enable(LastActionBeforeDesktop);
				Settings.Instance.Stroke = LastColor;
				LayerFacade.Instance.Redraw();
				IsDesktop = false;
			}
		}

		private void ToCanvasInactiveWidget()
		{
			if (IsActiveWidget) {
				ProjectAdapter.Instance.CurrentPage = LastPage;
				LayerFacade.Instance.Redraw();
				IsActiveWidget = false;
			}
		}

		private void ToActiveWidget()
		{
			if (!IsActiveWidget) {
				LastPage = ProjectAdapter.Instance.CurrentPage;
				ProjectAdapter.Instance.CurrentPage = new ElementPage { Fill = EColor.Transparent };
				LayerFacade.Instance.Redraw();
				IsActiveWidget = true;
			}
		}

		private void ActivatePen()
		{
			if (LastAction == ActionType.Eraser || LastAction == ActionType.AppearanceMenu) {
				QtInterface.QSelectButton((int)ButtonType.Pen);
			}
		}

		private void Exit()
		{
			if (MainClass.IsEmbedded) {
				Process.Start("/usr/local/bin/eyeris/eyeris-sdk", "c");
			}
			else {
				ScreenRecorderHelper.Instance.Stop();
                //Backup Manager
                LogicLayer.BackupManager.Instance.StopBackups();
                if (File.Exists(LogicLayer.Project.BackupPath)) {
                    File.Delete(LogicLayer.Project.BackupPath);
                }
                if (!MainClass.IsEmbedded) {
					LinuxWindowManagerHelper.Stop();
				}
				Updater.Stop();
				QtInterface.QExit();
				
				Environment.Exit(0);
			}
		}

	}
}
