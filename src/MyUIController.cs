/*
 * Switches the game's screens (main menu, shop, pause, end of stage, death, in-game UI and
 * tutorial) and keeps the level and infinite-score texts current. It reacts to dispatched mode and
 * score events and to pooled sound, player and stage values. It forwards play actions to
 * MyStageController, MyTimeManager and the camera. Many screen changes first run DisableAllMenu to
 * hide the menus and then turn on their own. The tutorial is shown only while the saved best stage
 * is low.
 */
using System.Collections;
using System.Collections.Generic;
using DashValley.Ui.Shop;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using TMPro;
using UnityEngine;

public class MyUIController : MonoBehaviour
{
	[HideInInspector]
	public static MyUIController Instance;

	public static string CUSTOM_EVENT_NAME = string.Empty;

	public GameObject _mainMenu;
	public GameObject _endStageMenu;
	public GameObject _pauseMenu;
	public ShopMenuController _shopMenuController;
	public GameObject _newSkinPopup;
	public GameObject _newUniqueSkinPopup;
	public DeathPanelController _deathMenuController;
	public GameObject _inGameUI;
	public MyStageController _myStageController;
	public MyTimeManager _myTimeManager;
	public PlayerController _playerController;
	public GameObject _tuto;
	public GameObject _globalLoadingPanel;
	public GameObject _androidQuitGamePanel;
	public MyCameraController _cameraController;

	public List<TextMeshProUGUI> _levelText;
	public List<TextMeshProUGUI> _infiniteScoreText;
	public List<GameObject> _soundButtonOn;
	public List<GameObject> _soundButtonOff;

	public List<GameObject> _stageModeElement;
	public List<GameObject> _infiniteModeElement;

	private ListenerRef _listenerRef;

	private int _setDashVectorEventDispatcherId;

	private ScoreSaveModule _scoreSave;

	private bool _isInShop = false;

	private IEnumerator _globalLoadingTimeout;
	
