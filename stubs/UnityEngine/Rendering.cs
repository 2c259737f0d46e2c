// Stand-in for UnityEngine Animator, ParticleSystem, MeshRenderer, MeshFilter, Mesh, Material, Sprite and TextAsset (Unity engine): they hold the state the game gives them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        /// <summary>
        /// Any name is stored and nothing is animated, whereas Unity only sets a parameter its
        /// controller defines and drives the animation from it.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
    }

    public sealed class ParticleSystem : Component
    {
        internal readonly List<Burst> bursts = new List<Burst>();
        internal MinMaxCurve rateOverTime;
        internal MinMaxGradient startColor;
        internal readonly List<int> triggeredSubEmitters = new List<int>();
        internal bool playing;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Play(bool withChildren = true) => SetPlaying(true, withChildren);
        public void Stop() => SetPlaying(false, true);
        public void Stop(bool withChildren) => SetPlaying(false, withChildren);
        /// <summary>
        /// Only the index is recorded; no particles are emitted, unlike Unity, which spawns
        /// particles from that sub-emitter.
        /// </summary>
        public void TriggerSubEmitter(int subEmitterIndex) => triggeredSubEmitters.Add(subEmitterIndex);

        void SetPlaying(bool playing, bool withChildren)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.playing = playing;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }

            public void SetBurst(int index, Burst burst)
            {
                while (system.bursts.Count <= index)
                {
                    system.bursts.Add(default);
                }
                system.bursts[index] = burst;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;

            public Burst(float _time, MinMaxCurve _count)
            {
                time = _time;
                count = _count;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class Material : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text = "";
    }
}
