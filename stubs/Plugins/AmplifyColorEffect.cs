// Stand-in for the colour-grading plug-in's camera effect: keeps its lookup texture.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture LutTexture;
}
