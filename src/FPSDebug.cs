using UnityEngine;

public class FPSDebug : MonoBehaviour
{
    // Use this for initialization
    void Start () {
        gameObject.SetActive(false);
    }
}
