// Stand-in for the outline plug-in: keeps whether the outline is on.
using UnityEngine;

public class OutlinePlacer : MonoBehaviour
{
    public bool OutlineActive;
    public void Init() { }
    public void SetOutlineActive(bool active) { OutlineActive = active; }
}
