/*
 * Field attribute for a custom property drawer, carrying an optional Type that defaults to null.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class ClassTypeAttribute : PropertyAttribute
{
    public Type targetType = null;
}
