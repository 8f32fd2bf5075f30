using AlreNor.Services.DevTools.Event;
using AlreNor.Services.ExternalServices.Analytics;
using DashValley.Ui.Shop;
using UnityEngine;

/// <summary>
/// The game's entry point: starts analytics, shop, UI and stage in order, and broadcasts the mode.
/// </summary>
public class MyGameController : MonoBehaviour
{
    public static MyGameController Instance;

    public MyAdsManager _myAdsManager;
    public MyShopController _shopController;
    public MyUIController _uiController;
    public MyStageController _stageController;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        AnalyticsCenter.Init();
        _shopController.Init();
        _uiController.Init();
        _stageController.Init();
    }

    public void SetGameMode(GameMode mode)
    {
        EventDispatcher.Trigger("setGameMode", mode);
    }

    public void SetGameModeFromId(int id)
    {
        SetGameMode((GameMode)id);
    }
}
