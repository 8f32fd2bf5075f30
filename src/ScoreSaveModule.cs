using AlreNor.Services.CustomUserData;

// Saved stage index and best scores by key ("stage", "infinite"); writes are saved at once.
public class ScoreSaveModule : SaveModule
{
    public int Score
    {
        get { return GetInt("score", 0); }
        set
        {
            SetInt("score", value);
            // The best stage follows the furthest stage reached.
            if (value > GetBestScore("stage"))
                SetInt("best_stage", value);
            UserDataSaver.Cache();
        }
    }

    public int GetBestScore(string key)
    {
        return GetInt("best_" + key, 0);
    }

    public void SetBestScore(int score, string key)
    {
        SetInt("best_" + key, score);
        UserDataSaver.Cache();
    }
}
