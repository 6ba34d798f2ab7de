/*
 * Saves and loads level unlock data through an EasyStorage shared save device. Setup must run
 * before any save or read: it registers the device and a gamer services component with the engine,
 * prompts for a storage device and hooks save completion. SaveGameData writes a SaveGameData
 * object as XML to container "EscapeFromRobotDoom", file "LevelUnlocks". ReadGameData reads that
 * same file back or, when the file is missing, creates and saves a fresh one.
 */
using EasyStorage;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using System.Runtime;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace FenriTro.Save
{
    public class SaveUnlockData
    {

        public IAsyncSaveDevice saveDevice;
        /// <summary>
        /// Set true only when a save completes, not when the player picks a device.
        /// </summary>
        public bool bSaveDeviceSelected = false;

        /// <summary>
        /// setup EasyStorage to handle load and save requests.
        /// </summary>
        public void Setup(EscapeEngine escapeEngine) {

            EasyStorageSettings.SetSupportedLanguages(Language.English);

            // Create the shared save device before creating any other components that use it
            SharedSaveDevice device = new SharedSaveDevice();
            escapeEngine.Components.Add(device);
            saveDevice = device;


            // Handle the selectors being canceled or dismissed, becasue we're 
            // using the Guide. Depending on your game, you'll want to trap these
            // events to handle the exception correctly.
            // The SaveDeviceEventArgs have a reference to which player's action caused the event.
            device.DeviceSelectorCanceled +=
                delegate(object s, SaveDeviceEventArgs e) { e.Response = SaveDeviceEventResponse.Force; };
            device.DeviceDisconnected +=
                delegate(object s, SaveDeviceEventArgs e) { e.Response = SaveDeviceEventResponse.Force; };

            // Prompt for a device on Xbox 360
            device.PromptForDevice();

            // The device selector is shown through the Guide, which needs gamer services to be
            // running.
            escapeEngine.Components.Add(new GamerServicesComponent(escapeEngine));

            saveDevice.SaveCompleted += new SaveCompletedEventHandler(saveDevice_SaveCompleted);
        }

        void saveDevice_SaveCompleted(object sender, FileActionCompletedEventArgs args)
        {

            bSaveDeviceSelected = true;
        }



        /// <summary>
        /// saves the save game data.
        /// </summary>
        public void SaveGameData(SaveGameData saveData, PlayerIndex pIndex)
        {
            // The delegate runs only when EasyStorage opens the file stream. The XML is written to
            // that stream.
            FileAction action = delegate(Stream stream)
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                    serializer.Serialize(stream, saveData);
                }
            }; 

            // If the device is not ready, the save is skipped silently and nothing retries it.
            if (saveDevice.IsReady)
            {
                saveDevice.SaveAsync("EscapeFromRobotDoom", "LevelUnlocks", action);
            }
 
        }


        /// <summary>
        /// reads the save game data.
        /// </summary>
        /// <returns>A SaveGameData object.</returns>
        public SaveGameData ReadGameData(PlayerIndex pIndex)
        {
            // If the file is missing, a fresh record is saved asynchronously and returned at once,
            // without waiting for the write.
            if (saveDevice.FileExists("EscapeFromRobotDoom", "LevelUnlocks"))
            {
                SaveGameData loadData = new SaveGameData();
                saveDevice.Load("EscapeFromRobotDoom", "LevelUnlocks", delegate(Stream stream)
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(SaveGameData));
                // The callback replaces loadData with the deserialized object. The freshly
                // constructed instance is returned only if the callback never runs.
                loadData = (SaveGameData)deserializer.Deserialize(stream);
            });

                return loadData;

            }else

            {
                SaveGameData saveData = new SaveGameData();
                saveData.FreshGame();                
                SaveGameData(saveData, pIndex);
                return saveData;
            }
            
        }
    }
}
