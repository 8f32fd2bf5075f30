using UnityEngine;

/// <summary>
/// The death panel (revive, restart, home).
/// </summary>
public class DeathPanelController : MonoBehaviour
{
    public void StartDeathSequence()
    {
        gameObject.SetActive(true);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
