/*
 * Holds static helpers for Unity scenes: component search over a hierarchy, a raycast run
 * backward, filling children by cloning, a bounded most-recent list, angle wrapping and material
 * swapping.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public static class Utils
{
    /// <summary>
    /// Collects components from children only, depth first, with each child's component before
    /// those of its own children; the parent itself is never checked.
    /// </summary>
    public static List<T> GetListOf<T>(this Transform parent, bool childofchild = true)
    {
        List<T> result = new List<T>();
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            T component = child.GetComponent<T>();
            if (component != null && !component.Equals(default(T)))
                result.Add(component);
            if (childofchild && child.childCount > 0)
                result.AddRange(GetListOf<T>(child));
        }
        return result;
    }

    /// <summary>
    /// hitInfo comes only from the second cast, which runs back toward origin from the first hit
    /// point (or from origin + maxDistance when nothing is hit), so it reports the surface nearest
    /// that far point, not the one nearest origin.
    /// </summary>
    public static bool TCPRaycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        Vector3 newOrigin;
        float newDistance;
        RaycastHit firstinfo;
        if (Physics.Raycast(origin, direction, out firstinfo, maxDistance, layerMask))
        {
            newOrigin = firstinfo.point;
            newDistance = firstinfo.distance;
        }
        else
        {
            newOrigin = origin + direction.normalized * maxDistance;
            newDistance = maxDistance;
        }
        if (Physics.Raycast(newOrigin, direction * -1, out hitInfo, newDistance, layerMask))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Clones the existing children round-robin until there are count of them; e.g. 2 children and
    /// count 5 add copies of child 0, 1, 0. Does nothing if there are no children or already
    /// enough.
    /// </summary>
    public static void GenerateObjects(Transform parent, int count)
    {
        if (parent.childCount < 1)
            return;
        // Takes a copy of the children before cloning, so clones never become sources.
        List<GameObject> objects = new List<GameObject>();

        for (int i = 0; i < parent.childCount; i++)
            objects.Add(parent.GetChild(i).gameObject);

        int sourceIndex = 0;
        while (parent.childCount < count)
        {
            var copy = GameObject.Instantiate(objects[sourceIndex]);
            copy.transform.parent = parent;
            sourceIndex = (sourceIndex + 1) % objects.Count;
        }
    }

    [Serializable]
    public class CicleList<T>
    {
        List<T> _list;
        int _size;

        public CicleList(int size)
        {
            _size = size;
            _list = new List<T>();
        }

        public int Count { get { return _list.Count; } }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public void Add(T item)
        {
            _list.Add(item);
            if (_list.Count > _size)
                _list.RemoveAt(0);
        }

        public T GetAt(int index)
        {
            return _list[_list.Count - 1 - index];
        }

        /// <summary>
        /// Moves an existing item to the newest position instead of adding it twice.
        /// </summary>
        public void Update(T item)
        {
            if (_list.Contains(item))
                _list.Remove(item);
            Add(item);
        }
    }

    /// <summary>
    /// Each axis is wrapped by 360 at most once, so only inputs from -540 to 540 end up in [-180,
    /// 180]; e.g. 270 becomes -90, but 600 becomes 240.
    /// </summary>
    public static Vector3 NormolizedAngle(Vector3 angle)
    {
        Vector3 res = angle;
        if (res.x < -180f)
            res.x += 360;
        else if (res.x > 180f)
            res.x -= 360;

        if (res.y < -180f)
            res.y += 360;
        else if (res.y > 180f)
            res.y -= 360;

        if (res.z < -180f)
            res.z += 360;
        else if (res.z > 180f)
            res.z -= 360;
        return res;
    }

    public static float PositiveOrZero(float value)
    {
        return value < 0 ? 0 : value;
    }

    /// <summary>
    /// Assigns sharedMaterial, so no material instance is made; with currentMaterial null, every
    /// MeshRenderer in the hierarchy gets targetMaterial.
    /// </summary>
    public static void ExchangeMaterial(Transform target, Material targetMaterial, Material currentMaterial = null, bool inChildren = true)
    {
        var meshrenderer = target.GetComponent<MeshRenderer>();
        if (meshrenderer != null)
        {
            if (currentMaterial == null || currentMaterial == meshrenderer.sharedMaterial)
                meshrenderer.sharedMaterial = targetMaterial;
        }
        if (inChildren)
        {
            for (int i = 0; i < target.childCount; i++)
                ExchangeMaterial(target.GetChild(i), targetMaterial, currentMaterial);
        }
    }
}
