using System;
using System.Timers;
using LogicLayer.Data;
using LogicLayer.Data.Persistence;

namespace LogicLayer
{
    /// <summary>
    /// While backups run, the project is written to Project.BackupPath at every interval, so that
    /// after a crash the next start finds it there. A clean exit stops the backups and deletes
    /// the file.
    /// </summary>
    public class BackupManager
    {
        private static BackupManager _Instance;
        public static BackupManager Instance
        {
            get
            {
                if (_Instance == null) _Instance = new BackupManager();
                return _Instance;
            }
        }

        /// <summary>
        /// Milliseconds between two backups.
        /// </summary>
        public double Interval { get; set; }

        private Timer BackupTimer;
        private IProject Project;

        private BackupManager()
        {
            Interval = 30000;
        }

        public void StartBackups(IProject project)
        {
            StopBackups();
            Project = project;
            BackupTimer = new Timer(Interval);
            BackupTimer.Elapsed += (s, e) => WriteBackup();
            BackupTimer.Start();
        }

        public void StopBackups()
        {
            if (BackupTimer != null)
            {
                BackupTimer.Stop();
                BackupTimer.Dispose();
                BackupTimer = null;
            }
        }

        /// <summary>
        /// Writes the project's pages to the backup file; a failure is only logged, and the next
        /// interval tries again.
        /// </summary>
        public void WriteBackup()
        {
            try
            {
                LogicLayer.Project project = Project as LogicLayer.Project;
                if (project != null) XmlPersistence.Serialize(LogicLayer.Project.BackupPath, project.Folder.SerializableType);
            }
            catch (Exception e)
            {
                Console.WriteLine("Backup failed: " + e.Message);
            }
        }
    }
}
