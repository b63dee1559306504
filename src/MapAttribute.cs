/*
 * Data-free field attribute; as a PropertyAttribute a custom drawer can key on it.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class MapAttribute : PropertyAttribute
{
}
