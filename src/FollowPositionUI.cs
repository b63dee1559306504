/*
 * Moves a UI element each frame to the main camera's screen projection of positionToFollow. When
 * dontGoOverScreen is set and the point is off screen or behind the camera, the element is clamped
 * to a rectangle of maxDistanceFromScreenCenter times the half screen size. A direction arrow is
 * then rotated to point at the target and shown only in that case. Subclasses override
 * PositionUpdate to refresh positionToFollow before calling the base.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class FollowPositionUI : MonoBehaviour
{
    public Image _directionArrow;
    protected Vector3 _screenBounds;
    protected Vector3 _screenCentre = new Vector3(Screen.width, Screen.height, 0) / 2;
    internal Vector3 positionToFollow;
    public bool dontGoOverScreen = true;
    public float maxDistanceFromScreenCenter = .85f;
    public float offset = 2.75f;
    void Awake()
    {
        // Bounds are half the screen size scaled by the factor, e.g. 1920x1080 with 0.85 gives
        // (816, 459).
        _screenBounds = _screenCentre * maxDistanceFromScreenCenter;
    }

    void UpdateScreenData()
    {
        _screenCentre = new Vector3(Screen.width, Screen.height, 0) / 2;
        _screenBounds = _screenCentre * maxDistanceFromScreenCenter;
    }

    protected virtual void Update()
    {
        PositionUpdate();
    }

    protected virtual void PositionUpdate()
    {
        if (Camera.main == null)
            return;

        var playerPos = positionToFollow;
        Vector3 pos = Camera.main.WorldToScreenPoint(playerPos);

        if (dontGoOverScreen)
        {
            var isVisible = IsTargetVisible(pos);

            if (!isVisible)
            {
                var angle = 0f;
                // Recomputed so a resized screen clamps against current dimensions rather than
                // those from Awake.
                UpdateScreenData();
                GetIndicatorPositionAndAngle(ref pos, ref angle, _screenCentre, _screenBounds);

                if (_directionArrow != null)
                    _directionArrow.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
            }

            if (_directionArrow != null)
                _directionArrow.gameObject.SetActive(!isVisible);
        }

        var indicatorTransform = transform;
        indicatorTransform.position = pos;
        var pozLocale = indicatorTransform.localPosition;
        // Zeroing local z keeps the element in its canvas plane after the screen-space position is
        // applied.
        pozLocale.z = 0;
        indicatorTransform.localPosition = pozLocale;
    }

    public void SetPosition(Vector3 positionToSet, float offset = 2.75f)
    {
        this.offset = offset;
        positionToFollow = positionToSet;
    }

    public virtual bool IsTargetVisible(Vector3 screenPosition)
    {
        // Positive z means in front of the camera; screen edges count as off screen.
        return screenPosition.z > 0 && screenPosition.x > 0 && screenPosition.x < Screen.width && screenPosition.y > 0 && screenPosition.y < Screen.height;
    }

    /// <summary>
    /// Works relative to the screen centre and pushes the point along its direction onto the bounds
    /// rectangle, returning the direction angle in radians. Example: centre (960, 540), bounds
    /// (816, 459), relative point (1000, 1000) gives angle π/4 and slope 1. It is first placed at
    /// (816, 816), then clamped on y to (459, 459), and ends at (1419, 999).
    /// </summary>
    public static void GetIndicatorPositionAndAngle(ref Vector3 screenPosition, ref float angle, Vector3 screenCentre, Vector3 screenBounds)
    {
        screenPosition = screenPosition - screenCentre;
        if (screenPosition.z < 0)
        {
            // Points behind the camera project mirrored, so the vector is flipped to point the
            // right way.
            screenPosition *= -1;
        }

        angle = Mathf.Atan2(screenPosition.y, screenPosition.x);
        var slope = Mathf.Tan(angle);
        if (screenPosition.x > 0)
        {
            screenPosition = new Vector3(screenBounds.x, screenBounds.x * slope, 0);
        }
        else
        {
            screenPosition = new Vector3(-screenBounds.x, -screenBounds.x * slope, 0);
        }

        if (screenPosition.y > screenBounds.y)
        {
            screenPosition = new Vector3(screenBounds.y / slope, screenBounds.y, 0);
        }
        else if (screenPosition.y < -screenBounds.y)
        {
            screenPosition = new Vector3(-screenBounds.y / slope, -screenBounds.y, 0);
        }

        screenPosition += screenCentre;
    }
}
