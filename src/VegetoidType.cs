/*
 * Editor-creatable asset holding the pooled prefab for one vegetoid type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Vegetype", menuName = "Game Scriptables/Vegetoid Type", order = 1)]
public class VegetoidType : ScriptableObject
{
    public PoolPrefab GroundPrefabToSpawn;
}
