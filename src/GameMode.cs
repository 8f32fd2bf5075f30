/// <summary>
/// The two run modes; REWARDEDTYPE repeats the same two names.
/// </summary>
public enum GameMode
{
    STAGE,
    INFINITE,
}

public enum REWARDEDTYPE
{
    STAGE,
    INFINITE,
}
