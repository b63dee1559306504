/*
 * Follows a Transform instead of a fixed position by copying its position into positionToFollow
 * before the base positioning runs. When the target is null, including a destroyed Unity object,
 * the last position is kept or the object is deactivated if disableGameObjectWhenTargetLost is
 * set.
 */
using UnityEngine;

public class FollowTransformUI : FollowPositionUI
{
    Transform transformToFollow;
    public bool disableGameObjectWhenTargetLost;
    protected override void PositionUpdate()
    {
        if (transformToFollow != null)
        {
            positionToFollow = transformToFollow.position;
        }
        else
        {
            if (disableGameObjectWhenTargetLost)
                gameObject.SetActive(false);
        }
        // Runs even right after deactivation, so that frame still positions the element.
        base.PositionUpdate();
    }

    public void SetTarget(Transform target)
    {
        transformToFollow = target;
    }

    public Transform GetTarget()
    {
        return transformToFollow;
    }
}
