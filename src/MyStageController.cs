/*
 * Runs the stage and infinite game modes: it switches modes on the dispatched "setGameMode" event,
 * reacts to the player's "haveWin", "die" and "timeToRestart" values, and starts the spawner, UI,
 * player and camera controllers together for each run. Lifetime counters for games, deaths and new
 * high scores are loaded from UserDataSaver in Awake and saved on each increment. They are sent,
 * along with player stats, to AchievementsController, whose rewards unlock shop skins. In infinite
 * mode Update spawns patterns as the player climbs and scores the height reached.
 */
using System;
using DashValley.Ui.Shop;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using UnityEngine;

public class MyStageController : MonoBehaviour
{
    public GameObject _player;

    public SpawnerOverlay _spawnerOverlay;

    public MyUIController _uiController;

    public PlayerController _playerController;

    public MyCameraController _cameraController;

    public GameSessionAnalyticController _gameSessionAnalyticController;

    public GameObject InfiniteDespawner;

    public ScoreSaveModule _scoreSave;

    public MyAdsManager _adsManager;

    /// <summary>
    /// Zero-based stage index; the level texts and IsStageModulo both add one, so index 0 is shown
    /// and tested as stage 1.
    /// </summary>
    public int CurrentStage = 0;

    public int NbStageSession = 0;

    /// <summary>
    /// Best height score of the current infinite run; UpdateInfiniteScore only ever raises it, and
    /// RestartInfiniteGame sets it back to 0.
    /// </summary>
    public int CurrentInfiniteScore;

    public int HighInfiniteScore;

    private GameMode _currentGameMode;

    /// <summary>
    /// These three lifetime counters mirror UserDataSaver keys of the same names. Awake loads them
    /// with 0 as the default, and each Increment method raises one, saves it and caches.
    /// </summary>
    private int _totalNbGame;

    private int _totalNbNewHighScore;

    private int _totalNbDeath;

    /// <summary>
    /// Reached through the "setGameMode" dispatcher event. Stage mode clears the scene, turns the
    /// infinite despawner off and spawns CurrentStage. Infinite mode turns the despawner on, clears
    /// the scene and starts infinite spawning. Any other mode is only passed on to the overlay.
    /// </summary>
    public void SetGameMode(GameMode newGameMode)
    {
        _currentGameMode = newGameMode;

        _spawnerOverlay.SetGameMode(newGameMode);

        if (_currentGameMode == GameMode.STAGE)
        {
            _spawnerOverlay.DespawnCurrentStage();
            InfiniteDespawner.SetActive(false);
            StartCoroutine(_spawnerOverlay.SpawnStage(CurrentStage));
        }
            
        else if (_currentGameMode == GameMode.INFINITE)
        {
            InfiniteDespawner.SetActive(true);
            _spawnerOverlay.DespawnCurrentStage();
            _spawnerOverlay.InitInfinite();
        }
    }

