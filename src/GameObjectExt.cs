/*
 * Walks up from a GameObject's transform and returns the first component of type T on it or an
 * ancestor, checking at most 25 levels, or null if none is found.
 */
using UnityEngine;

public static class GameObjectExt
{
    static int findParentLoop = 25;
    public static T FindInParent<T>(this GameObject obj)
        where T : Component
    {
        var trans = obj.transform;
        if (trans == null) return null;

        for (int i = 0; i < findParentLoop; i++)
        {
            var compo = trans.GetComponent<T>();
            if (compo != null) return compo;

            if (trans.parent == null)
                return null;

            trans = trans.parent;
        }
        return null;
    }
}
