/*
 * Places pattern prefabs as children stacked one above the other at the running height _top, which
 * grows by _patternHeight for each pattern. SpawnStage returns a coroutine that places a seeded
 * set of patterns, one per frame, and then the finish. DespawnCurrentStage destroys everything
 * placed and bumps _generation so that an unfinished coroutine stops. Endless play calls
 * InitInfinite, then SpawnInfiniteOnePattern as needed, and reads LastPatternHeight to find the
 * top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks pattern prefabs upward under its own transform: a whole stage, or one endless pattern at a time.
/// </summary>
public class SpawnerOverlay : MonoBehaviour
{
    public List<GameObject> _patternPrefabs;
    public GameObject _finishPrefab;
    public float _patternHeight = 10f;

    private readonly List<GameObject> _spawned = new List<GameObject>();
    private readonly System.Random _random = new System.Random();
    private GameMode _gameMode;
    private float _top;
    /// <summary>
    /// Each routine keeps the value it started with and stops once this differs.
    /// </summary>
    private int _generation;
    private bool _spawning;

    public void SetGameMode(GameMode mode)
    {
        _gameMode = mode;
    }

    /// <summary>
    /// The generation is taken now, so a later DespawnCurrentStage stops this spawn.
    /// </summary>
    public IEnumerator SpawnStage(int stageIndex)
    {
        // These run at the call, even before the returned routine is iterated.
        _spawning = true;
        _top = 0f;
        return SpawnStageRoutine(stageIndex, _generation);
    }

    private IEnumerator SpawnStageRoutine(int stageIndex, int generation)
    {
        // Seeding with the stage index gives the same layout each time a stage is played; stage 4
        // places 3 + 4/2 = 5 patterns, then the finish.
        var random = new System.Random(stageIndex);
        int count = 3 + stageIndex / 2;
        for (int i = 0; i < count; i++)
        {
            if (generation != _generation) yield break;
            Spawn(_patternPrefabs[random.Next(_patternPrefabs.Count)]);
            yield return null;
        }
        if (generation != _generation) yield break;
        Spawn(_finishPrefab);
        _spawning = false;
    }

    public void DespawnCurrentStage()
    {
        _generation++;
        _spawning = false;
        foreach (var pattern in _spawned)
            Destroy(pattern);
        _spawned.Clear();
        _top = 0f;
    }

    public void InitInfinite()
    {
        // Only the height is reset, and patterns already placed stay in place.
        _top = 0f;
    }

    public void SpawnInfiniteOnePattern()
    {
        Spawn(_patternPrefabs[_random.Next(_patternPrefabs.Count)]);
    }

    public float LastPatternHeight()
    {
        // This gives 0 while nothing is stacked; otherwise it gives the world height of the next
        // free slot, so with y = 2 and three patterns of height 10 it gives 32.
        return _top == 0f ? 0f : transform.position.y + _top;
    }

    public bool PatternIsSpawned()
    {
        return !_spawning;
    }

    private void Spawn(GameObject prefab)
    {
        var pattern = Instantiate(prefab, transform);
        pattern.name = prefab.name;
        pattern.transform.localPosition = new Vector3(0f, _top, 0f);
        pattern.SetActive(true);
        _spawned.Add(pattern);
        // The step is fixed, whatever the size of the prefab.
        _top += _patternHeight;
    }
}
