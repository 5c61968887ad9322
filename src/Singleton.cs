using UnityEngine;

/// <summary>
/// Caches the scene instance through a weak reference, so a destroyed or collected object leads to
/// a new scene search.
/// </summary>
public static class Singleton<T> where T : MonoBehaviour
{
    static System.WeakReference weakReference;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (weakReference == null)
            {
                weakReference = new System.WeakReference(null);
            }

            T instance = weakReference.Target as T;

            if (instance == null)
            {
                // Searches the whole scene on every miss, including each access while no instance
                // exists.
                instance = (Object.FindObjectOfType(typeof(T)) as T);
                
                if(instance == null)
                {
                    Debug.LogError("An instance of " + typeof(T) + 
                                   " is needed in the scene, but there is none.");
                }
                // A null result is cached too, so the next access searches again.
                weakReference.Target = instance;
            }

            return instance;
        }
    }
}
