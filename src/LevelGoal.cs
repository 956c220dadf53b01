public enum LevelGoal
{
    Level,
    Time,
    Swings
}
