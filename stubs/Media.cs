// Stand-in for Unity's rendering, audio, effects and UI (Renderer, LineRenderer, SpriteRenderer, TextMesh,
// Shader, Material, ParticleSystem, Animator, AudioSource, Canvas, CanvasGroup, RectTransform,
// UnityEngine.UI, TextMesh Pro and the PostProcessing GraphicsUtils): they hold their values only;
// nothing is drawn and no sound is made.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        public Material material;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }

        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    public sealed class Sprite : Object { }

    public class Texture : Object { }

    public sealed class TextMesh : Component
    {
        public string text;
    }

    // Find knows the shaders the host lists in Host.BuiltInShaders, as a build holds only some.
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static Shader Find(string shaderName) => Host.BuiltInShaders.Contains(shaderName) ? new Shader { name = shaderName } : null;

        public static int PropertyToID(string propertyName)
        {
            if (!Ids.TryGetValue(propertyName, out var id)) Ids[propertyName] = id = Ids.Count + 1;
            return id;
        }
    }

    public sealed class Material : Object
    {
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        /// <summary>
        /// The shader argument is ignored and not kept, whereas a Unity material keeps it as its
        /// shader.
        /// </summary>
        public Material(Shader shader) { }

        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(int id) => _floats.TryGetValue(id, out var value) ? value : 0;
    }

    public sealed class ParticleSystem : Component
    {
        Vector3 _shapeScale = Vector3.one;
        int _maxParticles = 1000;

        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public ShapeModule shape => new ShapeModule(this);
        public MainModule main => new MainModule(this);

        // The modules write through to their system, as Unity's do.
        public struct ShapeModule
        {
            readonly ParticleSystem _system;
            internal ShapeModule(ParticleSystem system) { _system = system; }
            public Vector3 scale { get => _system._shapeScale; set => _system._shapeScale = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public int maxParticles { get => _system._maxParticles; set => _system._maxParticles = value; }
        }
    }

    public sealed class Animator : Behaviour
    {
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Component
    {
        float _alpha = 1;

        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class RectTransform : Component
    {
        public Vector2 anchorMin, anchorMax, sizeDelta;

        public Vector3 localPosition
        {
            get => transform.localPosition;
            set => transform.localPosition = value;
        }
    }
}

namespace UnityEngine.UI
{
    public sealed class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    public sealed class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : System.Attribute { }
}

namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// This always calls Object.Destroy, so the object goes only at the end of a frame. The
        /// post-processing library's version skips null and, in the editor outside play mode,
        /// destroys at once with DestroyImmediate.
        /// </summary>
        public static void Destroy(Object obj) => Object.Destroy(obj);
    }
}

namespace TMPro
{
    public sealed class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
        public UnityEngine.Color color = new UnityEngine.Color(1, 1, 1);

        public float alpha
        {
            get => color.a;
            set => color.a = value;
        }

        public void SetText(string value) => text = value;
    }
}
