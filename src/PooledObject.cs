using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object that PoolManager hands out and takes back.
/// </summary>
public class PooledObject : MonoBehaviour
{
    internal Stack<PooledObject> returnTo;
    private bool inPool;
    private Coroutine returnRoutine;

    /// <summary>
    /// Activates the object at the given place and, with a positive timeBeforeReturningToPool, returns
    /// it after that many seconds.
    /// </summary>
    public virtual void SetPoolSettings(PoolObjectSettings settings)
    {
        inPool = false;
        transform.position = settings.positionToSet;
        // A rotation left unset stays all zero.
        if (!settings.rotationToSet.Equals(default(Quaternion)))
        {
            transform.rotation = settings.rotationToSet;
        }
        gameObject.SetActive(true);

        if (settings.timeBeforeReturningToPool > 0f)
        {
            returnRoutine = StartCoroutine(ReturnAfter(settings.timeBeforeReturningToPool));
        }
    }

    /// <summary>
    /// Resets every IPooledResettable of the object and its children, deactivates it and gives it back
    /// for reuse. An object already back in the pool is left as it is.
    /// </summary>
    public virtual void ReturnPooledObjectBackToPool()
    {
        if (inPool)
        {
            return;
        }
        inPool = true;

        if (returnRoutine != null)
        {
            StopCoroutine(returnRoutine);
            returnRoutine = null;
        }

        foreach (var resettable in GetComponentsInChildren<IPooledResettable>(true))
        {
            resettable.ResetSettings();
        }

        gameObject.SetActive(false);
        returnTo?.Push(this);
    }

    private IEnumerator ReturnAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        returnRoutine = null;
        ReturnPooledObjectBackToPool();
    }
}
