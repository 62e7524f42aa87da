/*
 * Saves and loads profiles as pretty-printed JsonUtility text, one file per slot name under
 * Application.persistentDataPath. Save writes through a temporary file and reports through
 * callbacks. TryLoad returns null for a missing or unreadable file and flags damage through an out
 * parameter; LoadProfile and the one-argument TryLoad wrap it.
 */
using System;
using System.IO;
using UnityEngine;

namespace MCStorage
{
    /// <summary>A profile stored as one JSON file (JsonUtility) in Application.persistentDataPath, named after its slot.</summary>
    [Serializable]
    public abstract class ProfileBase
    {
        public string slotName;

        public static string GetPath(string slotName)
        {
            // Example: slot "GameSlot_01" maps to GameSlot_01.json inside persistentDataPath.
            return Path.Combine(Application.persistentDataPath, slotName + ".json");
        }

        public static bool Exists(string slotName)
        {
            return File.Exists(GetPath(slotName));
        }

        public void Save(Action onSuccess = null, Action onFailure = null)
        {
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                string path = GetPath(slotName);
                // The text is written in full to the .tmp file first, so a write that fails leaves
                // the previous save untouched.
                string temp = path + ".tmp";
                File.WriteAllText(temp, JsonUtility.ToJson(this, true));
                File.Copy(temp, path, true);
                File.Delete(temp);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Saving profile {0} failed: {1}", slotName, e.Message);
                if (onFailure != null)
                {
                    onFailure();
                }
                return;
            }
            // Runs outside the try, so an exception thrown by onSuccess is not reported as a
            // failed save.
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        /// <summary>Reads the slot; the callback gets null when the slot is empty or its file is damaged.</summary>
        public static void LoadProfile<T>(string slotName, Action<T> onLoaded) where T : ProfileBase
        {
            T profile = TryLoad<T>(slotName);
            if (onLoaded != null)
            {
                onLoaded(profile);
            }
        }

        public static T TryLoad<T>(string slotName) where T : ProfileBase
        {
            bool damaged;
            return TryLoad<T>(slotName, out damaged);
        }

        public static T TryLoad<T>(string slotName, out bool damaged) where T : ProfileBase
        {
            damaged = false;
            string path = GetPath(slotName);
            // A missing file is an empty slot, not damage, so damaged stays false.
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                T profile = JsonUtility.FromJson<T>(File.ReadAllText(path));
                if (profile == null)
                {
                    damaged = true;
                    return null;
                }
                // The slot name comes from the caller, so a later Save writes back to the file it
                // was read from even if the JSON held another name.
                profile.slotName = slotName;
                return profile;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Profile {0} is damaged: {1}", slotName, e.Message);
                damaged = true;
                return null;
            }
        }

        public static void Delete(string slotName, Action onDone = null)
        {
            string path = GetPath(slotName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            // Called whether or not a file existed.
            if (onDone != null)
            {
                onDone();
            }
        }
    }
}
