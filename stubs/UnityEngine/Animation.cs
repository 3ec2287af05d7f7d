// Stand-in for UnityEngine's animation (Animator, UnityEngine.Animations.ParentConstraint): the parameters set are
// stored and read back; there are no clips, so CrossFade starts nothing and the constraint moves nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetTrigger(string name) => _parameters[name] = true;
        /// <summary>
        /// CrossFade does nothing in this stub, unlike Unity, which begins a transition to the
        /// named state.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { }
    }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public class ParentConstraint : Behaviour
    {
        readonly List<ConstraintSource> _sources = new List<ConstraintSource>();
        public bool constraintActive { get; set; }
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }
        public int AddSource(ConstraintSource source)
        {
            _sources.Add(source);
            return _sources.Count - 1;
        }
    }
}
