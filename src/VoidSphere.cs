/*
 * Lays out child box colliders at evenly stepped rotations to approximate a sphere, and is run
 * from the component's context menu in the editor.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class VoidSphere : MonoBehaviour {
	private List<BoxCollider> _boxColliders;
	private List<Vector3> _edges;
	public float DeltaAngle = 20;

	[ContextMenu("Build Collider")]
	public void BuildCollider() {
		_boxColliders = transform.GetComponentsInChildren<BoxCollider>(true).ToList();
		_edges = new List<Vector3>();
		
		// With DeltaAngle 20 this gives 18 yaw steps and k from 0 to 9, so 10 pitch rows and 180
		// rotations; extra colliders are deactivated, and extra rotations go unused.
		int iterationsCount = (int)(360 / DeltaAngle);
		for (int k = 0; k < iterationsCount / 2 + 1; k++) {
			for (int i = 0; i < iterationsCount; i++) {
				Vector3 pos = new Vector3(DeltaAngle * k, 0, DeltaAngle * i);
				if (!_edges.Contains(pos)) {
					_edges.Add(pos);
				}
			}
		}

		for (int i = 0; i < _boxColliders.Count; i++) {
			if (i < _edges.Count) {
				_boxColliders[i].transform.localEulerAngles = _edges[i];
				_boxColliders[i].gameObject.SetActive(true);
			} else {
				_boxColliders[i].gameObject.SetActive(false);
			}
		}
	}
}
