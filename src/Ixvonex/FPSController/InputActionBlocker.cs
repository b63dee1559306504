/*
 * Pairs one input action with a list of actions it blocks and answers whether a given action is
 * among the blocked ones. The name field is copied from the paired action's asset name through
 * UpdateClassName.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Ixvonex.FPSController
{
    [System.Serializable]
    public class InputActionBlocker
    {
        #region Serialized fields

        [SerializeField, HideInInspector] private string name;
        [SerializeField] private InputActionReference action;
        [Tooltip("If the selected action is active, the actions from the blocked actions can't activate")]
        [SerializeField] private List<InputActionReference> blockedActions;

        public string Name { get => name; set => name = value; }
        public InputActionReference Action { get => action; }
        public List<InputActionReference> BlockedActions { get => blockedActions; }

        #endregion


        #region Public methods
        public void UpdateClassName()
        {
            // With no action assigned, the stored name is left unchanged rather than cleared.
            if (action == null)
                return;

            name = action.name.ToString();
        }
        public bool IsInBlockedActions(InputAction action)
        {
            return IsInActions(action, blockedActions);
        }

        #endregion


        #region Private methods
        private bool IsInActions(InputAction action, List<InputActionReference> actions)
        {
            // Linear scan in list order that stops at the first match; an empty list yields false.
            for (int a = 0; a < actions.Count; a++)
            {
                // Each reference is resolved to its InputAction and compared with the argument by
                // reference.
                if (actions[a].ToInputAction() == action)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
