// Stand-in for UnityEngine's ParticleSystem: whether it emits, the start colour set through its main module, and its
// sub-emitters (the particle systems on its child objects, as Unity's editor makes them); no particles, so no collisions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool _emitting;
        Color _startColor = Color.white;

        public bool isEmitting => _emitting;
        public void Play() { foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps._emitting = true; }
        public void Stop() { foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps._emitting = false; }

        public MainModule main => new MainModule(this);
        public SubEmittersModule subEmitters => new SubEmittersModule(this);

        /// <summary>
        /// Always clears the list and returns 0 in this stub, since it has no particles; Unity
        /// fills the list with the particle collisions against the given object and returns their
        /// count.
        /// </summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return 0;
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value.color; }
        }

        public struct SubEmittersModule
        {
            readonly ParticleSystem _system;
            internal SubEmittersModule(ParticleSystem system) { _system = system; }
            public ParticleSystem GetSubEmitterSystem(int index)
            {
                var children = new List<ParticleSystem>();
                foreach (Transform child in _system.transform._children)
                    if (child.GetComponent<ParticleSystem>() is ParticleSystem ps) children.Add(ps);
                return index >= 0 && index < children.Count ? children[index] : null;
            }
        }
    }

    public struct ParticleCollisionEvent { }
}
