/*
 * Restarts the xcompmgr compositor. Stop runs killall and waits for it to finish, then Start
 * launches a new process and logs any start failure to the console.
 */
using System;
using System.Diagnostics;

namespace TELVAREN.IntelliSpace.Qt
{
	public class LinuxWindowManagerHelper
	{
		public static void Start()
		{
			try
			{
				Stop ();
				Process.Start ("xcompmgr");
			}
			catch (Exception x)
			{
				Console.WriteLine ("xcompmgr not installed?");
				Console.WriteLine(x.Message);
			}
		}
		
		public static void Stop()
		{
			Process p = new Process ();
			p.StartInfo = new ProcessStartInfo ("killall", "xcompmgr");
			p.Start ();
			p.WaitForExit ();
		}
	}
}
