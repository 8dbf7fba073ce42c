namespace Core.Utilities
{
    /// <summary>
    /// Plain-class singleton: the instance is made on first use, and Init runs once on it.
    /// </summary>
    public abstract class SingletonBase<T> where T : SingletonBase<T>, new()
    {
        static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    // Stored before Init, so code reached from Init sees this instance.
                    _instance = new T();
                    _instance.Init();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the instance, so the next use makes and initializes a new one.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        protected virtual void Init()
        {
        }
    }
}
