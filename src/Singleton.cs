using UnityEngine;

/// <summary>
/// One live instance per type. A destroyed instance compares equal to null, so it no longer holds the
/// place.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public bool SetDontDestroy = true;

    public static T Instance { get; private set; }

    /// <summary>
    /// True when instance is now the live instance; false when another live instance holds it.
    /// </summary>
    public static bool CreateSingleton(T instance, bool setDontDestroy)
    {
        if (Instance != null && Instance != instance)
        {
            return false;
        }

        Instance = instance;
        if (setDontDestroy)
        {
            DontDestroyOnLoad(instance.gameObject);
        }
        return true;
    }
}
