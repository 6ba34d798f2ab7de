/*
 * Small working replacement for the EasyStorage library (not served by any registry). There is one
 * save device: a folder under the user's local application data folder (XDG_DATA_HOME moves it).
 * Each container is a sub-folder and each file a real file in it.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public delegate void SaveCompletedEventHandler(object sender, FileActionCompletedEventArgs args);

    public class FileActionCompletedEventArgs : EventArgs
    {
        public Exception Error { get; private set; }
        public object UserState { get; private set; }

        public FileActionCompletedEventArgs(Exception error, object userState)
        {
            Error = error;
            UserState = userState;
        }
    }

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public enum Language
    {
        English
    }

    public static class EasyStorageSettings
    {
        public static Language[] SupportedLanguages { get; private set; }

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        event SaveCompletedEventHandler SaveCompleted;
        bool FileExists(string containerName, string fileName);
        void Load(string containerName, string fileName, FileAction loadAction);
        void SaveAsync(string containerName, string fileName, FileAction saveAction);
    }

    public class SharedSaveDevice : IAsyncSaveDevice, IGameComponent
    {
        string rootFolder;

        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event SaveCompletedEventHandler SaveCompleted;

        public bool IsReady
        {
            get { return rootFolder != null; }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// There is only one device, so it is selected at once and no selector can be canceled.
        /// </summary>
        public void PromptForDevice()
        {
            rootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SaveDevice");
        }

        string GetPath(string containerName, string fileName)
        {
            return Path.Combine(rootFolder, containerName, fileName);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        /// <summary>
        /// Writes the file at once, so a save is on the disk when this returns, then raises
        /// SaveCompleted.
        /// </summary>
        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            Exception error = null;
            try
            {
                Directory.CreateDirectory(Path.Combine(rootFolder, containerName));
                using (FileStream stream = File.Create(GetPath(containerName, fileName)))
                {
                    saveAction(stream);
                }
            }
            catch (IOException e)
            {
                error = e;
            }
            if (SaveCompleted != null)
            {
                SaveCompleted(this, new FileActionCompletedEventArgs(error, null));
            }
        }
    }
}
