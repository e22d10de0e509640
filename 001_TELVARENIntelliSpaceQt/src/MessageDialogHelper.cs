/*
 * Shows a native message dialog and blocks the caller, pumping Qt events until a DialogClosed
 * event for the message dialog clears the open flag.
 */
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public class MessageDialogHelper
	{
		private bool IsOpen;
		public MessageDialogHelper ()
		{
			QtInterface.Instance.DialogClosed+= (object source, DialogClosedEventArgs args) => {
				if (args.Dialog == DialogType.MessageDialog)
				{
					IsOpen = false;
				}
			};
		}

		public void Open (string text)
		{
			IsOpen = true;
			QtInterface.QOpenMessageDialog(text);
			
			while (IsOpen) QtInterface.QProcessEvents();
		}
	}
}
