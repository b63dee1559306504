/*
 * Places pooled vegetoids at random points in a box, keeping each one at least
 * MinimumSpawnDistance from earlier spawns of the same call. Each configured type gets a random
 * count. Each vegetoid then has a limited number of random position tries and is skipped, with a
 * log message, if all of them fail. Objects come from PoolManager using the identifier of the
 * type's ground prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawningZone : MonoBehaviour
{
    public List<SpawnSettings> VegetoidTypes;
    public BoxCollider SpawningBox;

    public float MinimumSpawnDistance = 2f;
    public int MaxFindSpawnablePositionIterations = 20;

    private List<PooledObject> currentSpawns = new List<PooledObject>();

    public List<PooledObject> SpawnVegetoidsForZone()
    {
        var vegetoids = new List<PooledObject>();
        // Reset on each call, so spacing is enforced only among the spawns of this call, across
        // all types.
        currentSpawns = new List<PooledObject>();

        foreach (var type in VegetoidTypes)
        {
            // The integer Random.Range excludes MaxAmount: MinAmount 2 and MaxAmount 5 yields 2, 3
            // or 4.
            vegetoids.AddRange(CreateVegetoidsOfType(type.typeToSpawn, SpawningBox, Random.Range(type.MinAmount, type.MaxAmount)));
        }

        return vegetoids;
    }

    private List<PooledObject> CreateVegetoidsOfType(VegetoidType type, BoxCollider spawningArea, int spawningAmount)
    {
        var vegetoids = new List<PooledObject>();
        Debug.Log($"creating vegetoids of type: {type.name}");
        for (int i = 0; i < spawningAmount; i++)
        {
            int currentTries = 0;
            for (; currentTries < MaxFindSpawnablePositionIterations; currentTries++)
            {
                Vector3 randomPos = GetRandomSpawnPos(spawningArea);
                if (CanBeSpawned(randomPos))
                {
                    var pooledObject = PoolManager.Instance.GetPooledObjectScript(type.GroundPrefabToSpawn.identifier, new PoolObjectSettings { positionToSet = randomPos });
                    vegetoids.Add(pooledObject);
                    currentSpawns.Add(pooledObject);
                    break;
                }
            }
            // The counter reaches the limit only when every try failed, because a success breaks
            // out early.
            if (currentTries == MaxFindSpawnablePositionIterations)
            {
                Debug.Log($"iterated out???");
            }
        }

        return vegetoids;
    }

    private Vector3 GetRandomSpawnPos(BoxCollider spawnArea)
    {
        // Only X and Z are randomized; Y stays at the box centre height.
        var randomOffsetX = Random.Range(-spawnArea.bounds.extents.x, spawnArea.bounds.extents.x);
        var randomOffsetZ = Random.Range(-spawnArea.bounds.extents.z, spawnArea.bounds.extents.z);
        return spawnArea.bounds.center + new Vector3(randomOffsetX, 0, randomOffsetZ);
    }

    private bool CanBeSpawned(Vector3 spawnPos)
    {
        foreach (var currentSpawn in currentSpawns)
        {
            // Checks against every spawn placed so far; one close neighbour rejects the position.
            if(Vector3.Distance(currentSpawn.transform.position, spawnPos) < MinimumSpawnDistance)
            {
                return false;
            }
        }
        return true;
    }

    
}

[System.Serializable]
public class SpawnSettings
{
    public VegetoidType typeToSpawn;
    public int MinAmount;
    public int MaxAmount;
}
