/*
 * Wraps a closed dialog's integer codes as event data, casting the dialog id and acceptance code
 * to their enums.
 */
using System;
namespace TELVAREN.IntelliSpace.Qt
{
	public class DialogClosedEventArgs: EventArgs
	{
		public DialogType Dialog { get; set; }
		public AcceptedType Accepted { get; set; }
		public int Result { get; set; }
		public int Arg { get; set; }

		public DialogClosedEventArgs(int dialogId, int accepted, int result, int arg)
		{
			Dialog = (DialogType)dialogId;
			Accepted = (AcceptedType)accepted;
			Result = result;
			Arg = arg;
		}
	}
}