	/// <summary>
	/// The back key does nothing during a live level, that is, while the level is running and the
	/// player has neither won nor died. Otherwise it leaves the shop for home or toggles the quit
	/// panel.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (_playerController.IsRuningLevel && !(_playerController.HaveWin || _playerController.IsDie))
			{
				return;
			}
			if (_isInShop)
			{
				GoHome();
			}
			else
			{
				SwitchAndroidQuitGamePannel();
			}
		}
	}

	private void SwitchAndroidQuitGamePannel()
	{
		_androidQuitGamePanel.SetActive(!_androidQuitGamePanel.active);
	}

	/// <summary>
	/// A mode other than STAGE or INFINITE throws ArgumentOutOfRangeException.
	/// </summary>
	private void DispElementFromGameMode(GameMode newGameMode)
	{
		switch (newGameMode)
		{
			case GameMode.STAGE:
				_stageModeElement.ForEach(delegate (GameObject obj) { obj.SetActive(true); });
				_infiniteModeElement.ForEach(delegate (GameObject obj) { obj.SetActive(false); });
				break;
			case GameMode.INFINITE:
				_stageModeElement.ForEach(delegate (GameObject obj) { obj.SetActive(false); });
				_infiniteModeElement.ForEach(delegate (GameObject obj) { obj.SetActive(true); });
				break;
			default: throw new System.ArgumentOutOfRangeException(nameof(newGameMode), newGameMode, null);
		}
	}

	/// <summary>
	/// A duplicate instance returns before subscribing, so only the first one handles these events.
	/// </summary>
	private void Awake()
	{
		if (Instance != null)
		{
			Debug.LogWarning("More than one instance of MyUIController found");
			return;
		}

		Instance = this;
		_listenerRef = new ListenerRef();

		_scoreSave = UserDataSaver.AddModule<ScoreSaveModule>("score");
		EventDispatcher.Listen<GameMode>(_listenerRef, "setGameMode",
			newGameMode => DispElementFromGameMode(newGameMode), null);
		EventDispatcher.Listen<int>(_listenerRef, "newCurrentInfiniteScore", score => UpdateInfiniteScoreTexts(score));

		EventListenerCenter.GetPool("sound").SubscribeUntilDestroy<bool>("isMuted", this.gameObject, delegate (bool isMuted)
		{
			if (isMuted)
			{
				_soundButtonOn.ForEach(delegate (GameObject sb) { sb.SetActive(false); });
				_soundButtonOff.ForEach(delegate (GameObject sb) { sb.SetActive(true); });
			}
			else
			{
				_soundButtonOn.ForEach(delegate (GameObject sb) { sb.SetActive(true); });
				_soundButtonOff.ForEach(delegate (GameObject sb) { sb.SetActive(false); });
			}
		});
		EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("finish", gameObject, delegate (bool finished)
		{
			DispEndStageMenu();
		});
		// Each true value counts a started game through IncrementTotalNbGame, as well as setting
		// up the in-game UI.
		EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("isRunningLevel", gameObject, delegate (bool playerIsRunningLevel)
		{
			if (playerIsRunningLevel)
			{
				PlayerStartStage();
				_myStageController.IncrementTotalNbGame();
			}
			else
			{
				_inGameUI.SetActive(true);

				int bestStage = _scoreSave.GetBestScore("stage");
				// The tutorial stays up while the best stage is below 10, as in StartInfinite and
				// PlayerStartStage.
				_tuto.SetActive(bestStage < 10);
			}
		});
		EventListenerCenter.GetPool("stage").SubscribeUntilDestroy<int>("stageIndex", gameObject, delegate (int stageIndex)
		{
			UpdateLevelTexts(stageIndex);
		});
		EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject, delegate (bool playerIsDie)
		{
			if (playerIsDie)
			{
				_deathMenuController.StartDeathSequence();

				_inGameUI.SetActive(false);
			}
			else
			{
				_deathMenuController.SetActive(false);
			}
		});
	}

	public void StartStage()
	{
		DisableAllMenu();
		_cameraController.SetPlayingData();
		PlayerStartStage();
	}

	public void StartInfinite()
	{
		DisableAllMenu();
		_cameraController.SetPlayingData();
		int bestStage = _scoreSave.GetBestScore("stage");
		_tuto.SetActive(bestStage < 10);
	}

	/// <summary>
	/// Shows the one-based stage over the next multiple of ten, using integer division: index 4
	/// shows 5/10, index 8 shows 9/10 and index 9 shows 10/20.
	/// </summary>
	public void UpdateLevelTexts(int stageIndex)
	{
		_levelText.ForEach(delegate (TextMeshProUGUI lt)
		{
			lt.SetText((stageIndex + 1) + "/" + (((stageIndex + 1) / 10 + 1) * 10));
		});
	}

	public void UpdateInfiniteScoreTexts(int score)
	{
		_infiniteScoreText.ForEach(delegate (TextMeshProUGUI ist)
		{
			ist.SetText(string.Empty + score);
		});
	}

	public void PlayerStartStage()
	{
		_mainMenu.SetActive(false);
		_inGameUI.SetActive(true);
		int bestStage = _scoreSave.GetBestScore("stage");
		_tuto.SetActive(bestStage < 10);
		UpdateLevelTexts(_myStageController.CurrentStage);
		_myStageController.InitStageCamera();
	}

	private void DispEndStageMenu()
	{
		_endStageMenu.SetActive(true);
		_inGameUI.SetActive(false);
		_isInShop = false;
	}

	/// <summary>
	/// Puts the UI in its home state and unpauses, so time is running again when the main menu
	/// appears.
	/// </summary>
	public void Init()
	{
		HideGlobalLoading();
		_myTimeManager.UnsetPause();
		UpdateLevelTexts(_myStageController.CurrentStage);

		ActiveMainMenu();
		_endStageMenu.SetActive(false);
		_pauseMenu.SetActive(false);
		_shopMenuController.Hide();
		_newUniqueSkinPopup.SetActive(false);
		_deathMenuController.SetActive(false);
		_inGameUI.SetActive(false);
	}

	public void DispGlobalLoading()
	{
		// Stops the earlier timeout, so only the latest one can hide the panel.
		if (_globalLoadingTimeout != null)
		{
			StopCoroutine(_globalLoadingTimeout);
		}
		_globalLoadingPanel.SetActive(true);
		_globalLoadingTimeout = GlobalLoadingTimeout();
		StartCoroutine(_globalLoadingTimeout);
	}

	/// <summary>
	/// WaitForSecondsRealtime lets the 10-second timeout finish even while a pause holds the time
	/// scale at 0.
	/// </summary>
	private IEnumerator GlobalLoadingTimeout()
	{
		yield return new WaitForSecondsRealtime(10f);
		HideGlobalLoading();
	}

	public void HideGlobalLoading()
	{
		if (_globalLoadingPanel.activeSelf)
		{
			_globalLoadingPanel.SetActive(false);
		}
	}

	/// <summary>
	/// _isInShop lets the back key in Update return home from the shop.
	/// </summary>
	public void DispShopMenu()
	{
		DisableAllMenu();
		_shopMenuController.Disp();
		_tuto.SetActive(false);
		_isInShop = true;
	}
	
	public void DispShopMenu(ShopProduct sp)
	{
		DisableAllMenu();
		_shopMenuController.Disp(sp);
		_tuto.SetActive(false);
		_isInShop = true;
	}

	private void DisableAllMenu()
	{
		_mainMenu.SetActive(false);
		_newSkinPopup.SetActive(false);
		_endStageMenu.SetActive(false);
		_pauseMenu.SetActive(false);
		_shopMenuController.Hide();
		_deathMenuController.SetActive(false);
		_inGameUI.SetActive(false);
		_tuto.SetActive(false);
	}

	/// <summary>
	/// Pausing stops time through MyTimeManager. Unpausing restores the requested time scale and
	/// brings back the in-game UI, with the tutorial while the best stage is at most 10.
	/// </summary>
	public void SetPause(bool _isPaused)
	{
		if (_isPaused)
		{
			_myTimeManager.SetPause();
			_pauseMenu.SetActive(true);
			_inGameUI.SetActive(false);
			_tuto.SetActive(false);
		}
		else
		{
			_myTimeManager.UnsetPause();
			_pauseMenu.SetActive(false);
			_inGameUI.SetActive(true);

			int bestStage = _scoreSave.GetBestScore("stage");
			_tuto.SetActive(bestStage <= 10);
		}
	}

	/// <summary>
	/// Time is unpaused first. The current mode's run is then restarted and StopStage moves the
	/// camera home, and only after that are the menus swapped.
	/// </summary>
	public void GoHome()
	{
		_myTimeManager.UnsetPause();

		_myStageController.Restart();

		_myStageController.StopStage();

		// switch to menu canvas
		DisableAllMenu();
		ActiveMainMenu();
		_isInShop = false;
		_tuto.SetActive(false);
	}

	/// <summary>
	/// Hides the menus and sets the camera to home data before the main menu is shown through the
	/// popup manager.
	/// </summary>
	private void ActiveMainMenu()
	{
		DisableAllMenu();
		_cameraController.SetAndStartHomeData();
		MyPopupManager.Instance.GlobalDispPopup(_mainMenu);
	}
}
