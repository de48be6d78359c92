/*
 * Editor tool that adds a prefab copy for each child mesh whose name matches a prefab's mesh,
 * copying position, rotation and scale. Prefabs are keyed by their own mesh name. Each child's
 * mesh name is cut at the first space before the lookup. The original children are left in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshReplacer : MonoBehaviour
{
    public GameObject[] Prefabs;

    [ContextMenu("Replace Trees")]
    public void Replace()
    {
        Dictionary<string, GameObject> treePrefabs = new Dictionary<string, GameObject>();
        foreach (GameObject prefab in Prefabs)
        {
            // Two prefabs with the same mesh name make Add throw.
            treePrefabs.Add(prefab.GetComponent<MeshFilter>().sharedMesh.name, prefab);
        }
        List<GameObject> trees = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
        {
            MeshFilter mF = transform.GetChild(i).GetComponent<MeshFilter>();
            // A child mesh named "Oak 1" would match a prefab mesh named "Oak". Children without a
            // MeshFilter are skipped.
            if (mF == null || !treePrefabs.ContainsKey(mF.sharedMesh.name.Split(' ')[0]))
                continue;
            GameObject tree = Instantiate(treePrefabs[mF.sharedMesh.name.Split(' ')[0]]);
            if (tree == null)
                continue;
            tree.transform.position = mF.transform.position;
            tree.transform.eulerAngles = mF.transform.eulerAngles;
            tree.transform.localScale = mF.transform.localScale;
            // New instances are gathered and parented only after the loop, so childCount does not
            // grow while the children are being walked.
            tree.transform.parent = null;
            trees.Add(tree);
        }
        foreach (GameObject tree in trees)
        {
            tree.transform.parent = transform;
        }
    }

    
}
