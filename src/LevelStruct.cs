/*
 * Holds one level's identity, goals and player progress; AppController keeps these records in its
 * registry and serializes them to disk. The Level-based constructor copies the goals from a scene
 * Level, AssignSave overlays saved progress onto that record, and the Compare methods test a
 * result against the goals.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelStruct
{
    public string LevelName;
    public string SceneName;
    public string SectionName;
    public bool LevelEnabled;

    public bool LevelCompleted;
    public bool TimeCompleted;
    public bool SwingCompleted;
    /// <summary>
    /// Null means that no result has been recorded yet.
    /// </summary>
    public float? BestTime;
    public float? BestSwings;
    public int NumberOfTries;

    /// <summary>
    /// Only the constructors set these readonly goals, so AssignSave keeps the scene's goals rather
    /// than the saved ones.
    /// </summary>
    public readonly int SwingGoal;
    public readonly float TimeGoal;

    /// <summary>
    /// A direct reference to the next record in the chain, serialized along with this record.
    /// </summary>
    public LevelStruct NextLevel;
    public List<string> ConnectedLevels;

    /// <summary>
    /// Default record, returned by AppController when no level is current; its goals of 5 and 20
    /// let the checks still run.
    /// </summary>
    public LevelStruct()
    {
        SectionName = "test";
        LevelName = "level";
        SceneName = "scene";
        ConnectedLevels = new List<string>();
        LevelCompleted = false;
        TimeCompleted = false;
        SwingCompleted = false;
        LevelEnabled = true;
        SwingGoal = 5;
        TimeGoal = 20;
    }

    public LevelStruct(Level level, string section)
    {
        SectionName = section;
        LevelName = level.LevelName;
        SceneName = level.SceneName;
        ConnectedLevels = new List<string>();
        LevelEnabled = level.LevelEnabled;
        LevelCompleted = false;
        TimeCompleted = false;
        SwingCompleted = false;

        SwingGoal = level.SwingGoal;
        TimeGoal = level.TimeGoal;
    }

    public void AssignSave(LevelStruct save)
    {
        LevelEnabled = save.LevelEnabled;
        LevelCompleted = save.LevelCompleted;
        TimeCompleted = save.TimeCompleted;
        SwingCompleted = save.SwingCompleted;
        BestTime = save.BestTime;
        BestSwings = save.BestSwings;
        NumberOfTries = save.NumberOfTries;
    }

    public bool CompareSwings(int swings)
    {
        // Inclusive, so meeting the goal exactly counts: 5 swings against a goal of 5 passes.
        return swings <= SwingGoal;
    }

    public bool CompareTime(float time)
    {
        return time <= TimeGoal;
    }
}
