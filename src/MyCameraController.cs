using UnityEngine;

/// <summary>
/// Points the camera's Follow at the player while playing, at the home point in menus.
/// </summary>
public class MyCameraController : MonoBehaviour
{
    public Follow _follow;
    public Transform _player;
    public Transform _homePoint;

    public void SetPlayingData()
    {
        _follow._target = _player;
    }

    public void StartPlaying()
    {
        _follow.enabled = true;
    }

    public void SetAndStartHomeData()
    {
        _follow._target = _homePoint;
        _follow.enabled = true;
    }
}
