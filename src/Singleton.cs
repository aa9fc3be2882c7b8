using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// 
/// As a note, this is made as MonoBehaviour because we need Coroutines.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

    private static object _lock = new object();

    public static T Instance
    {
        get
        {
            // Lock guards the lookup only; Unity objects are still used on the main thread.
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // Duplicates are only logged; the first one found is returned.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopenning the scene might fix it.");
                        return _instance;
                    }
                }

                return _instance;
            }
        }
    }


    void Awake()
    {

        // Destroys a later copy if an instance is already cached.
        if (_instance && _instance != this)
        {
            DestroyImmediate(gameObject);
        }
    }

    protected virtual void Start()
    {
        // The instance field is assigned in Start, so before any Start runs, Instance falls back
        // to FindObjectOfType.
        _instance = GetComponent<T>();
    }
}
