/*
 * Static helpers and extension methods for Unity objects: swapping values, fetching or adding
 * components, waiting in unscaled time, toggling and searching arrays of GameObjects, finding
 * child transforms by name, and converting between 2D and 3D vectors.
 */
using System.Collections;
using UnityEngine;

public static class HF_Utils
{
    public static void Swap<T>(ref T left, ref T right)
    {
        T temp = left;
        left = right;
        right = temp;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        
        if (comp == null && go != null)
        {
            comp = go.AddComponent<T>();
        }

        return comp;
    }

    /// <summary>
    /// Measures time with realtimeSinceStartup, so the wait continues while Time.timeScale is 0;
    /// the outer loop runs only once.
    /// </summary>
    public static IEnumerator WaitForRealTime(float delay)
    {
        while (true)
        {
            float pauseEndTime = Time.realtimeSinceStartup + delay;
            while (Time.realtimeSinceStartup < pauseEndTime)
            {
                yield return 0;
            }
            break;
        }
    }

    /// <summary>
    /// Multiplies by 0.1: 15.dcsec() is 1.5f.
    /// </summary>
    public static float dcsec(this int i)
    {
        return i * 0.1f;
    }
    
    public static float dcsec(this float i)
    {
        return i * 0.1f;
    }

    /// <summary>
    /// Sets every object to state except the exclusion, which gets the opposite; e.g. state false
    /// with exclusion B turns B on and all the others off.
    /// </summary>
    public static void SetActiveAllExcept(this GameObject[] objects, bool state, GameObject exclusion = null)
    {
        foreach(GameObject obj in objects)
        {
            if(obj != exclusion)
            {
                obj.SetActive(state);
            }
            else
            {
                obj.SetActive(!state);
            }
        }
    }

    public static void SetActiveAll(this GameObject[] objects, bool state)
    {
        foreach(GameObject obj in objects)
        {
            if(obj != null)
                obj.SetActive(state);
        }
    }

    /// <summary>
    /// Returns the first non-null object whose own activeSelf flag, not its hierarchy state, equals
    /// state, or null if none matches.
    /// </summary>
    public static GameObject GetActive(this GameObject[] objects, bool state = true)
    {
        foreach(GameObject obj in objects)
            if(obj != null && obj.activeSelf == state)
                return obj;

        return null;
    }

    /// <summary>
    /// Copies the list to an array and uses the array overload.
    /// </summary>
    public static GameObject GetActive(this System.Collections.Generic.List<GameObject> objects, bool state = true)
    {
        return objects.ToArray().GetActive(state);
    }


    /// <summary>
    /// Returns the first direct child whose name starts with name; a length of -1 compares the
    /// whole of name.
    /// </summary>
    public static Transform GetSubstringedChild(this Transform transform, string name, int length = -1)
    {
        if(length < 0)
            length = name.Length;

        foreach(Transform child in transform)
            if(child.name.Length >= length && child.name.Substring(0, length) == name)
                return child;

        return null;
    }
    /// <summary>
    /// Returns the first direct child whose name contains name, or null; GetContainsChild below
    /// does the same.
    /// </summary>
    public static Transform GetChildThatContains(this Transform transform, string name)
    {
        foreach(Transform child in transform)
            if(child.name.Contains(name))
                return child;
        
        return null;
    }
    public static Transform GetContainsChild(this Transform transform, string name)
    {
        foreach(Transform child in transform)
            if(child.name.Contains(name))
                return child;
        return null;
    }

    public static Vector3 WithNewZ(this Vector2 vector, float newZ)
    {
        return new Vector3(vector.x, vector.y, newZ);
    }
    public static Vector3 WithNewZ(this Vector3 vector, float newZ)
    {
        return new Vector3(vector.x, vector.y, newZ);
    }

    /// <summary>
    /// xz true takes x and z and drops y; To3D with xz puts y into z and 0 into y.
    /// </summary>
    public static Vector2 To2D(this Vector3 vector, bool xz = false)
    {
        return xz? new Vector2(vector.x, vector.z) : new Vector2(vector.x, vector.y);
    }
    public static Vector3 To3D(this Vector2 vector, bool xz = false)
    {
        return xz? new Vector3(vector.x, 0, vector.y): new Vector3(vector.x, vector.y, 0);
    }

}
