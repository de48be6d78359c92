using System.Collections.Generic;
using UnityEngine;

public class MeshReplacer : MonoBehaviour
{
    public GameObject[] Prefabs;

    [ContextMenu("Replace Trees")]
    public void Replace()
    {
        Dictionary<string, GameObject> treePrefabs = new Dictionary<string, GameObject>();
        foreach (GameObject t in Prefabs)
        {
            treePrefabs.Add(t.GetComponent<MeshFilter>().sharedMesh.name, t);
        }
        List<GameObject> trees = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
        {
            MeshFilter mF = transform.GetChild(i).GetComponent<MeshFilter>();
            if (mF == null || !treePrefabs.ContainsKey(mF.sharedMesh.name.Split(' ')[0]))
                continue;
            GameObject g = (GameObject)Instantiate(treePrefabs[mF.sharedMesh.name.Split(' ')[0]]);
            if (g == null)
                continue;
            g.transform.position = mF.transform.position;
            g.transform.eulerAngles = mF.transform.eulerAngles;
            g.transform.localScale = mF.transform.localScale;
            g.transform.parent = null;
            trees.Add(g);
        }
        foreach (GameObject g in trees)
        {
            g.transform.parent = transform;
        }
    }

    
}
