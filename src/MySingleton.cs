/*
 * Gives each derived component a lazily resolved static Instance. The first access searches the
 * scene for a T and, if none exists, creates a GameObject named after the type with T added. Later
 * accesses return the cached one.
 */
using UnityEngine;

public abstract class MySingleton<T> : MonoBehaviour where T : MonoBehaviour {

    private static T _instance;
    public static T Instance
    {
        get
        {
            // Unity's null check also treats a destroyed object as null, so the lookup runs again
            // after the cached instance is destroyed.
            if (_instance == null)
            {
                // Find an instance in the scene if already present
                T foundInstance = FindObjectOfType<T>();
                if (foundInstance != null)
                    _instance = foundInstance;
                else
                {    // Create new instance
                    GameObject go = new GameObject(typeof(T).Name);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
