/*
 * Stand-in for the Unity engine's Animator: there are no animation clips to run, so Play only
 * records the state it was asked to play.
 */
namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        public string CurrentState { get; private set; }

        public void Play(string stateName)
        {
            CurrentState = stateName;
        }
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
    }
}
