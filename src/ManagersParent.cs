/*
 * Keeps the first registered instance and destroys the GameObject of any duplicate.
 */
using UnityEngine;

public class ManagersParent : Singleton<ManagersParent>
{
    private void Awake()
    {
        if (!Singleton<ManagersParent>.CreateSingleton(this, SetDontDestroy))
        {
            Destroy(gameObject);
        }
    }
}
