using UnityEngine;

[CreateAssetMenu(fileName = "PoolPrefab", menuName = "Game Scriptables/Pool Prefab", order = 1)]
public class PoolPrefab : ScriptableObject
{
    public string identifier;
    public GameObject prefab;
}
