using UnityEngine;

/// <summary>
/// Finds the spawned pattern the player is in: the highest one whose base is not above the player.
/// </summary>
public class DeathPatternDetector : MonoBehaviour
{
    public SpawnerOverlay _spawnerOverlay;
    public Transform _player;

    public Transform GetCurrentPatternTransform()
    {
        Transform best = null;
        var parent = _spawnerOverlay.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            if (!child || child.position.y > _player.position.y) continue;
            if (best == null || child.position.y > best.position.y)
                best = child;
        }
        return best;
    }

    public string GetCurrentPattern()
    {
        var pattern = GetCurrentPatternTransform();
        return pattern == null ? string.Empty : pattern.name;
    }
}
