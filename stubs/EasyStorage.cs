// A stand-in for the EasyStorage library (save devices for XNA), written for this port to
// MonoGame DesktopGL. Only the types and members the game calls are here. The save device is the
// user's data folder (LocalApplicationData, which is $XDG_DATA_HOME or ~/.local/share on Linux);
// a container is a folder in it and every file action runs at once, on the calling thread.

using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// Reads or writes one file's stream.
    /// </summary>
    public delegate void FileAction(Stream stream);

    public enum Language
    {
        English
    }

    public static class EasyStorageSettings
    {
        /// <summary>
        /// Nothing is translated, so the choice is not used.
        /// </summary>
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }

    public enum SaveDeviceEventResponse
    {
        Nothing
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public interface ISaveDevice
    {
        bool FileExists(string containerName, string fileName);
        void Save(string containerName, string fileName, FileAction saveAction);
        void Load(string containerName, string fileName, FileAction loadAction);
    }

    /// <summary>
    /// The save device, shared by all players.
    /// </summary>
    public class SharedSaveDevice : GameComponent, ISaveDevice
    {
        private string folder;

        public SharedSaveDevice()
            : base(null)
        {
        }

        /// <summary>
        /// Raised by PromptForDevice once the data folder is ready.
        /// </summary>
        public event EventHandler DeviceSelected;

        /// <summary>
        /// Raised by PromptForDevice when the data folder cannot be made.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;

        /// <summary>
        /// A folder on the disk cannot be pulled out, so this never fires.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Takes the user's data folder as the device, with no prompt.
        /// </summary>
        public void PromptForDevice()
        {
            try
            {
                // DoNotVerify: otherwise a folder that does not exist yet comes back as "".
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                Directory.CreateDirectory(path);
                folder = path;
            }
            catch
            {
                if (DeviceSelectorCanceled != null)
                {
                    DeviceSelectorCanceled(this, new SaveDeviceEventArgs());
                }
                return;
            }

            if (DeviceSelected != null)
            {
                DeviceSelected(this, EventArgs.Empty);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(Path.Combine(folder, containerName, fileName));
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(Path.Combine(folder, containerName));
            using (FileStream stream = File.Create(Path.Combine(folder, containerName, fileName)))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folder, containerName, fileName)))
            {
                loadAction(stream);
            }
        }
    }
}
