// Stand-in for Unity's physics, rendering, animation and audio components. They keep their values and draw, simulate
// and sound nothing; an AudioSource plays for its clip's length and an Animator keeps the state that was played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public RigidbodyConstraints constraints;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// In Unity, Collider.bounds is the world box around the collider's shape; here a plain
        /// Collider gives a zero-size box at its position.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The world-space box around the collider's eight corners.
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 world = transform.TransformPoint(corner);
                    min = Vector3.Min(min, world);
                    max = Vector3.Max(max, world);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    // What OnCollisionEnter receives; the host makes one for the other collider of a contact.
    public class Collision
    {
        public Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Vector2 mainTextureOffset;

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private Material _material;

        // The renderer's own copy of its shared material, made when first asked for.
        public Material material
        {
            get
            {
                if (sharedMaterial != _material)
                {
                    _material = sharedMaterial = Instantiate(sharedMaterial);
                }
                return _material;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            Array.Resize(ref _positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// withChildren is ignored here; in Unity it also plays the child particle systems.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Pixels from the bottom left of the screen, and z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * Screen.width, (local.y / halfHeight + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    // The size of the game's window in pixels.
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920x1080 here and settable; in Unity these report the real window size and are
        /// read-only.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public class Animator : Behaviour
    {
        // The controller's default state, and how long a played state lasts before the controller goes back to it,
        // as a clip of that length with an exit transition would (0: a state lasts until the next Play).
        public string DefaultState = "";
        public float StateLength;

        private string _state = "";
        private float _playTime;
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        // The state the controller is in, as the host sees it.
        public string CurrentState => StateLength > 0f && Time.time >= _playTime + StateLength ? DefaultState : _state;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, 0, 0f);
        }

        /// <summary>
        /// layer and normalizedTime are ignored here: the state always starts from its beginning,
        /// where Unity would start it at normalizedTime.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName;
            _playTime = Time.time;
        }

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && (bool)v;

        // States are reported under the base layer, "Base Layer.<state>".
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = StringToHash("Base Layer." + CurrentState) };
        }
    }

    public class AudioClip : Object
    {
        private const int PlaceholderFrequency = 1000;

        public float length = 1f;

        /// <summary>
        /// Counts at a fixed 1000 samples per second here, where a Unity clip's sample count
        /// follows its own frequency.
        /// </summary>
        public int samples => (int)(length * PlaceholderFrequency);
        public int channels => 1;

        // Blank placeholder audio: silence.
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float maxDistance = 500f;
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup;
        private float _startTime = float.MaxValue;
        private bool _playing;

        public bool isPlaying => _playing && clip != null && (loop || Time.realtimeSinceStartup < _startTime + clip.length);

        public float time => _playing ? Mathf.Max(0f, Time.realtimeSinceStartup - _startTime) : 0f;

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _startTime = Time.realtimeSinceStartup + delay;
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

// FirstPersonMover names these two namespaces and uses nothing from them.
namespace UnityEngine.SceneManagement
{
    internal static class SceneManager
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class Namespace
    {
    }
}
