/*
 * Fires the assigned UnityEvent whenever this component is enabled or Trigger is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventTrigger : MonoBehaviour
{
	public UnityEvent eventToTrigger;

	private void OnEnable()
	{
		Trigger();
	}

	public void Trigger()
	{
		eventToTrigger?.Invoke();
	}
}
