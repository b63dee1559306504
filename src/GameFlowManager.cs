/*
 * Runs a game round. Starting resets the clock, replaces the per-type trackers, has every spawn
 * zone spawn its pooled objects and raises the start event. Ending resets the clock, marks the
 * state ended and returns each spawned object to its pool. RegisterNewVegetoid and
 * UnregisterVegetoid keep per-type remaining and total counts, which feed the progress fraction
 * pushed to the game UI. Each state change is forwarded to the GameUI panel when UIManager has
 * one. Update reads the F1 and F2 keys and, in a timed round, advances the clock until it ends the
 * round.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameFlowManager : Singleton<GameFlowManager>
{
    [Header("Game rounds")]
    public float RoundTime = 120f;
    public bool HasRoundTime = false;

    [Header("Spawning")]
    public List<SpawningZone> SpawnZones;
    public bool CleanPreviousCube;
    public Transform interactPoint;
    public PoolPrefab throwablePoolPrefab;

    [Header("Events")]
    public UnityEvent onGameStart;
    public UnityEvent pickup;

    /// <summary>
    /// Holds one tracker per vegetoid type. The list is replaced on each round start, so counts
    /// begin at zero.
    /// </summary>
    private List<VegetoidTypeTracker> trackers = new List<VegetoidTypeTracker>();

    private GameState currentGameState;
    /// <summary>
    /// This is the fraction of the round elapsed. For example, 30 s of a 120 s round gives 0.25. It
    /// only advances while HasRoundTime is set.
    /// </summary>
    public float GetCurrentGameRoundLerp => timeDoneInRound / RoundTime;
    private float timeDoneInRound;

    /// <summary>
    /// Holds the pooled objects returned by the spawn zones this round. ClearAllVegetoids hands
    /// each back to the pool.
    /// </summary>
    List<PooledObject> spawnedVegetoids = new List<PooledObject>();

    public GameState CurrentGameState
    {
        get => currentGameState;
        set
        {
            currentGameState = value;
            OpenGameUI?.SetGameState(value);
        }
    }

    // The in-game display, when UIManager has one open, follows the round.
    private GameUI OpenGameUI => UIManager.Instance != null ? UIManager.Instance.GetPanel<GameUI>() : null;

    public float GetTotalGenocideProgress()
    {
        int vegetoidsLeft = 0;
        int totalVegetoidsSpawned = 0;
        foreach (var vegetoidTrackerObject in trackers)
        {
            vegetoidsLeft += vegetoidTrackerObject.VegetoidsLeft.Count;
            totalVegetoidsSpawned += vegetoidTrackerObject.TotalSpawned;
        }

        // Sums the remaining and spawned counts across all types. For example, 3 left of 12
        // spawned gives 1 - 3/12 = 0.75.
        return 1f - ((float)vegetoidsLeft / (float)totalVegetoidsSpawned);
    }

    private void Start()
    {
        Singleton<GameFlowManager>.CreateSingleton(this, SetDontDestroy);
    }

    private void Update()
    {
        //Temporary game restart/start

        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Any state other than a running round starts one; a running round is ended instead.
            if (CurrentGameState != GameState.GameLoopGoing)
            {
                Debug.Log("go power rangers go");
                StartGameRound();
            }
            else
            {
                Debug.Log("end power rangers end");
                EndGameRound();
            }
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
            CreateTestThrowable(throwablePoolPrefab);
        }

        //timer, when exists
        if (CurrentGameState == GameState.GameLoopGoing && HasRoundTime)
        {
            timeDoneInRound += Time.deltaTime;
            OpenGameUI?.UpdateRoundClock(timeDoneInRound, RoundTime);
            // EndGameRound resets timeDoneInRound and leaves the running state, so this branch
            // stops after the frame that reaches RoundTime.
            if (timeDoneInRound >= RoundTime)
            {
                Debug.Log("ended game round via timer!");

                EndGameRound();
            }
        }
    }

    public void StartGameRound()
    {
        timeDoneInRound = 0f;
        CurrentGameState = GameState.GameLoopGoing;
        // Fresh trackers are created before spawning, so counts from an earlier round don't carry
        // into the progress shown below.
        this.trackers = new List<VegetoidTypeTracker>();
        CreateAllVegetoids();
        OpenGameUI?.UpdateTotalGenocideState(GetTotalGenocideProgress());
        onGameStart.Invoke();
    }

    public void EndGameRound()
    {
        timeDoneInRound = 0f;
        CurrentGameState = GameState.Ended;
        ClearAllVegetoids();
    }

    public void RegisterNewVegetoid(Vegetoid vegetoid)
    {
        Debug.Log($"registered!");
        // Trackers are matched by the type asset reference, and the first vegetoid of a type
        // creates its tracker. TotalSpawned only grows, so progress is measured against every
        // registration in the round.
        VegetoidTypeTracker tracker = trackers.Find(x => x.Type == vegetoid.type);
        if (tracker == null)
        {
            //track this type for the first time
            tracker = new VegetoidTypeTracker();
            tracker.Type = vegetoid.type;
            tracker.VegetoidsLeft = new List<Vegetoid>();
            trackers.Add(tracker);
        }

        tracker.TotalSpawned++;
        tracker.VegetoidsLeft.Add(vegetoid);
    }

    public void UnregisterVegetoid(Vegetoid vegetoid)
    {
        Debug.Log($"unregistered!");

        VegetoidTypeTracker tracker = trackers.Find(x => x.Type == vegetoid.type);
        if (tracker == null)
        {
            Debug.LogError($"should never come here!!");
            return;
        }

        // TotalSpawned is left as it is, so progress rises as the remaining list shrinks.
        tracker.VegetoidsLeft.Remove(vegetoid);

        // Unregistrations outside a running round, such as those after EndGameRound, don't push
        // progress to the UI.
        if (CurrentGameState == GameState.GameLoopGoing)
        {
            Debug.Log($"genocide progress: {Mathf.Round(GetTotalGenocideProgress() * 100)} %");
            OpenGameUI?.UpdateTotalGenocideState(GetTotalGenocideProgress());
        }
    }

    public void Pickup()
    {
        pickup?.Invoke();
    }

    private void CreateAllVegetoids()
    {
        // The list is replaced each start, and each zone's returned objects are appended in
        // SpawnZones order.
        spawnedVegetoids = new List<PooledObject>();

        foreach (var spawn in SpawnZones)
        {
            var list = spawn.SpawnVegetoidsForZone();
            spawnedVegetoids.AddRange(list);
        }
    }

    private void ClearAllVegetoids()
    {
        foreach (var vegetoid in spawnedVegetoids)
        {
            vegetoid.ReturnPooledObjectBackToPool();
        }
        spawnedVegetoids.Clear();
    }

    /// <summary>
    /// Called on F2. It takes a pooled object at interactPoint, makes its PhysicsFollower follow
    /// that point and marks it held. The pooled object must carry a Vegetoid component.
    /// </summary>
    private void CreateTestThrowable(PoolPrefab throwablePrefab)
    {
        var throwable = PoolManager.Instance.GetPooledObjectScript(throwablePrefab.identifier, new PoolObjectSettings()
        {
            positionToSet = interactPoint.transform.position,
        }).GetComponent<Vegetoid>();
        throwable.PhysicsFollower.Follow(interactPoint);
        throwable.CurrentState = VegetoidState.InHand;

        Debug.Log("Spawned new cube");
    }
}

/// <summary>
/// Holds the per-type counts for one round. VegetoidsLeft shrinks on unregister, while TotalSpawned
/// only grows.
/// </summary>
public class VegetoidTypeTracker
{
    public VegetoidType Type;
    public List<Vegetoid> VegetoidsLeft;
    public int TotalSpawned;
}
