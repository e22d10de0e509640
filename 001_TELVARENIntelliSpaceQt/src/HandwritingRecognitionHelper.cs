/*
 * Starts and stops the handwriting recognition server as external processes. Starting always kills
 * any running server first and then runs a start script through bash.
 */
using System.Diagnostics;
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
    public class HandwritingRecognitionHelper
    {
        public static void StartRecognitionServer()
        {
            StopRecognitionServer();

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = "/bin/bash";
            info.Arguments = "reco_server_start.sh";
            Process server = Process.Start(info);
            // Only the Process handle is released here, and the started process is not waited on.
            if (server != null) server.Dispose();
        }

        public static void StopRecognitionServer()
        {
            Process process = new Process();
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = "killall";
            info.Arguments = "-9 RecognitionServer.exe";
            info.UseShellExecute = false;
            info.RedirectStandardOutput = false;
            info.CreateNoWindow = true;
            process.StartInfo = info;
            process.Start();
            // Waiting makes killall finish before StartRecognitionServer launches a new server.
            process.WaitForExit();
            process.Dispose();
        }
    }
}
