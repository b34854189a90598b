// Stand-in for the Unity engine's render-side components (Renderer, Material, ParticleSystem, Animation,
// Animator, TrailRenderer, AudioSource): they only hold the values the game sets. Nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();

        public Color color { get; set; }

        public void SetColor(string name, Color value)
        {
            mColors[name] = value;
        }

        public Color GetColor(string name)
        {
            return mColors.TryGetValue(name, out var value) ? value : default(Color);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] materials { get; set; } = { new Material() };
        /// <summary>
        /// Returns the shared first material, while Unity's material getter gives each renderer its
        /// own copy on first access.
        /// </summary>
        public Material material { get { return materials[0]; } }

        internal override Component CloneComponent()
        {
            var copy = (Renderer)base.CloneComponent();
            copy.materials = new[] { new Material() };
            return copy;
        }
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; }
        public Color endColor { get; set; }
    }

    public class ParticleSystem : Component
    {
        private Color mStartColor;

        public MainModule main { get { return new MainModule(this); } }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system)
            {
                mSystem = system;
            }

            public Color startColor
            {
                get { return mSystem.mStartColor; }
                set { mSystem.mStartColor = value; }
            }
        }
    }

    public class Animation : Behaviour
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 17;
                foreach (char c in name)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }

        // A blank placeholder model has no animation states to play.
        public bool HasState(int layerIndex, int stateID)
        {
            return false;
        }

        public void Play(int stateNameHash)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, while Unity's AudioSource turns it false when
        /// a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
