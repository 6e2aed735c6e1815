using UnityEngine;
namespace Core {
    /// <summary>
    /// Implementation of standard Singleton design pattern in Unity.
    /// </summary>
    /// <typeparam name="T">Singleton instance of type T</typeparam>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        // Static singleton instance
        private static T instance;
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static T Instance
        {
            get
            {
                // Created lazily on first access; AddComponent always attaches a new T, even if
                // Core already has one.
                if (null == instance)
                {
                    GameObject coreGameObject = GameObject.Find("Core");

                    if (null == coreGameObject)
                    {
                        coreGameObject = new GameObject();
                        coreGameObject.name = "Core";
                        // Only a Core object created here survives scene loads; one found in the
                        // scene keeps its own lifetime.
                        DontDestroyOnLoad(coreGameObject);
                    }
                    // Adding the script as a component of the "Core" object.
                    instance = coreGameObject.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}
