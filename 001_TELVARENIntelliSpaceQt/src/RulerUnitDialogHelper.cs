using LogicLayer;
using System;

namespace TELVAREN.IntelliSpace.Qt
{
	public class RulerUnitDialogHelper : IRulerUnitDialog
	{
		private bool IsOpen;
		public UnitType Type {get;set;}
		
		public RulerUnitDialogHelper ()
		{
			Type = UnitType.Inch;
			QtInterface.Instance.DialogClosed+= (object source, DialogClosedEventArgs args) => {
				if (args.Dialog == DialogType.RulerUnitDialog)
				{
					Type = (UnitType)args.Result;
					IsOpen = false;
				}
			};
		}
		
		
		/// <summary>
		/// Blocks the caller while pumping native events until DialogClosed reports this dialog;
		/// the chosen unit then becomes Type.
		/// </summary>
		public void Open ()
		{
			// Set before opening the dialog, so a close that is handled during QOpenRulerUnitDialog
			// ends the loop.
			IsOpen = true;
			QtInterface.QOpenRulerUnitDialog();
			
			while (IsOpen) QtInterface.QProcessEvents();
		}
	}
}
