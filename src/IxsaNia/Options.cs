using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using EasyStorage;

namespace IxsaNia
{
    /// <summary>
    /// Holds the player's settings and saves them to and loads them from storage through
    /// EasyStorage. If any storage call throws, canSave turns off and the settings are kept in
    /// memory only.
    /// </summary>
    public class Options
    {
        public bool CanSave
        {
            get { return canSave; }
            set { canSave = value; }
        }

        // Note: optionsFilename can be any encoding, but do not use extension .sav because windows marketplace will not allow 
        // you to submit your game.  Because content manager tries to treat it as an xnb!
        public readonly string OptionsFilename = "options.xml";

        /// <summary>
        /// Container name for IO serialization
        /// </summary>
        private const string theContainerName = "Krazy Alienz";

        // for saves, stuff to save (with best intentions this is filled out in main constructor)
        private OptionsData currentDataToSave;

        // data loaded is put here first
        private OptionsData currentDataLoaded;

        /// <summary>
        /// OptionsData is serialized to XML; fields marked XmlIgnore are not written.
        /// </summary>
        private XmlSerializer serializer = new XmlSerializer(typeof(OptionsData));

        // if the device cannot save options, we use this
        private OptionsData options;

        // indicates if we can safely save
        private bool canSave = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Options"/> class.
        /// </summary>
        public Options()
        {
        }

        /// <summary>
        /// Cycles the value of Power Ups.
        /// </summary>
        public void CycleSharePowerupsValue()
        {
            options.isSharePowerups = !options.isSharePowerups;
        }

        /// <summary>
        /// Cycles the value of Power Ups.
        /// </summary>
        public void CyclePowerupsValue()
        {
            options.isPowerupsOn = !options.isPowerupsOn;
        }

        /// <summary>
        /// Cycles the value of the State Voice Value.
        /// </summary>
        public void CycleVoiceValue()
        {
            options.isVoiceOn = !options.isVoiceOn;
        }

        /// <summary>
        /// Cycles the value of the music
        /// </summary>
        public void CycleMusicValue()
        {
            options.isMusicOn = !options.isMusicOn;
        }

        /// <summary>
        /// Cycles the Audio Fx value
        /// </summary>
        public void CycleSoundFxValue()
        {
            options.isSoundFXOn = !options.isSoundFXOn;
        }

        /// <summary>
        /// Cycles the value of the show alien
        /// </summary>
        public void CycleAlienValue()
        {
            options.isShowAlien = !options.isShowAlien;
        }

        /// <summary>
        /// Cycles the type of the game.
        /// </summary>
        public void CycleGameType()
        {
            switch (options.gameType)
            {
                case (GameplayStateManager.EnumGameType.Normal):
                    options.gameType = GameplayStateManager.EnumGameType.Blaster;
                    break;
                case (GameplayStateManager.EnumGameType.Blaster):
                    options.gameType = GameplayStateManager.EnumGameType.SkillShot;
                    break;
                case (GameplayStateManager.EnumGameType.SkillShot):
                    options.gameType = GameplayStateManager.EnumGameType.Normal;
                    break;
            }
        }

        /// <summary>
        /// Cycles the type of the game.
        /// </summary>
        public void CycleGameTypeLeft()
        {
            switch (options.gameType)
            {
                case (GameplayStateManager.EnumGameType.Normal):
                    options.gameType = GameplayStateManager.EnumGameType.SkillShot;
                    break;
                case (GameplayStateManager.EnumGameType.Blaster):
                    options.gameType = GameplayStateManager.EnumGameType.Normal;
                    break;
                case (GameplayStateManager.EnumGameType.SkillShot):
                    options.gameType = GameplayStateManager.EnumGameType.Blaster;
                    break;
            }
        }

        /// <summary>
        /// Cycles the type of the game.
        /// </summary>
        public void CycleGameTypeRight()
        {
            switch (options.gameType)
            {
                case (GameplayStateManager.EnumGameType.Normal):
                    options.gameType = GameplayStateManager.EnumGameType.Blaster;
                    break;
                case (GameplayStateManager.EnumGameType.Blaster):
                    options.gameType = GameplayStateManager.EnumGameType.SkillShot;
                    break;
                case (GameplayStateManager.EnumGameType.SkillShot):
                    options.gameType = GameplayStateManager.EnumGameType.Normal;
                    break;
            }
        }

