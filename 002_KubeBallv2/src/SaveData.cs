/*
 * Tracks which of 13 levels are unlocked and stores them as XML in an Xbox storage container.
 * initialize sets the defaults in memory. findStorageDevice then starts an asynchronous chain: the
 * device selector calls deviceResults, which opens the container through xbox_load, and its
 * callback containerResults reads the file or writes a fresh one. xbox_save rewrites the file
 * after an unlock and needs that container to be open. Each of these steps catches its errors and
 * ends in showSavingDisabled, which drops the container and warns the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Xml.Serialization;

namespace KubeBallv2
{
    public class SaveData
    {
        /// <summary>
        /// One flag per level, indexed by level number; it is everything that gets serialized.
        /// </summary>
        public bool[] levelUnlocked;
    }

    public static class XmlSaveReader
    {
        public static int swag;
        public static bool unlockAllCheat;
        public static SaveData saveData;
        public static string levelFile;

        static IAsyncResult globalResult;
        static StorageDevice device;
        /// <summary>
        /// The open container that xbox_save writes to. It stays null until containerResults
        /// succeeds, and becomes null again after showSavingDisabled or a new device search.
        /// </summary>
        static StorageContainer container;

        /// <summary>
        /// Walks from index 1 and returns the index just before the first locked level; index 0 is
        /// never tested. With the defaults (only 0 and 1 unlocked) it returns 1. With every flag
        /// set, it returns the array length, 13.
        /// </summary>
        public static int highestLevelBeat()
        {
            try
            {
                for (int i = 0; i < saveData.levelUnlocked.Length; i++)
                {
                    if (i > 0 && !saveData.levelUnlocked[i])
                    {
                        return i - 1;
                    }
                }
            }
            catch
            {}

            return saveData.levelUnlocked.Length;
        }

        public static void initialize()
        {
            unlockAllCheat = false;
            levelFile = "LevelInfoKubeBall.xml";
            saveData = new SaveData();
            // 13 slots, with levels 0 and 1 unlocked from the start.
            saveData.levelUnlocked = new bool[13];
            for (int i = 0; i < saveData.levelUnlocked.Length; i++)
            {
                saveData.levelUnlocked[i] = i < 2;
            }
        }

        public static void findStorageDevice(PlayerIndex index)
        {
            try
            {
                try
                {
                    // Closes any container from an earlier search first, so the new device gets
                    // its own container.
                    if (container != null)
                    {
                        container.Dispose();
                        container = null;
                    }
                }
                catch
                { }
                // When no gamer is signed in, only a warning is shown. The container then stays
                // null, and later saves end in showSavingDisabled.
                if (Gamer.SignedInGamers[index] == null || Gamer.SignedInGamers == null || Gamer.SignedInGamers.Count == 0)
                {
                    System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                    list.Add("Got it");

                    Guide.BeginShowMessageBox("Saving Disabled - Not Signed in to Live",
                        "Please sign in to an account to load, save, and use cheat codes.\n\nTo re-enable loading and saving, go to the options screen from the main menu, and choose memory device.\n\nIf you do not then all progress will be lost.",
                        list,
                        0,
                        MessageBoxIcon.Warning,
                        null,
                        null);
                }
                else
                {
                    // The selector runs asynchronously and calls deviceResults once the player
                    // picks a device.
                    StorageDevice.BeginShowSelector(index, deviceResults, null);
                }
            }
            catch (Exception)
            {
                showSavingDisabled();
            }
        }

        public static void deviceResults(IAsyncResult result)
        {
            try
            {
                device = StorageDevice.EndShowSelector(result);
                // A null device or a disconnected one is treated like a failure.
                if (device != null && device.IsConnected)
                {
                    xbox_load();
                }
                else
                {
                    showSavingDisabled();
                }
            }
            catch (Exception)
            {
                showSavingDisabled();
            }
        }

        public static void xbox_load()
        {
            try
            {
                // Opens a container named after the level file; containerResults receives it.
                device.BeginOpenContainer(levelFile, containerResults, null);
            }
            catch (Exception)
            {
                showSavingDisabled();
            }
        }

        public static void xbox_save(Game1 game1, int newLevel)
        {
            try
            {
                // A newLevel outside the array throws and is handled like any other save failure.
                saveData.levelUnlocked[newLevel] = true;

                bool oc = false;

                // Beating level 10 also unlocks level 11, and both unlocks are announced.
                if (newLevel == 10)
                {
                    oc = true;
                    saveData.levelUnlocked[newLevel + 1] = true;
                }

                // The old file is deleted and written from scratch, so the stored XML always holds
                // the full current saveData.
                if (container.FileExists(levelFile))
                {
                    container.DeleteFile(levelFile);
                }

                using (Stream stream = container.CreateFile(levelFile))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SaveData));
                    xmlSerializer.Serialize(stream, saveData);
                }

                // The unlock overlay appears only after the write succeeds; a failed write skips
                // it.
                game1.unlockedOverlay.unlockCharacter(newLevel);

                if (oc)
                {
                    game1.unlockedOverlay.unlockCharacter(newLevel + 1);
                }
            }
            catch (Exception)
            {
                showSavingDisabled();
            }
        }

        public static void showSavingDisabled()
        {
            try
            {
                // Pauses 0.65 s before and 0.15 s after requesting the message box, blocking
                // whichever thread runs this call.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.65));

                try
                {
                    // With the container null, a later xbox_save throws and returns here until
                    // findStorageDevice runs again.
                    if (container != null)
                    {
                        container.Dispose();
                        container = null;
                    }
                }
                catch
                { }

                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                list.Add("Got it");

                Guide.BeginShowMessageBox("Saving Disabled",
                                "To re-enable loading and saving, go to the options screen from the main menu, and choose memory device.\n\nIf you do not then all progress will be lost.",
                                list,
                                0,
                                MessageBoxIcon.Warning,
                                null,
                                null);

                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.15));
            }
            catch (Exception)
            {
            }
        }

        public static void containerResults(IAsyncResult result)
        {
            try
            {
                // When a file exists, it replaces saveData as a whole, so the number of flags
                // afterwards is whatever the file holds.
                container = device.EndOpenContainer(result);

                if (container.FileExists(levelFile))
                {
                    using (Stream stream = container.OpenFile(levelFile, FileMode.Open))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(SaveData));
                        saveData = (SaveData)xmlSerializer.Deserialize(stream);
                    }
                }
                else
                {
                    // No file yet: the flags are reset to the two starting levels and written, so
                    // the next load finds a file.
                    for (int i = 0; i < saveData.levelUnlocked.Length; i++)
                    {
                        saveData.levelUnlocked[i] = i < 2;
                    }
                    using (Stream stream = container.CreateFile(levelFile))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(SaveData));
                        xmlSerializer.Serialize(stream, saveData);
                    }
                }
            }
            catch (Exception)
            {
                // Any read or write error falls back to the starting unlocks in memory, discarding
                // what was held before.
                for (int i = 0; i < saveData.levelUnlocked.Length; i++)
                {
                    saveData.levelUnlocked[i] = i < 2;
                }
                showSavingDisabled();
            }
        }
    }
}
