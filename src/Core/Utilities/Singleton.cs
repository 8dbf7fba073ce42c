using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// Component singleton: the instance is the last component of this type to wake, until it is destroyed.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T instance { get; protected set; }

        public static bool instanceExists
        {
            get { return instance != null; }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
