/*
 * Tracks the mode from setGameMode events and three player-pool keys, all tied to this object's
 * lifetime, and reports to GameEvents.
 */
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using UnityEngine;

/// <summary>
/// Reports each run's start and end (death or win) to GameEvents.
/// </summary>
public class GameSessionAnalyticController : MonoBehaviour
{
    public MyStageController _stageController;
    public DeathAnalytic _deathAnalytic;

    private GameMode _gameMode;
    private ListenerRef _listenerRef;

    private void Awake()
    {
        _listenerRef = new ListenerRef();
        // Until the first setGameMode event, the mode keeps its default, STAGE.
        EventDispatcher.Listen<GameMode>(_listenerRef, "setGameMode", mode => _gameMode = mode, gameObject);

        var player = EventListenerCenter.GetPool("player");
        player.SubscribeUntilDestroy<bool>("isRunningLevel", gameObject, running =>
        {
            // Only true values report; a false notification on any of the three keys does nothing.
            if (running)
                GameEvents.StartGame(_gameMode.ToString(), _stageController.CurrentStage);
        });
        player.SubscribeUntilDestroy<bool>("die", gameObject, die =>
        {
            // The reason is the death cause, a space, then the pattern.
            if (die)
                GameEvents.EndGame(COMPLETION_STATUS.FAIL, Score(),
                    _deathAnalytic.GetDeathCause() + " " + _deathAnalytic.GetCurrentPattern());
        });
        player.SubscribeUntilDestroy<bool>("haveWin", gameObject, win =>
        {
            if (win)
                GameEvents.EndGame(COMPLETION_STATUS.COMPLETE, Score(), string.Empty);
        });
    }

    private int Score()
    {
        // Infinite mode reports the infinite score, stage mode the stage number; for example,
        // stage 4 gives 4.
        return _gameMode == GameMode.INFINITE ? _stageController.CurrentInfiniteScore : _stageController.CurrentStage;
    }
}
