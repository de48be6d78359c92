using UnityEngine;
using UnityEngine.UI;

// One loot tile of CaseOpenWindow: its count, its icon and the transform the window moves.
public class CaseOpenElement : MonoBehaviour
{
    public Text CountText;
    public Image Icon;

    public Transform Transform { get { return transform; } }
}
