using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    // Before the object's Awake has run, it is looked up in the scene.
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    // The first object woken is the instance; another takes over only once it is destroyed.
    public virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
    }
}
