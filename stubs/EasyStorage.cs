// Stand-in for the EasyStorage library (no registry serves it): a working save device on this
// machine's disk. The one storage device is a folder named after the container under the user's
// local application data; files are written and read through the caller's FileAction.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force,
        Cancel
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public PlayerIndex? PlayerToPrompt { get; set; }
        public SaveDeviceEventResponse Response { get; set; }
    }

    public interface ISaveDevice
    {
        bool Save(string fileName, FileAction action);
        bool Load(string fileName, FileAction action);
        bool FileExists(string fileName);
    }

    public abstract class SaveDevice : GameComponent, ISaveDevice
    {
        protected readonly string containerName;

        /// <summary>
        /// The selected folder, or null while no device is selected.
        /// </summary>
        public string Folder { get; protected set; }

        public event EventHandler DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        protected SaveDevice(string containerName) : base(null)
        {
            this.containerName = containerName;
        }

        /// <summary>
        /// Selects this machine's storage at once: no Update is needed.
        /// </summary>
        public void PromptForDevice()
        {
            string folder = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), containerName);
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
                Folder = null;
                if (DeviceSelectorCanceled != null)
                    DeviceSelectorCanceled(this, new SaveDeviceEventArgs());
                return;
            }
            Folder = folder;
            if (DeviceSelected != null)
                DeviceSelected(this, EventArgs.Empty);
        }

        public bool Save(string fileName, FileAction action)
        {
            return Use(fileName, FileMode.Create, FileAccess.Write, action);
        }

        public bool Load(string fileName, FileAction action)
        {
            return FileExists(fileName) && Use(fileName, FileMode.Open, FileAccess.Read, action);
        }

        public bool FileExists(string fileName)
        {
            return Folder != null && File.Exists(Path.Combine(Folder, fileName));
        }

        bool Use(string fileName, FileMode mode, FileAccess access, FileAction action)
        {
            if (Folder == null)
                return false;
            try
            {
                using (FileStream stream = File.Open(Path.Combine(Folder, fileName), mode, access))
                    action(stream);
                return true;
            }
            catch (Exception e)
            {
                if (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
                    return false;
                throw;
            }
        }
    }

    /// <summary>
    /// One storage device for all players.
    /// </summary>
    public class SharedSaveDevice : SaveDevice
    {
        public SharedSaveDevice(string containerName) : base(containerName) { }
    }
}
