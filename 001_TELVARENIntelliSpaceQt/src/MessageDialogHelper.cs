using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public class MessageDialogHelper
	{
		private bool IsOpen;
		public MessageDialogHelper ()
		{
			QtInterface.Instance.DialogClosed+= (object source, DialogClosedEventArgs args) => {
				// Only a RulerUnitDialog close clears IsOpen here.
				if (args.Dialog == DialogType.RulerUnitDialog)
				{
					IsOpen = false;
				}
			};
		}

		/// <summary>
		/// Blocks while pumping native events until the close handler clears IsOpen.
		/// </summary>
		public void Open (string text)
		{
			QtInterface.QOpenMessageDialog(text);
			IsOpen = true;
			
			while (IsOpen) QtInterface.QProcessEvents();
		}
	}
}
