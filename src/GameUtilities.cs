/*
 * Helpers for finding components under a transform and for toggling objects. Lookups log an error
 * and return null when the child path is missing, and the activation helpers ignore null targets.
 */
using UnityEngine;

public static class GameUtilities
{
    public static T GetT<T>(Transform root, string path) where T : MonoBehaviour
    {
        Transform tr = root.Find(path);
        if (tr == null)
        {
            Debug.LogError(string.Format("GetT Find Child Error!!! Root: {0} Child: {1}", root, path));
            // default(T) is null here because T is a MonoBehaviour.
            return default(T);
        }
        return tr.GetComponent<T>();
    }

    public static T GetTAutoAdd<T>(Transform root, string path) where T : MonoBehaviour
    {
        Transform tr = root.Find(path);
        if (tr == null)
        {
            Debug.LogError(string.Format("GetT Find Child Error!!! Root: {0} Child: {1}", root, path));
            return default(T);
        }
        return GetTAutoAdd<T>(tr.gameObject);
    }

    public static T GetTAutoAdd<T>(GameObject root) where T : MonoBehaviour
    {
        // Returns the existing component or adds one, so repeated calls on one object give the
        // same instance.
        T t = root.GetComponent<T>();
        if (t == null)
        {
            t = root.AddComponent<T>();
        }
        return t;
    }

    public static void SetActiveEx(Behaviour behaviour, bool active)
    {
        if (behaviour == null)
        {
            return;
        }
        SetActiveEx(behaviour.gameObject, active);
    }

    public static void SetActiveEx(GameObject gameObject, bool active)
    {
        if (gameObject == null)
        {
            return;
        }
        // Skips SetActive when the object is already in the requested state.
        if (gameObject.activeSelf == active)
        {
            return;
        }
        gameObject.SetActive(active);
    }
}
