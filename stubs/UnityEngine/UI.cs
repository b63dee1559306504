// Stand-in for Unity's UI and TextMeshPro packages: they keep their values and draw nothing.
namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        [SerializeField] private float m_Value;
        /// <summary>Clamped to 0..1.</summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField] private float m_FillAmount = 1f;
        [field: SerializeField] public Color color { get; set; } = Color.white;
        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MonoBehaviour
    {
        [field: SerializeField] public string text { get; set; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        [field: UnityEngine.SerializeField] public string text { get; set; }
    }
}
