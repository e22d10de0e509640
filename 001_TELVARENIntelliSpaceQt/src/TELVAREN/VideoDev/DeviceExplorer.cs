using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TELVAREN.VideoDev
{
    /// <summary>
    /// A video device as the kernel lists it: its name, its number and its device node.
    /// </summary>
    public class VideoDevice
    {
        public string Name { get; private set; }
        public int ID { get; private set; }
        public string Path { get; private set; }

        public VideoDevice(string name, int id, string path)
        {
            Name = name;
            ID = id;
            Path = path;
        }
    }

    /// <summary>
    /// Lists the video4linux devices from the folder in which the kernel lists them (the setting
    /// VideoDeviceFolder): one folder videoN for each device, holding the file "name"; its node is
    /// /dev/videoN.
    /// </summary>
    public class DeviceExplorer
    {
        public string DeviceFolder { get; set; }

        public DeviceExplorer()
        {
            DeviceFolder = LogicLayer.Data.Settings.Instance.VideoDeviceFolder;
        }

        /// <summary>
        /// The devices in the order of their numbers; none when the folder does not exist.
        /// </summary>
        public VideoDevice[] EnumerateAllDevices()
        {
            List<VideoDevice> devices = new List<VideoDevice>();
            if (!Directory.Exists(DeviceFolder)) return devices.ToArray();
            foreach (string dir in Directory.GetDirectories(DeviceFolder, "video*"))
            {
                string node = System.IO.Path.GetFileName(dir);
                int id;
                string nameFile = System.IO.Path.Combine(dir, "name");
                if (!int.TryParse(node.Substring("video".Length), out id) || !File.Exists(nameFile)) continue;
                devices.Add(new VideoDevice(File.ReadAllText(nameFile).Trim(), id, "/dev/" + node));
            }
            return devices.OrderBy(d => d.ID).ToArray();
        }
    }
}
