/*
 * Turns Lean Touch finger callbacks into values on the "finger" pool: presses become "down", holds
 * "hold" and releases "up", each with a world position taken through Cam. A press over UI is not
 * published but raises the saved UI-click count that MyStageController sends to achievements.
 * Holds and releases are published wherever they happen.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using Lean.Touch;

using UnityEngine;

public class MyTouchController : MonoBehaviour
{
	/// <summary>
	/// The first instance to wake keeps this; later ones only log a warning.
	/// </summary>
	public static MyTouchController Instance;
	public Camera Cam;

	public int TotalNbUiClick; 

	private void Awake()
	{
		if (Instance != null)
		{
			Debug.LogWarning("More than one instance of MyTouchController found");
			return;
		}
		Instance = this;
	}

	private void Start()
	{
		TotalNbUiClick = UserDataSaver.GetInt("totalNbUiClick", 0);
		// Assignment replaces any handler already set on these callbacks.
		LeanTouch.OnFingerDown = (LeanFinger finger) =>
		{
			if (finger.IsOverGui)
			{
				IncrementTotalNbUiClick();
				return;
			}
			Vector2 pos = finger.GetWorldPosition(0f, Cam);
			FirstClick(pos);
		};

			// On held clic
		LeanTouch.OnFingerSet = delegate (LeanFinger finger)
		{
			Vector2 pos = finger.GetWorldPosition(0f, Cam);
			HoldClick(pos);
		};

			// On Release clic
		LeanTouch.OnFingerUp = delegate (LeanFinger finger)
		{
			Vector2 pos = finger.GetWorldPosition(0f, Cam);
			ReleaseClick(pos);
		};

	}

	private int IncrementTotalNbUiClick()
	{
		TotalNbUiClick++;
		UserDataSaver.SetInt("totalNbUiClick", TotalNbUiClick);
		return TotalNbUiClick;
	}

	private static void FirstClick(Vector2 _pos)
	{
		EventListenerCenter.GetPool("finger").SetValueAndForceNotify("down", _pos);
	}

	private static void HoldClick(Vector2 _pos)
	{
		EventListenerCenter.GetPool("finger").SetValueAndForceNotify("hold", _pos);
	}
	private static void ReleaseClick(Vector2 _pos)
	{
		EventListenerCenter.GetPool("finger").SetValueAndForceNotify("up", _pos);
	}

}