    private void Awake()
    {
        _totalNbGame = UserDataSaver.GetInt("totalNbGame", 0);
        _totalNbNewHighScore = UserDataSaver.GetInt("totalNbNewHighScore", 0);
        _totalNbDeath = UserDataSaver.GetInt("totalNbDeath", 0);

        _scoreSave = UserDataSaver.AddModule<ScoreSaveModule>("score");

        _spawnerOverlay.SetGameMode(GameMode.STAGE);

        var listenerRef = new ListenerRef();
        EventDispatcher.Listen<GameMode>(listenerRef, "setGameMode", SetGameMode);

        // On a win, achievements are checked with the counters as they stand and the session win
        // count rises. "stageNumber" is sent as CurrentStage + 2, so winning at index 4, shown as
        // stage 5, reports 6. Only the first rewarded product is unlocked.
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("haveWin", gameObject, delegate (bool playerHaveWin)
        {
            UserDataSaver.Cache();
            if (playerHaveWin)
            {
                CheckAchievements();

                NbStageSession++;
                
                AchievementsController
                    .SetUserValueAndClaim("stageNumber", CurrentStage + 2)
                    .Then(delegate(AchievementReward rewards) {
                        MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
                    });
            }
        });

        EventListenerCenter.GetPool("stageController").SubscribeUntilDestroy<bool>("timeToRestart", gameObject, delegate (bool timeToRestart)
        {
            Restart();
        });

        // Achievements are checked before this death is counted, so they get the previous death
        // total. The death count is then saved, and "newScore" is dispatched whether or not the
        // saved "infinite" best was beaten.
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject, delegate (bool playerIsDie)
        {
            UserDataSaver.Cache();
            if (playerIsDie)
            {
                CheckAchievements();
                
                IncrementTotalNbDeath();

                // Only a strictly greater score counts: with a best of 7, a run of 9 saves 9,
                // dispatches "newHighScore" and raises the new-record counter, while a run of 7
                // does none of this.
                if (CurrentInfiniteScore > _scoreSave.GetBestScore("infinite"))
                {
                    _scoreSave.SetBestScore(CurrentInfiniteScore, "infinite");
                    
                    AchievementsController.SetUserValueAndClaim("infiniteHighScore", CurrentInfiniteScore).Then(delegate(AchievementReward rewards)
                    {
                        foreach (var item in rewards.Products)
                        {
                            MyShopController.Instance.NewSkinUnlock(item);
                        }
                    }).Catch(Debug.LogError);

                    EventDispatcher.Trigger("newHighScore", CurrentInfiniteScore);

                    IncrementTotalNbNewHighScore();
                }

                EventDispatcher.Trigger("newScore", CurrentInfiniteScore);

                UserDataSaver.Cache();
            }
        });
    }

    /// <summary>
    /// Pushes six running totals to their achievements without waiting for the claims. When a claim
    /// resolves, its callback unlocks the first product of the reward.
    /// </summary>
    private void CheckAchievements()
    {
        AchievementsController.SetUserValueAndClaim("totalNbNewHighScore", _totalNbNewHighScore).Then(delegate(AchievementReward rewards)
        {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
        });

        AchievementsController.SetUserValueAndClaim("totalNbGame", _totalNbGame).Then(delegate(AchievementReward rewards)
        {
            Debug.Log("AchievementsController.SetUserValueAndClaim THEN -> reward : " + rewards.Products[0].Name);
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
        });

        AchievementsController.SetUserValueAndClaim("totalNbDeath", _totalNbDeath).Then(delegate (AchievementReward rewards)
        {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
        });

        AchievementsController.SetUserValueAndClaim("totalSlowmoDuration", (int)_playerController.TotalSlowmoDuration).Then(delegate (AchievementReward rewards)
        {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
        });

        AchievementsController.SetUserValueAndClaim("totalNbBounce", _playerController.TotalNbBounce).Then(delegate (AchievementReward rewards)
        {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
        });

        AchievementsController.SetUserValueAndClaim("totalNbUiClick", MyTouchController.Instance.TotalNbUiClick).Then(delegate (AchievementReward rewards)
        {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0]);
        });
    }

    private int IncrementTotalNbDeath()
    {
        _totalNbDeath++;
        UserDataSaver.SetInt("totalNbDeath", _totalNbDeath);
        UserDataSaver.Cache();
        return _totalNbDeath;
    }
    
    private int IncrementTotalNbNewHighScore()
    {
        _totalNbNewHighScore++;
        UserDataSaver.SetInt("totalNbNewHighScore", _totalNbNewHighScore);
        UserDataSaver.Cache();
        return _totalNbNewHighScore;
    }

    private void Update()
    {
        if (_currentGameMode.Equals(GameMode.INFINITE))
        {
            SpawnInfinitePatternRoutine();
            UpdateInfiniteScore();
        }
    }

    /// <summary>
    /// Checks whether the one-based stage number falls on a repeating schedule that starts at
    /// offset. Numbers below offset give false, and offset is reduced modulo modulo so the schedule
    /// stays aligned. With modulo 5 and offset 3, indexes 2 and 7 (numbers 3 and 8) give true and
    /// index 1 gives false. With offset 7, the first match is at number 7, then 12. A modulo of 0
    /// throws DivideByZeroException.
    /// </summary>
    public bool IsStageModulo(int modulo, int offset = 0)
    {
        var num = CurrentStage + 1;
        if (num < offset)
            return false;
        offset %= modulo;
        return (num - offset) % modulo == 0;
    }

    public bool IsStageSessionModulo(int modulo, int offset = 0)
    {
        var num = NbStageSession;
        if (num < offset)
            return false;
        offset %= modulo;
        return (num - offset) % modulo == 0;
    }

    public bool IsTryStageModulo(int modulo, int offset = 0)
    {
        var num = _totalNbGame;
        if (num < offset)
            return false;
        offset %= modulo;
        return (num - offset) % modulo == 0;
    }
    

    /// <summary>
    /// A pattern is wanted when the last pattern's height is within 2 of zero, or at most 5 units
    /// above the player. It is spawned only if PatternIsSpawned also returns true. With the player
    /// at y 40, a last pattern at 44 triggers a spawn and one at 46 waits.
    /// </summary>
    private void SpawnInfinitePatternRoutine()
    {
        var spawnPatternCondition = false;
        
        if (Math.Abs(_spawnerOverlay.LastPatternHeight()) < 2)
            spawnPatternCondition = true;
        else
            spawnPatternCondition = (_spawnerOverlay.LastPatternHeight() <= _player.transform.position.y + 5f);
        
        if (spawnPatternCondition && _spawnerOverlay.PatternIsSpawned())
        {
            _spawnerOverlay.SpawnInfiniteOnePattern();
        }
    }

    /// <summary>
    /// Gives one point per 30 units of height, rounded down, and never lowers the score within a
    /// run: y 95 gives 3, and falling back to y 50 keeps 3. The event fires every frame even when
    /// the score is unchanged.
    /// </summary>
    private void UpdateInfiniteScore()
    {
        var score = Mathf.FloorToInt(_player.transform.position.y / 30);
        CurrentInfiniteScore = score > CurrentInfiniteScore ? score : CurrentInfiniteScore;

        EventDispatcher.Trigger("newCurrentInfiniteScore", CurrentInfiniteScore);
    }
    
    public void Init()
    {
        CurrentStage = _scoreSave.Score;
        StartStageGame(CurrentStage);
        _uiController.GoHome();
    }

    public int IncrementTotalNbGame()
    {
        _totalNbGame++;
        UserDataSaver.SetInt("totalNbGame", _totalNbGame);
        UserDataSaver.Cache();
        return _totalNbGame;
    }

    /// <summary>
    /// The index is also saved as the module's Score and published as "stageIndex" on the "stage"
    /// pool, which MyUIController uses to refresh its level texts.
    /// </summary>
    public void SetCurrentStage(int _stageIndex)
    {
        CurrentStage = _stageIndex;
        _scoreSave.Score = CurrentStage;
        EventListenerCenter.GetPool("stage").SetValueAndForceNotify("stageIndex", CurrentStage);
    }

    public void UpStageIndex()
    {
        CurrentStage++;
    }

    public void StartNextStage()
    {
        StartStageGame(CurrentStage + 1);
    }

    /// <summary>
    /// Stage mode passes true, so the stage already in the scene is reused rather than respawned.
    /// </summary>
    public void Restart()
    {
        if (_currentGameMode.Equals(GameMode.INFINITE))
            RestartInfiniteGame();
        if (_currentGameMode.Equals(GameMode.STAGE))
            StartStageGame(CurrentStage, true);
    }

    public void AbortStage()
    {
        EventDispatcher.Trigger("restartGame", true);
    }

    /// <summary>
    /// With _saveStage true the scene is neither despawned nor respawned. Either way the index is
    /// saved, UI, player and camera restart, and the in-game UI is shown through the popup manager.
    /// </summary>
    public void StartStageGame(int _stageIndex, bool _saveStage = false)
    {
        if (!_saveStage)
        {
            _spawnerOverlay.DespawnCurrentStage();
            StartCoroutine(_spawnerOverlay.SpawnStage(_stageIndex));
        }
        SetCurrentStage(_stageIndex);
        StartOneGame();
        MyPopupManager.Instance.GlobalDispPopup(_uiController._inGameUI);
    }

    public void RestartInfiniteGame()
    {
        _spawnerOverlay.DespawnCurrentStage();
        CurrentInfiniteScore = 0;
        _uiController.StartStage();
        _playerController.StartStage();
        _cameraController.StartPlaying();
        _spawnerOverlay.InitInfinite();
        MyPopupManager.Instance.GlobalDispPopup(_uiController._inGameUI);
    }


    public void StartOneGame()
    {
        MyGameController.Instance.SetGameMode(GameMode.STAGE);
        _uiController.StartStage();
        _playerController.StartStage();
        _cameraController.StartPlaying();
    }

    public void Revive()
    {
        EventDispatcher.Trigger("revive", true);
        _playerController.Revive();
        _cameraController.StartPlaying();
    }

    /// <summary>
    /// When the ad promise resolves, the player is revived and "rewardedPlayed" is dispatched with
    /// the type matching the current mode.
    /// </summary>
    public void StartRewardedToRevive()
    {
        _adsManager.StartRewarded().Then(delegate (bool watched)
        {
            Revive();

            if (_currentGameMode.Equals(GameMode.STAGE))
                EventDispatcher.Trigger("rewardedPlayed", REWARDEDTYPE.STAGE);
            if (_currentGameMode.Equals(GameMode.INFINITE))
                EventDispatcher.Trigger("rewardedPlayed", REWARDEDTYPE.INFINITE);
        });
    }

    public void StopStage()
    {
        if (_currentGameMode.Equals(GameMode.INFINITE))
            RestartInfiniteGame();
        _cameraController.SetAndStartHomeData();
    }

    public void InitStageCamera()
    {
        _cameraController.SetPlayingData();
    }
}
