using UnityEngine;

namespace AlreDex.Utils
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        protected virtual void Awake()
        {
            CheckInstance();
        }

        protected bool CheckInstance()
        {
            if (this == I)
            {
                return true;
            }
            // Removes only this component and leaves its GameObject in place.
            Destroy(this);
            return false;
        }

        protected virtual void Init()
        {
        }

        public static bool IsValid()
        {
            return instance != null;
        }

        protected virtual void OnDestroy()
        {
            if (this == instance)
            {
                instance = null;
            }
        }

        public static T I
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                    if (instance == null)
                    {
                        GameObject go = new GameObject();
                        go.name = typeof(T).Name;
                        DontDestroyOnLoad(go);
                        go.AddComponent<T>();
                    }
                    else
                    {
                        DontDestroyOnLoad(instance);
                        instance.Init();
                    }
                }
                return instance;
            }
        }
    }
}
