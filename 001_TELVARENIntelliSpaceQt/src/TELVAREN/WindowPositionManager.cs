using System;
using System.Diagnostics;
using System.Timers;
using System.Threading;
using Timer = System.Timers.Timer;

namespace TELVAREN
{
	/// <summary>
	/// Finds an X window by its title through xwininfo and keeps it raised by calling xdotool on a
	/// timer.
	/// </summary>
	public class WindowPositionManager
	{
		#region Private Variables
		private string winID;
		private string winName;
		private Process cmdProcess;

		#endregion

		#region Timer For Window
		Timer _TimerforWindow;
		public Timer TimerforWindow
		{
			get
			{
				if (_TimerforWindow == null)
				{
					_TimerforWindow = new Timer();
				}
				return _TimerforWindow;
			}
		}
		#endregion
		/// <summary>
		/// Get the UID of the window which you pass from name
		/// </summary>
		/// <returns>The window identifier.</returns>
		public string getWindowID(string windowname)
		{
			// Stored so ProcessString can strip the title back out of the captured output line.
			winName = windowname;
			winID = null;
			//Setting up starinfo for Linux/Mac
			try
			{
				ProcessStartInfo cmd = new ProcessStartInfo();
				cmd.FileName = "xwininfo";
				// The name goes inside single quotes, and each embedded quote becomes '\'' so it
				// cannot close the quoted argument early.
				cmd.Arguments = "-name '" + (windowname == null ? null : windowname.Replace("'", "'\\''")) + "'";
				cmd.RedirectStandardOutput = true;
				cmd.UseShellExecute = false;
				cmd.CreateNoWindow = true;
				cmdProcess = new Process();
				cmdProcess.StartInfo = cmd;
				cmdProcess.OutputDataReceived += xwininfo_DataReceived;
				cmdProcess.EnableRaisingEvents = true;
				cmdProcess.Start();
				// Output is read asynchronously and only the first non-empty line is kept, so
				// winID is set before WaitForExit returns.
				cmdProcess.BeginOutputReadLine();
				cmdProcess.WaitForExit();
				ProcessString();
			}
			catch
			{
				Console.WriteLine("Error in xwininfo : " + winName);
			}
			Console.WriteLine(winID);
			return winID;
		}
		/// <summary>
		/// This event will execute for xwininfo for output string in linux.
		/// </summary>
		void xwininfo_DataReceived(object sender, DataReceivedEventArgs e)
		{
			// Only the first non-empty line of each call counts.
			if (e.Data != "" && winID == null)
			{
				winID = e.Data;
				cmdProcess.CancelOutputRead();
			}
		}
		/// <summary>
		/// This Method -  will get UID of the window which we pass from string
		/// </summary>
		void ProcessString()
		{
			// Treats the line as a fixed-width prefix, then the id, then the quoted title; the
			// 23-character margin makes sure both substrings stay in range.
			if (winID != null && winID.Length > winName.Length + 23 && winID.Contains(winName))
			{
				winID = winID.Substring(21);
				// Drops the title plus its two surrounding quote characters from the end.
				winID = winID.Substring(0, winID.Length - winName.Length - 2);
			}
			else
			{
				Console.WriteLine("Can't get a Valid ID for : " + winName + " Error :" + winID);
			}

		}
		/// <summary>
		/// This Method - Used to throw Task bar window to Top and keep it on top
		/// </summary>
		public void PutWindowAlwaysOnTop(string windowname)
		{
			//Need to put some delay to get ID for the window
			Thread.Sleep(200);
			// A null id means xwininfo failed, so no timer gets started.
			string id = getWindowID(windowname);
			if (id != null)
			{
				TimerforWindow.Start();
				// Each call adds one more handler to the shared timer, so repeated calls raise the
				// window several times per tick.
				_TimerforWindow.Elapsed += (a, b) => PutOnTop(windowname, id);
			}
		}
		/// <summary>
		/// This Method - is used to call the system command to put Window On Top
		/// </summary>
		/// <param name="wname">Window name.</param>
		/// <param name="wid">Window identifier.</param>
		void PutOnTop(string wname, string wid)
		{
			// If Window is Minimized then Bring it Up
			try
			{
				ProcessStartInfo cmd = new ProcessStartInfo();
				cmd.FileName = "xdotool";
				// The raw id string is passed straight through, so it must be exactly the id left
				// over after ProcessString.
				cmd.Arguments = "windowactivate " + wid;
				cmd.RedirectStandardOutput = true;
				cmd.UseShellExecute = false;
				cmd.CreateNoWindow = true;
				Process TaskRun = new Process { StartInfo = cmd };
				TaskRun.Start();
			}
			catch
			{
				Console.WriteLine("Can't Put Window on Top " + wname);
			}
		}

	}
}
