/*
 * Keeps a static handle to one window and can hide it from anywhere, finding one in the scene or
 * creating one from a Resources prefab when none is held. The static field is shared by every
 * subclass, so the last window to wake replaces any other.
 */
using UnityEngine;

public abstract class StaticWindow : MonoBehaviour
{
    private static StaticWindow instance;

    protected StaticWindow() { }

    private void Awake()
    {
        instance = this;
    }

    private static void CheckInstance()
    {
        if (instance == null)
            GenerateWindow();
    }

    private static void GenerateWindow()
    {
        // FindObjectOfType finds only active objects, so a window hidden earlier and then released
        // is not found here.
        instance = FindObjectOfType<StaticWindow>();

        if (instance == null)
            instance = Instantiate((Resources.Load("PrefabName") as GameObject)).GetComponent<StaticWindow>();
    }

    public static void Hide()
    {
        CheckInstance();
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the handle so a destroyed window is never used; note that destroying any subclass
    /// instance clears it.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
    }
}
