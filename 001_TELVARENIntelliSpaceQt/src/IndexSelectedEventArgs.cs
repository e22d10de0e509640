/*
 * Event arguments holding one integer index, which stays settable after construction.
 */
using System;

namespace TELVAREN.IntelliSpace.Qt
{
	public class IndexSelectedEventArgs : EventArgs
	{
		public int Index { get; set; }

		public IndexSelectedEventArgs (int index)
		{
			Index = index;
		}
	}
}
