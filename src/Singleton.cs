using UnityEngine;

/// <summary>
/// The scene's T, else a new object with one.
/// </summary>
public class Singleton<T> where T : MonoBehaviour
{
    static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = Object.FindObjectOfType(typeof(T)) as T;

                if (s_Instance == null)
                {
                    s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return s_Instance;
        }
    }
}
