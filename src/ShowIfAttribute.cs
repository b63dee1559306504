/*
 * Field attribute holding condition names, whether they combine with And or Or, and whether a
 * failed result hides the field or only disables it. It stores the constructor's values without
 * evaluating them.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class ShowIfAttribute : UnityEngine.PropertyAttribute
{
    public enum ActionOnConditionFail
    {
        DontDraw = 0,
        JustDisable = 1
    }
    public enum ConditionOperator
    {
        And,
        Or
    }

    public ActionOnConditionFail Action { get; private set; }
    public ConditionOperator Operator { get; private set; }
    public string[] Conditions { get; private set; }

    /// <summary>
    /// With params, zero conditions yields an empty array rather than null.
    /// </summary>
    public ShowIfAttribute(ActionOnConditionFail action, ConditionOperator conditionOperator, params string[] conditions)
    {
        Action = action;
        Operator = conditionOperator;
        Conditions = conditions;
    }
}
