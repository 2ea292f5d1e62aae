/*
 * Adds typed Instance access on top of the non-generic MonoSingleton and Singleton bases by going
 * through Singletons keyed by T. The persistent variants run base initialization first and then
 * call DontDestroyOnLoad.
 */
namespace NorvaFen.Tools
{
    public abstract class MonoSingleton<T> : MonoSingleton where T : MonoSingleton
    {
        public static T Instance
        {
            get { return Singletons.Get<T>(); }
            // Registers under typeof(T), not under the runtime type of the value.
            set { Singletons.RegisterSingleton(typeof(T), value); }
        }
    }

    public abstract class PersistentMonoSingleton : MonoSingleton
    {
        protected override void OnInitOrAwake()
        {
            base.OnInitOrAwake();
            DontDestroyOnLoad(this);
        }
    }

    public abstract class PersistentMonoSingleton<T> : MonoSingleton<T> where T : MonoSingleton
    {
        protected override void OnInitOrAwake()
        {
            base.OnInitOrAwake();
            DontDestroyOnLoad(this);
        }
    }

    public abstract class Singleton<T> : Singleton where T : Singleton
    {
        public static T Instance { get { return Singletons.Get<T>(); } }
    }
}