        /// <summary>
        /// Cycles the difficulty.
        /// </summary>
        public void CycleDifficulty()
        {
            switch (options.difficulty)
            {
                case (GameplayStateManager.EnumDifficulty.Easy):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Normal;
                    break;
                case (GameplayStateManager.EnumDifficulty.Normal):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Hard;
                    break;
                case (GameplayStateManager.EnumDifficulty.Hard):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Easy;
                    break;
            }
        }

        /// <summary>
        /// Cycles the difficulty.
        /// </summary>
        public void CycleDifficultyLeft()
        {
            switch (options.difficulty)
            {
                case (GameplayStateManager.EnumDifficulty.Easy):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Hard;
                    break;
                case (GameplayStateManager.EnumDifficulty.Normal):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Easy;
                    break;
                case (GameplayStateManager.EnumDifficulty.Hard):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Normal;
                    break;
            }
        }

        /// <summary>
        /// Cycles the difficulty.
        /// </summary>
        public void CycleDifficultyRight()
        {
            switch (options.difficulty)
            {
                case (GameplayStateManager.EnumDifficulty.Easy):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Normal;
                    break;
                case (GameplayStateManager.EnumDifficulty.Normal):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Hard;
                    break;
                case (GameplayStateManager.EnumDifficulty.Hard):
                    options.difficulty = GameplayStateManager.EnumDifficulty.Easy;
                    break;
            }
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>The options.</value>
        public OptionsData CurrentOptionsData
        {
            get { return (options); }
            set { options = value; }
        }

        /// <summary>
        /// Gets or sets the type of the game.
        /// </summary>
        /// <value>The type of the game.</value>
        public GameplayStateManager.EnumGameType GameType
        {
            get { return (options.gameType); }
            set { options.gameType = value ; }
        }

        /// <summary>
        /// Gets or sets the difficulty.
        /// </summary>
        /// <value>The difficulty.</value>
        public GameplayStateManager.EnumDifficulty Difficulty
        {
            get { return (options.difficulty); }
            set { options.difficulty = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is powerups on.
        /// </summary>
        /// <value><c>true</c> if this instance is powerups on; otherwise, <c>false</c>.</value>
        public bool IsPowerupsOn
        {
            get { return (options.isPowerupsOn); }
            set { options.isPowerupsOn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is voice on.
        /// </summary>
        /// <value><c>true</c> if this instance is voice on; otherwise, <c>false</c>.</value>
        public bool IsVoiceOn
        {
            get { return (options.isVoiceOn); }
            set { options.isVoiceOn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is power sharing on for co-op.
        /// </summary>
        /// <value><c>true</c> if this instance is player power up sharing on; otherwise, <c>false</c>.</value>
        public bool IsSharePowerups
        {
            get { return (options.isSharePowerups); }
            set { options.isSharePowerups = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is music on].
        /// </summary>
        /// <value><c>true</c> if [is music on]; otherwise, <c>false</c>.</value>
        public bool IsMusicOn
        {
            get { return (options.isMusicOn); }
            set { options.isMusicOn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is sound fx on].
        /// </summary>
        /// <value><c>true</c> if [is sound fx on]; otherwise, <c>false</c>.</value>
        public bool IsSoundFxOn
        {
            get { return (options.isSoundFXOn); }
            set { options.isSoundFXOn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is show alien].
        /// </summary>
        /// <value><c>true</c> if [is show alien]; otherwise, <c>false</c>.</value>
        public bool IsShowAlien
        {
            get { return (options.isShowAlien); }
            set { options.isShowAlien = value; }
        }

        /// <summary>
        /// Gets or sets the client percent.
        /// </summary>
        /// <value>The client percent.</value>
        public float ClientPercent
        {
            get { return (options.clientPercent); }
            set { options.clientPercent = value; }
        }

        /// <summary>
        /// InitOptions must run first: it sets up the default options and may turn off canSave,
        /// which decides whether a load is tried at all.
        /// </summary>
        public virtual void Initialize(ISaveDevice saveDevice)
        {
            // init options
            InitOptions(theContainerName, OptionsFilename, saveDevice);

            // after init if we can save, we can load options
            if (canSave)
            {
                // On a failed load, LoadOptions returns the defaults InitOptions set up, so
                // options is never left unset here.
                options = LoadOptions(saveDevice, theContainerName, OptionsFilename);
            }
        }

        /// <summary>
        /// Initializes the options.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="fileName">Name of the file.</param>
        private void InitOptions(string containerName, string fileName, ISaveDevice saveDevice)
        {
            // if no file exists, save one!
            // time to save default options
            // then set it...

            OptionsData op = new OptionsData(1);

            try
            {
                // On first run the defaults are written to storage, and the load in Initialize
                // then reads them back. Either way the defaults are held as a fallback until that
                // load replaces them.
                if (canSave && !saveDevice.FileExists(containerName, fileName))
                {
                    SaveOptions(op, saveDevice, containerName, fileName);
                    options = op;
                }
                else
                {
                    options = op;
                }
            }
            catch
            {
                // Any exception from the storage check or the save means the session runs on
                // defaults without storage.
                options = op;

                // truly screwed indeed
                canSave = false;
            }
        }

        /// <summary>
        /// Saves the options.
        /// </summary>
        public void SaveOptions(ISaveDevice saveDevice)
        {
            try
            { 
                SaveOptions(options, saveDevice, theContainerName, OptionsFilename);
            }
            catch
            {
                canSave = false;
            }
        }

        /// <summary>
        /// Saves the specified options.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void SaveOptions(OptionsData data, ISaveDevice saveDevice, string containerName, string fileName)
        {
            if (!canSave)
                return;

            // The data is parked in a field because EasySaveOptions is passed as a callback that
            // only takes a stream.
            currentDataToSave = data;

            // EasyStorage calls EasySaveOptions with the file's stream.
            saveDevice.Save(containerName, fileName, EasySaveOptions);
        }

        /// <summary>
        /// Saves with Easy Storage.
        /// </summary>
        /// <param name="stream">The stream.</param>
        private void EasySaveOptions(Stream stream)
        {
            // Convert the object to XML data and put it in the stream
            serializer.Serialize(stream, currentDataToSave);
        }

        /// <summary>
        /// Loads the options.
        /// </summary>
        /// <param name="saveDevice">The save device.</param>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private OptionsData LoadOptions(ISaveDevice saveDevice, string containerName, string fileName)
        {
            // never let this fail ;)
            if (!canSave)
                return (options);
            
            try
            {
                // clear last load
                currentDataLoaded = new OptionsData();

                // The callback replaces currentDataLoaded with the deserialized copy. If the load
                // throws, the defaults are returned instead.
                saveDevice.Load(containerName, fileName, EasyLoadOptions);

                // Now set saved states that resetOnLoad
                currentDataLoaded.difficulty = GameplayStateManager.EnumDifficulty.Normal;
                // Game type and difficulty are not saved (XmlIgnore), so every load sets them back
                // to Normal.
                currentDataLoaded.gameType = GameplayStateManager.EnumGameType.Normal;

                return (currentDataLoaded);
            }
            catch
            {
                canSave = false;
                return (options);
            }
        }

        /// <summary>
        /// Loads with Easy Storage.
        /// </summary>
        /// <param name="stream">The stream.</param>
        private void EasyLoadOptions(Stream stream)
        {
            // Deserialize the object from the file and return it.
            currentDataLoaded = (OptionsData)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Class to hold options data
        /// </summary>
        [Serializable]
        public struct OptionsData
        {
            /// <summary>
            /// Kept out of the XML so that game type and difficulty go back to Normal on each load.
            /// </summary>
            [XmlIgnore]
            public GameplayStateManager.EnumGameType gameType;

            [XmlIgnore]
            public GameplayStateManager.EnumDifficulty difficulty;

            public bool isPowerupsOn;
            public bool isVoiceOn;
            public bool isMusicOn;
            public bool isSoundFXOn;
            public bool isShowAlien;  
            public bool isSharePowerups;
            public float clientPercent;

            /// <summary>
            /// Initializes a new instance of the <see cref="OptionsData"/> class.
            /// </summary>
            /// <param name="i">The unused arg</param>
            public OptionsData(int i)
            {
                // The int argument only lets a struct have a custom constructor with defaults; a
                // parameterless new OptionsData() leaves every flag false and clientPercent 0.
                this.gameType = GameplayStateManager.EnumGameType.Normal;
                this.difficulty = GameplayStateManager.EnumDifficulty.Normal;
                this.isPowerupsOn = true;
                this.isVoiceOn = true;
                this.isMusicOn = true;
                this.isSoundFXOn = true;
                this.isShowAlien = true;
                this.isSharePowerups = true;
                this.clientPercent = 10;
            }
        }
    }
}
