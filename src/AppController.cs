/*
 * Holds game-wide static state: a registry of level records keyed by scene name, the level being
 * played, ad pacing, the current music track and purchase flags. RegisterLevel seeds the registry
 * from the progress file on its first call, then registers each level's connected levels
 * recursively. The Mark and Complete methods update the current level's record and call Save,
 * which writes every registered record back to that same file. EnterLevel must set CurrentLevel
 * before the per-level accessors are used, because they index Levels with it. Purchases are kept
 * in PlayerPrefs as a device-bound MD5 string that HasIAP recomputes and compares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class AppController : MonoBehaviour
{
    public static string LastSectionName = null;
    public static float? LastLevelPickerPosition = 0;

    public static string CurrentLevel = null;
    public static bool LevelStarted = false;
    /// <summary>
    /// CameraFollow reads this to use a fixed speed factor of 50 while it is true.
    /// </summary>
    public static bool IsHanging = true;
    
    /// <summary>
    /// Keyed by SceneName, filled by RegisterLevel and emptied by WipeSaveData; Save writes all of
    /// its values, so every entry here is persisted.
    /// </summary>
    public static Dictionary<string, LevelStruct> Levels = new Dictionary<string, LevelStruct>();
    
    /// <summary>
    /// Counts CheckAds calls since the last shown ad; an ad is shown once it reaches _adFrequency,
    /// which is 15 until the AdFrequency remote setting replaces it.
    /// </summary>
    private static int _adCheckCount = 0;
    /// <summary>
    /// Null until the first CheckAds looks up the remove_ads purchase; SaveIAP sets it to true.
    /// </summary>
    private static bool? _adsDisabled = null;
    private static int _adFrequency = 15;
    private static bool _inLevel = false;
    private static bool _loadedRemoteSettings = false;

    /// <summary>
    /// Progress records read from disk, seeded on the first RegisterLevel; null until then and
    /// again after WipeSaveData, which makes the next RegisterLevel reload the file.
    /// </summary>
    private static List<LevelStruct> _loadedLevels;

    /// <summary>
    /// Clip name and object of the track now playing; PlayMusic compares against the name so the
    /// same track is not restarted.
    /// </summary>
    private static string _currentAudioSource;
    private static MusicSelection _currentAudioSelection;

    public static void LoadRemoteSettings()
    {
        // Only subscribes, so _adFrequency stays at 15 until remote settings arrive and raise
        // Updated.
        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    private static void HandleRemoteUpdate()
    {
        _adFrequency = RemoteSettings.GetInt("AdFrequency", 15);
    }

    public static bool CheckAds()
    {
        // The first call only looks up and caches the purchase; later calls return false at once
        // when it is set.
        if (_adsDisabled == null)
        {
            _adsDisabled = HasIAP("remove_ads");
        } else if (_adsDisabled.Value)
        {
            return false;
        }

        _adCheckCount++;

        // Example: with a frequency of 15, calls 1 to 14 return false and the 15th shows an ad if
        // one is ready; if none is ready the count keeps growing, so each later call tries again.
        if (_adCheckCount < _adFrequency)
        {
            return false;
        }

        if (!Advertisement.IsReady())
        {
            return false;
        }

        Advertisement.Show();

        // The count is reset only after an ad has actually been shown.
        _adCheckCount = 0;

        return true;

    }

    public static bool IsPlayingAd()
    {
        return Advertisement.isShowing;
    }

    public static void SetInLevel(bool inLevel)
    {
        _inLevel = inLevel;

        if (_currentAudioSelection == null)
        {
            return;
        }

        // Passes the opposite of inLevel, so leaving a level asks the current selection to muffle
        // and entering one asks it to stop.
        _currentAudioSelection.SetMuffle(!inLevel);
    }

    public static void PlayMusic(MusicSelection selection)
    {
        var source = selection.GetComponent<AudioSource>();
        // The same clip is already playing, so the new selection's object is destroyed and the
        // running track continues without restarting.
        if (_currentAudioSource == source.clip.name)
        {
            Destroy(selection.gameObject);
            return;
        }

        if (_currentAudioSelection != null)
        {
            // Destroying the previous selection's object stops the old track before the new one
            // starts.
            Destroy(_currentAudioSelection.gameObject);
        }

        _currentAudioSource = source.clip.name;
        _currentAudioSelection = selection;
        if (!_inLevel)
        {
            // A track started outside a level gets the 500 cutoff right away, because SetInLevel
            // only acts on a selection that is already current.
            _currentAudioSelection.GetComponent<AudioLowPassFilter>().cutoffFrequency = 500;
        }
        source.Play();
    }

    /// <summary>
    /// Returns the registry entry for a level and creates it the first time that level is seen. On
    /// the first call, saved records are loaded and added to Levels, and completed levels are
    /// forced to enabled. A new entry takes the active scene name as its section and copies saved
    /// progress when a record with its scene name exists; otherwise it is appended to
    /// _loadedLevels. With computeNext set, the connected levels are registered recursively and
    /// linked through NextLevel.
    /// </summary>
    public static LevelStruct RegisterLevel(Level level, bool computeNext = true)
    {
        if (_loadedLevels == null)
        {
            // Load returns null when no file exists, which leaves an empty list.
            _loadedLevels = Load() ?? new List<LevelStruct>();

            foreach (var ls in _loadedLevels)
            {
                if (ls.LevelCompleted)
                {
                    ls.LevelEnabled = true;
                }

                // Add throws if the saved list holds two records with the same scene name.
                Levels.Add(ls.SceneName, ls);
            }
        }

        // Returning a level that is already registered also ends the recursion when connected
        // levels lead back to it.
        if (Levels.ContainsKey(level.SceneName))
        {
            return Levels[level.SceneName];
        }

        var newLevel = new LevelStruct(level, SceneManager.GetActiveScene().name);

        var save = GetLevelSave(newLevel);
        if (save != null)
        {
            newLevel.AssignSave(save);
        }
        else
        {
            _loadedLevels.Add(newLevel);
        }

        Levels.Add(level.SceneName, newLevel);

        if (!computeNext)
        {
            return newLevel;
        }
        
        // Connected levels form a chain: each one becomes NextLevel of the previous one, not of
        // newLevel, and every scene name is listed in newLevel.ConnectedLevels. Only the last one
        // is registered with computeNext true, so only it expands its own connections. Example
        // with connections [A, B]: newLevel.NextLevel is A and A.NextLevel is B; if B gets a
        // NextLevel, that scene name is also added to A's ConnectedLevels.
        var lastLevel = newLevel;
        var branchLevel = new LevelStruct();
        for (var i = 0; i < level.ConnectedLevels.Count; i++)
        {
            var isRightMost = i == level.ConnectedLevels.Count - 1;
            // A null slot ends the chain, and any entries after it are ignored.
            if (level.ConnectedLevels[i] == null) break;
            lastLevel.NextLevel = RegisterLevel(level.ConnectedLevels[i].GetComponent<Level>(), isRightMost);
            lastLevel = lastLevel.NextLevel;
            newLevel.ConnectedLevels.Add(lastLevel.SceneName);

            if (i == 0)
            {
                branchLevel = lastLevel;
            }
            else if (i == 1 && lastLevel.NextLevel != null)
            {
                branchLevel.ConnectedLevels.Add(lastLevel.NextLevel.SceneName);
            }

        }

        return newLevel;
    }

    /// <summary>
    /// Counts from the saved file rather than from Levels: up to three points per record whose
    /// SectionName matches, one each for completion, the swing goal and the time goal. Returns 0
    /// when no file exists, and reads the file on every call.
    /// </summary>
    public static int GetSectionProgress(string SectionName)
    {
        var saveLevels = Load();
        if (saveLevels == null) return 0;

        var earned = 0;
        foreach (var level in saveLevels)
        {
            if (level.SectionName != SectionName) continue;

            if (level.LevelCompleted)
            {
                earned++;
            }

            if (level.SwingCompleted)
            {
                earned++;
            }

            if (level.TimeCompleted)
            {
                earned++;
            }
        }

        return earned;
    }

    public static void EnterNextLevel()
    {
        // EnterLevel switches CurrentLevel to the next scene first, so the following
        // CurrentLevelStruct call already returns the next level and that is the scene loaded.
        EnterLevel(CurrentLevelStruct().NextLevel.SceneName);

        SceneManager.LoadScene(CurrentLevelStruct().SceneName);
    }

    public static void EnterLevel(string sceneName)
    {
        CurrentLevel = sceneName;
        LevelStarted = false;
    }

    public static LevelStruct CurrentLevelStruct()
    {
        // With no current level this returns a fresh default record rather than null; a
        // CurrentLevel missing from Levels throws KeyNotFoundException.
        return CurrentLevel != null ? Levels[CurrentLevel] : new LevelStruct();
    }

    public static float GetTimeGoal()
    {
        return CurrentLevel == null ? 0 : Levels[CurrentLevel].TimeGoal;
    }

    public static int GetSwingGoal()
    {
        return CurrentLevel == null ? 0 : Levels[CurrentLevel].SwingGoal;
    }

    public static void IncrementTries()
    {
        if (CurrentLevel == null) return;

        // Changed in memory only; it is written the next time Save runs.
        Levels[CurrentLevel].NumberOfTries++;
    }

    public static void MarkSwingCount(int swings)
    {
        if (CurrentLevel == null) return;

        // A null best means no result yet, and lower is better: a best of 7 and a run of 5 stores
        // 5. The goal counts as met when swings are at or below SwingGoal.
        if (Levels[CurrentLevel].BestSwings == null || swings < Levels[CurrentLevel].BestSwings)
        {
            Levels[CurrentLevel].BestSwings = swings;
        }

        if (Levels[CurrentLevel].CompareSwings(swings))
        {
            Levels[CurrentLevel].SwingCompleted = true;
        }

        // Save rewrites the whole file on every call.
        Save();
    }

    public static void MarkTime(float time)
    {
        if (CurrentLevel == null) return;

        // Same rule as for swings: null or a faster time replaces the best, and a time at or below
        // TimeGoal meets the goal.
        if (Levels[CurrentLevel].BestTime == null || time < Levels[CurrentLevel].BestTime)
        {
            Levels[CurrentLevel].BestTime = time;
        }

        if (Levels[CurrentLevel].CompareTime(time))
        {
            Levels[CurrentLevel].TimeCompleted = true;
        }

        Save();
    }

    public static void CompleteLevelGoal(LevelGoal goal)
    {
        if (CurrentLevel == null) return;

        switch (goal)
        {
            case LevelGoal.Level:
                Levels[CurrentLevel].LevelCompleted = true;
                // Every scene listed in ConnectedLevels must already be registered, or the lookup
                // throws before Save runs.
                foreach (var connectedLevel in Levels[CurrentLevel].ConnectedLevels)
                {
                    Levels[connectedLevel].LevelEnabled = true;
                }

                break;
            case LevelGoal.Time:
                Levels[CurrentLevel].TimeCompleted = true;
                break;
            case LevelGoal.Swings:
                Levels[CurrentLevel].SwingCompleted = true;
                break;
            default:
                // Unknown enum values throw before anything is saved.
                throw new ArgumentOutOfRangeException("goal", goal, null);
        }

        Save();
    }

    public static void Save()
    {
        // Snapshot of every record in Levels, including records loaded from disk that were not
        // visited in this session.
        var levelsToSave = Levels.Select(ls => ls.Value).ToList();

        var bf = new BinaryFormatter();
        // File.Create truncates an existing file, so the file always holds exactly the current
        // list.
        var file = File.Create(Application.persistentDataPath + "/progress.dat");
        bf.Serialize(file, levelsToSave);
        file.Close();
    }

    public static List<LevelStruct> Load()
    {

        // With no file there is no progress yet, which is reported as null rather than as an empty
        // list.
        if (!File.Exists(Application.persistentDataPath + "/progress.dat"))
        {
            return null;
        }

        var bf = new BinaryFormatter();
        var file = File.Open(Application.persistentDataPath + "/progress.dat", FileMode.Open);
        // The cast throws if the file holds anything other than a list of LevelStruct.
        var loaded = (List<LevelStruct>)bf.Deserialize(file);
        file.Close();

        return loaded;
    }

    public static LevelStruct GetLevelSave(LevelStruct level)
    {
        // Linear search by scene name; _loadedLevels must be non-null, which RegisterLevel ensures
        // before calling this.
        return _loadedLevels.FirstOrDefault(ls => ls.SceneName.Equals(level.SceneName));
    }

    public static void WipeSaveData()
    {
        if (File.Exists(Application.persistentDataPath + "/progress.dat"))
        {
            File.Delete(Application.persistentDataPath + "/progress.dat");
        }

        // Clearing both makes the next RegisterLevel rebuild the registry from scratch.
        Levels.Clear();
        _loadedLevels = null;

        // Purchases in PlayerPrefs survive a wipe except in debug builds.
        if (!Debug.isDebugBuild) return;


        PlayerPrefs.DeleteAll();
    }

    public static bool HasIAP(string productIdentifier)
    {
        // The stored value counts only if it equals the hash recomputed here, and the hash
        // includes the device identifier, so a value stored on a device with a different
        // identifier does not match.
        return PlayerPrefs.HasKey(productIdentifier) && PlayerPrefs.GetString(productIdentifier) == MD5(productIdentifier);
    }

    public static void SaveIAP(string productIdentifier)
    {
        _adsDisabled = true;
        PlayerPrefs.SetString(productIdentifier, MD5(productIdentifier));
        // Any purchase also records remove_ads, so buying any product turns ads off.
        if (productIdentifier != "remove_ads")
        {
            PlayerPrefs.SetString("remove_ads", MD5("remove_ads"));
        }
        PlayerPrefs.Save();
    }

    public static string MD5(string str)
    {
        // Hashes the fixed prefix, the device identifier and then the product id as ASCII;
        // BitConverter renders the 16-byte digest as uppercase hex pairs separated by hyphens.
        str = "SALT_PLACEHOLDER" + SystemInfo.deviceUniqueIdentifier + str;
        var enc = new ASCIIEncoding();
        var bytes = enc.GetBytes(str);
        var md5 = new MD5CryptoServiceProvider();
        return BitConverter.ToString(md5.ComputeHash(bytes));
    }
}
