/*
 * Data-free PropertyAttribute; with no AttributeUsage it may be applied to any target.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{


}
