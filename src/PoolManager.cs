using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out pooled objects by identifier, reusing the ones that came back before instantiating new
/// ones.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
    [SerializeField] private List<PoolPrefab> poolPrefabs;

    private Dictionary<string, Stack<PooledObject>> returnedObjects = new Dictionary<string, Stack<PooledObject>>();

    private void Awake()
    {
        Singleton<PoolManager>.CreateSingleton(this, SetDontDestroy);
    }

    public PooledObject GetPooledObjectScript(string identifier, PoolObjectSettings settings)
    {
        var poolPrefab = poolPrefabs.Find(x => x.identifier == identifier);
        if (poolPrefab == null)
        {
            Debug.LogError($"no pool prefab with identifier: {identifier}");
            return null;
        }

        if (!returnedObjects.TryGetValue(identifier, out var returned))
        {
            returned = new Stack<PooledObject>();
            returnedObjects.Add(identifier, returned);
        }

        var pooledObject = returned.Count > 0 ? returned.Pop() : Instantiate(poolPrefab.prefab).GetComponent<PooledObject>();
        pooledObject.returnTo = returned;
        pooledObject.SetPoolSettings(settings);
        return pooledObject;
    }
}
