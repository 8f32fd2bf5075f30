using UnityEngine;

/// <summary>
/// Records how the player died from its last collision with a Death-tagged object, and exposes the
/// current pattern from a DeathPatternDetector.
/// </summary>
public class DeathAnalytic : MonoBehaviour
{
    public DeathPatternDetector _deathPatternDetector;
    private GameObject _lastCollideObject;
    string _deathCause = string.Empty;

    public Transform GetPreviousPattern()
    {
        return _deathPatternDetector.GetCurrentPatternTransform();
    }

    public string GetCurrentPattern()
    {
        return _deathPatternDetector.GetCurrentPattern();
    }

    public string GetDeathCause()
    {
        return _deathCause;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        _lastCollideObject = collision.gameObject;
        // Other collisions replace the last collided object but keep the previous cause; before
        // any Death collision the cause is empty.
        if(_lastCollideObject.CompareTag("Death"))
        {
            if(_lastCollideObject.name == "BottomDeathTrigger")
            {
                _deathCause = "OutScreen";
            }
            else
            {
                _deathCause = "Spike";
            }
        }
    }
}
