// Stand-in for the Unity engine: sound, particles, rendering and the camera. They keep state and make no sound or picture.
using System.Linq;

namespace UnityEngine
{
    /// <summary>A named clip that the host creates.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        private bool ownMaterial;

        /// <summary>The renderer's own copy of its material, made on first read.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material();
                    ownMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownMaterial = true;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class Camera : Behaviour
    {
        private const float FieldOfView = 60f;

        /// <summary>The first enabled camera in the scene.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        /// <summary>Pixels from the bottom left, z the depth in front; a point behind comes out mirrored with a negative z.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = Screen.height / 2f / Mathf.Tan(FieldOfView * Mathf.Deg2Rad / 2f) / local.z;
            return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
        }
    }
}
