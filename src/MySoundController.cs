/*
 * Start reads the saved flag, where a missing key counts as 0 and so as unmuted, and SwitchSound
 * inverts it, stores it as 1 or 0 and calls UserDataSaver.Cache. Both paths then run Apply, which
 * sets AudioListener.pause from the flag and passes the flag to the sound pool through
 * SetValueAndForceNotify.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

/// <summary>
/// Saved mute switch; publishes "sound"/"isMuted".
/// </summary>
public class MySoundController : MonoBehaviour
{
    private bool _isMuted;

    private void Start()
    {
        _isMuted = UserDataSaver.GetInt("isMuted", 0) == 1;
        Apply();
    }

    public void SwitchSound()
    {
        _isMuted = !_isMuted;
        UserDataSaver.SetInt("isMuted", _isMuted ? 1 : 0);
        UserDataSaver.Cache();
        Apply();
    }

    private void Apply()
    {
        AudioListener.pause = _isMuted;
        EventListenerCenter.GetPool("sound").SetValueAndForceNotify("isMuted", _isMuted);
    }
}
