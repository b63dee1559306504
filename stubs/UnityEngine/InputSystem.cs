// Stand-in for Unity's Input System package: actions that the host presses, releases and sets.
namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private bool pressed;
        private int pressedFrame = -1, releasedFrame = -1;
        private Vector2 value;

        public InputAction(string name) { this.name = name; }
        public string name { get; }

        /// <summary>Held, or moved off its rest value.</summary>
        public bool IsPressed() => pressed || value != Vector2.zero;
        public bool WasPressedThisFrame() => pressedFrame == Engine.frame;
        public bool WasReleasedThisFrame() => releasedFrame == Engine.frame;
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)value;

        /// <summary>Host side: pressed from the next frame on.</summary>
        public void Press()
        {
            pressed = true;
            pressedFrame = Engine.frame + 1;
        }

        /// <summary>Host side: released from the next frame on.</summary>
        public void Release()
        {
            pressed = false;
            releasedFrame = Engine.frame + 1;
        }

        /// <summary>Host side: the value that ReadValue gives, such as a stick's.</summary>
        public void Set(Vector2 newValue) => value = newValue;
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action.name };
        public InputAction ToInputAction() => action;
    }
}
