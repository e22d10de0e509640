/*
 * Starts GTK and applies default stroke, fill and pan settings. It then starts the draw connector
 * and button manager, and blocks in the Qt interface's Run loop until that returns.
 */
using Gtk;
using LogicLayer.ActionLayer;
using LogicLayer.Data;
using ComponentLayer;
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	class MainClass
	{
		/// <summary>
		/// Main reads this once at startup, so unless it is set before Main runs, the window
		/// manager helper starts.
		/// </summary>
		public static bool IsEmbedded;
		public static void Main(string[] args)
		{
			Application.Init();
			if (!IsEmbedded)
				LinuxWindowManagerHelper.Start ();

			LogicLayer.Data.Settings.Instance.StrokeThickness = 4.0;
			LogicLayer.Data.Settings.Instance.Stroke = new ComponentLayer.EColor(255, 10, 10, 10);
			LogicLayer.Data.Settings.Instance.Fill = new ComponentLayer.EColor(255, 10, 10, 10);
			LayerFacade.Instance.Enable(LogicLayer.ActionType.Pan);

			ProjectAdapter.Instance.Folder.UpdateSource = LayerFacade.Instance;
			UpdateDrawConnector updateDraw = new UpdateDrawConnector();
			updateDraw.Start();

			var buttonclick = new ButtonClickedManager(updateDraw);
			buttonclick.Start();
			QtInterface.Instance.Run();
			// The window is closed: the draw loop's thread ends too, so the program can end.
			updateDraw.Stop();
		}
	}
}
