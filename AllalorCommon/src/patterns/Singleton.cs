namespace allalor.common.patterns
{
    using System;

    /// <summary>
    /// Plain (non-MonoBehaviour) singleton: the single instance is created on first access through
    /// the derived class's constructor, which may be non-public.
    /// </summary>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        private static readonly Lazy<T> s_Instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        /// <summary>
        /// The instance, created on first access.
        /// </summary>
        public static T Instance
        {
            get { return s_Instance.Value; }
        }
    }
}
