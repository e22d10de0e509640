using System;
using System.Diagnostics;
using System.IO;

using Gtk;

using TELVAREN.Tools.Maths;

using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

using LogicLayer;
using LogicLayer.Data;

namespace TELVAREN.IntelliSpace.Qt
{
	public class KeyboardHelper
	{
		public static string KeyboardCMD;

		public static void ExecuteKeyBoard()
		{
			#if MONO
			QtInterface.QActivateWindow();
			#endif

			if (string.IsNullOrEmpty(KeyboardCMD) && File.Exists("kbd")) {
				using (var sr = new StreamReader("kbd")) {
					var line = sr.ReadLine();
					if (!string.IsNullOrEmpty(line))
						KeyboardCMD = line;
					else
						KeyboardCMD = "onboard";
				}
			}
			if (string.IsNullOrEmpty(KeyboardCMD))
				KeyboardCMD = "onboard";
			var param = "";
			var data = KeyboardCMD.Split(' ');
			if (data.Length > 1) {
				for (var i = 1; i < data.Length; i++) {
					param += data[i] + " ";
				}
			}
			var startInfo = new ProcessStartInfo(data[0]);
			startInfo.Arguments = param;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.CreateNoWindow = true;
			new Process() { StartInfo = startInfo }.Start();

			if (KeyboardCMD == "kvkbd") {
				var dialog = new MessageDialog(null, DialogFlags.Modal, MessageType.Info, ButtonsType.Ok,
		                        "Open this keyboard by using the tray icon in the top right corner, when it is not opened now.");
				dialog.Run();
				dialog.Destroy();
			}
		}			

	}

	public class TextEditHelper : ITextEditDialog
	{
		ITextElement EditedText;
		bool EditingFinished;

		public TextEditHelper()
		{

			QtInterface.Instance.TextEditFinished += (object source, TextEditFinishedArgs args) => {
				LayerFacade.Instance.TriggerStart();
				EditedText.Text = args.Text;
				EditedText.PointSize = args.PointSize;
				EditedText.FontFamily = args.FontFamily;
				EditedText.IsBold = args.IsBold;
				EditedText.IsItalic = args.IsItalic;
				EditedText.IsUnderline = args.IsUnderline;
				EditedText.Transform = new ETransform().DoTranslate(args.Position);

				EditingFinished = true;
			};
		}

		public void Open(ITextElement existingText, EVector pos)
		{
			OpenWindow(existingText, pos);
		}

		public ITextElement Open(EVector pos)
		{
			return OpenWindow(null, pos);
		}

		private ITextElement OpenWindow(ITextElement text, EVector pos)
		{
			QtInterface.QSelectButton((int)ButtonType.Cursor);

			EditingFinished = false;
			EditedText = text;
			if (EditedText == null) {
				EditedText = new TextElement();
				EditedText.Stroke = LogicLayer.Data.Settings.Instance.Stroke;
				EditedText.Text = "Your text...";
			}

			QtInterface.QShowTextEditorConfigured(
				(int)pos.X, 
				(int)pos.Y, 
				EditedText.Stroke.R, EditedText.Stroke.G, EditedText.Stroke.B, 
				EditedText.Text, 
				EditedText.FontFamily, 
				EditedText.PointSize, 
				EditedText.IsBold, EditedText.IsItalic, EditedText.IsUnderline
			);

			while (!EditingFinished) {
				QtInterface.QProcessEvents();
			}
			return EditedText;
		}
	}
}
