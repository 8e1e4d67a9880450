using System;
using UnityEngine;

/// <summary>
/// One live instance per type. Instance returns it, else finds one in the scene, else instantiates
/// the prefab named by the class's PrefabAttribute (kept across scenes when persistent), else adds
/// the component to a new GameObject.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                instance = Create();
            }
            return instance;
        }
    }

    private static T Create()
    {
        var prefabAttribute = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
        T created = null;
        if (prefabAttribute != null)
        {
            var prefab = Resources.Load<GameObject>(prefabAttribute.Path);
            if (prefab != null)
            {
                var instanceObject = Instantiate(prefab);
                instanceObject.name = prefab.name;
                created = instanceObject.GetComponent<T>();
            }
        }
        if (created == null)
        {
            created = new GameObject(typeof(T).Name).AddComponent<T>();
        }
        if (prefabAttribute != null && prefabAttribute.Persistent)
        {
            DontDestroyOnLoad(created.gameObject);
        }
        return created;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
