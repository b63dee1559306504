/*
 * Serializable wrappers: a bool stored in a serialized field behind a property, plus concrete bool
 * and int UnityEvent types Unity can serialize.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvonex.FPSController
{
    [Serializable]
    public class BoolValue
    {
        [SerializeField] bool isOn;
        public bool IsOn { get => isOn; set => isOn = value; }
    }

    [Serializable] public class BoolUnityEvent : UnityEvent<bool> { }
    [Serializable] public class IntUnityEvent : UnityEvent<int> { }
}
