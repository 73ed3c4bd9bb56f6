#region Using Statements

using System;
using System.Diagnostics;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

#endregion

namespace Game2
{
    /// <summary>
    /// This class initializes the SharedSaveDevice.
    /// </summary>
    public sealed class StorageManager : Microsoft.Xna.Framework.Game
    {
        #region Ctor
        /// <summary>
        /// The name of the file to save game data to.
        /// </summary>
        const string fileName = "helicohero.xml";

        /// <summary>
        /// The SharedSaveDevice instance.
        /// </summary>
        public ISaveDevice saveDevice;

        /// <summary>
        /// Object to serialize game data to and from.
        /// </summary>
        public SaveGameData saveGameData, loadGameData;

        /// <summary>
        /// Which player's controller is triggering the save prompt.
        /// </summary>
        public PlayerIndex controllingPlayer;

        /// <summary>
        /// Whether or not the player refused to choose a storage device.
        /// </summary>
        public bool refusedStoring;

        /// <summary>
        /// Object to serialize and deserialize the game data.
        /// </summary>
        XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));

        public int tempLevelSave;

        /// <summary>
        /// Singleton built on first type access; it is also a Game so its components (gamer
        /// services, save device) get Update calls through UpdateStorage.
        /// </summary>
        private static readonly StorageManager instance = new StorageManager();

        private StorageManager() { }

        /// <summary>
        /// Instance of the StorageManager. It implements the singleton pattern.
        /// </summary>
        public static StorageManager Instance { get { return instance; } }
        #endregion
        public void InitializeStorage()
        {
            GamerServicesComponent gsComponent = new GamerServicesComponent(this);
            this.Components.Add(gsComponent);

            #region Code to initialize SharedSaveDevice
            // initialize these objects regardless of which storage device we're using
            saveGameData = new SaveGameData(0);

            // SharedSaveDevice picks one storage device for all players; its events below keep
            // saveDevice and refusedStoring in sync.
            SharedSaveDevice sharedSaveDevice = new SharedSaveDevice("helicohero");
            Components.Add(sharedSaveDevice);

            // add event handlers for device selection events
            sharedSaveDevice.DeviceSelected +=
                new EventHandler(sharedSaveDevice_DeviceSelected);
            sharedSaveDevice.DeviceSelectorCanceled +=
                new EventHandler<SaveDeviceEventArgs>(
                    sharedSaveDevice_DeviceSelectorCanceled);

            // add event handlers for storage lost events.
            sharedSaveDevice.DeviceDisconnected +=
                new EventHandler<SaveDeviceEventArgs>(
                    sharedSaveDevice_DeviceDisconnected);

            saveDevice = sharedSaveDevice;
            #endregion
        }

        #region StorageEvent handlers and methods
        void sharedSaveDevice_DeviceDisconnected(object sender,
                                                        SaveDeviceEventArgs e)
        {
            // device disconnected, we should assume we no longer have access
            // to their storage device
            refusedStoring = true;

            // keep track of the player we need to prompt for storage again
            e.PlayerToPrompt = controllingPlayer;

            // null out the storage device
            saveDevice = null;

        }
        /// <summary>
        /// Opens the storage select
        /// </summary>
        public void ShowStorageGuide()
        {
            ((SharedSaveDevice)saveDevice).PromptForDevice();
        }
        /// <summary>
        /// Cancelling clears the device and answers Cancel, so the selector is not reopened and
        /// saving goes to memory.
        /// </summary>
        void sharedSaveDevice_DeviceSelectorCanceled(object sender,
                                        SaveDeviceEventArgs e)
        {
            // track the refused storing state
            refusedStoring = true;

            // keep track of the player we need to prompt for storage again
            e.PlayerToPrompt = controllingPlayer;

            // null out the storage device
            saveDevice = null;

            // the user is not allowed to retry, set the response to cancel
            e.Response = SaveDeviceEventResponse.Cancel;
        }

        void sharedSaveDevice_DeviceSelected(object sender, EventArgs e)
        {
            // The sender is the selected device and becomes the target of later saves and loads.
            saveDevice = (SaveDevice)sender;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Serialize game data to the save device.
        /// </summary>
        public void SaveGame(SaveGameData data)
        {
            if (saveDevice != null)
            {
                // set the saveGameData from the client
                this.saveGameData = data;

                // A signed-in controlling player saves under gamertag plus file name, so each
                // profile keeps its own progress.
                bool saveWithGamer = false;

                // we need to check if we have an existing Guide Signed In gamer
                // if we do, save game data per player
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == controllingPlayer)
                    {
                        saveWithGamer = true;

                        if (!saveDevice.Save(gamer.Gamertag + fileName, Serialize))
                        {
                            Trace.WriteLine("Failed to save file.");
                        }
                    }
                }

                // we need to save with no gamer signed in, so use the generic name
                if (!saveWithGamer)
                {
                    if (!saveDevice.Save(fileName, Serialize))
                    {
                        Trace.WriteLine("Failed to save file.");
                    }
                }
            }
            else
            {
                // Without a device the level is kept only in memory, and LoadGame returns it while
                // no device is chosen.
                tempLevelSave = data.level;
            }
        }

        /// <summary>
        /// Load serialized game data.
        /// </summary>
        public void LoadGame()
        {
            if (saveDevice != null)
            {
                bool loadWithGamer = false;

                // we need to check if we have an existing Guide Signed In gamer
                // if we do, save/load game data per player
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == controllingPlayer)
                    {
                        loadWithGamer = true;
                        if (!saveDevice.Load(gamer.Gamertag + fileName, Deserialize))
                        {
                            Trace.WriteLine("Failed to load file.");
                            // A failed load falls back to level 0.
                            loadGameData = new SaveGameData(0);
                        }
                    }
                }

                // we need to load with no gamer signed in, so use the generic name
                if (!loadWithGamer)
                {
                    if (!saveDevice.Load(fileName, Deserialize))
                    {
                        Trace.WriteLine("Failed to load file.");
                        loadGameData = new SaveGameData(0);
                    }
                }
            }
            else
            {
                loadGameData = new SaveGameData(tempLevelSave);
            }
        }

        /// <summary>
        /// Check to see if a file exists.
        /// </summary>
        /// <param name="fileName">The name of the file to check for.</param>
        /// <returns></returns>
        public bool FileExist(string fileName)
        {
            // After a cancel or disconnect saveDevice is null, and no file exists.
            return saveDevice != null && saveDevice.FileExists(fileName);
        }

        /// <summary>
        /// Serialize game data to the save device.
        /// </summary>
        void Serialize(Stream stream)
        {
            Trace.WriteLine("GameData Saved: " + saveGameData);

            // Save the StorageData. If you want to save multiple objects out, you can 
            // always create another instance of XmlSerializer.
            serializer.Serialize(stream, saveGameData);
        }

        /// <summary>
        /// Load serialized game data.
        /// </summary>
        void Deserialize(Stream stream)
        {
            loadGameData = serializer.Deserialize(stream) as SaveGameData;
            Trace.WriteLine("GameData Loaded: " + loadGameData);
        }
        #endregion

        /// <summary>
        /// Methode servant a charger les levels grace au fichier XML
        /// </summary>
        /// <returns></returns>
        public SpriteList LoadLevel(int levelID, int nbOfPlayer)
        {
            //Crée un objet SpriteList avec toutes les données du fichier
            //Charge les informations dans la liste de sprites

            string levelXmlPath;
            // The file name joins level id, player count and 0 for easy or 1 otherwise; level 13
            // with 2 players on easy gives level1320.xml.
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
                levelXmlPath = Path.Combine("Levels", "XML", "level" + levelID + nbOfPlayer + "0.xml");
            else
                levelXmlPath = Path.Combine("Levels", "XML", "level" + levelID + nbOfPlayer + "1.xml");
            string levelPath = Path.Combine(StorageContainer.TitleLocation, levelXmlPath);

            FileStream fileStream = File.Open(levelPath, FileMode.Open, FileAccess.Read);
            XmlSerializer mySerializer = new XmlSerializer(typeof(SpriteList));
            SpriteList myTerrain = (SpriteList)mySerializer.Deserialize(fileStream);
            fileStream.Close();

            return myTerrain;
        }

        public void UpdateStorage(GameTime gameTime)
        {
            // Runs the base Game update so the storage components added above get their per-frame
            // update.
            base.Update(gameTime);
        }
    }
}
