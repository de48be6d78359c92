/*
 * On the first Load call, builds a persistent root object from a Resources prefab. It then hangs
 * the shared camera, loading screen and explosion, bullet and collectable controllers under that
 * root and exposes them through static fields. Later calls recreate only the fields that are null.
 * Load must run before ReturnCamera, PlaceCamera or Hide, because they read _instantiate, Camera
 * and the controllers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class StaticController : MonoBehaviour {
    private static StaticController _instantiate;
    public static Camera Camera { get; private set; }
    public static AmplifyColorEffect CameraColorCorrection { get; private set; }
    public static ExplosionController ExplosionController;
    public static BulletController BulletController;
    public static CollectableItemsController CollectableItemsController;
    public static LoadLevel LoadLevel;

    public static void Load() {
        if (_instantiate == null) {
            _instantiate = (Instantiate(Resources.Load("Prefab/Game/StaticController")) as GameObject).GetComponent<StaticController>();
            // DontDestroyOnLoad keeps the root, and every child parented to it, alive across scene
            // loads.
            DontDestroyOnLoad(_instantiate.gameObject);
        }
        if (LoadLevel == null) {
            LoadLevel = (Instantiate(Resources.Load("Prefab/LoadLevel")) as GameObject).GetComponent<LoadLevel>();
            LoadLevel.transform.parent = _instantiate.transform;
            LoadLevel.gameObject.SetActive(false);
        }
        if (Camera == null) {
            Camera = (Instantiate(Resources.Load("Prefab/Camera")) as GameObject).GetComponent<Camera>();
            CameraColorCorrection = Camera.GetComponent<AmplifyColorEffect>();
            // Puts the new camera under the persistent root and resets its field of view to 75.
            ReturnCamera();
        }
        if (ExplosionController == null) {
            ExplosionController = (Instantiate(Resources.Load("Prefab/Game/ExplosionController")) as GameObject).GetComponent<ExplosionController>();
            ExplosionController.transform.parent = _instantiate.transform;
            ExplosionController.Load();
        }
        if (BulletController == null) {
            BulletController = (Instantiate(Resources.Load("Prefab/Game/BulletController")) as GameObject).GetComponent<BulletController>();
            BulletController.transform.parent = _instantiate.transform;
            BulletController.Load();
        }
        if (CollectableItemsController == null) {
            CollectableItemsController = (Instantiate(Resources.Load("Prefab/Game/CollectableItemsController")) as GameObject).GetComponent<CollectableItemsController>();
            CollectableItemsController.transform.parent = _instantiate.transform;
            global::CollectableItemsController.Hide();
        }
    }

    public static void ReturnCamera() {
        Camera.transform.parent = _instantiate.transform;
        Camera.fieldOfView = 75;
    }

    public static void PlaceCamera (Transform position, Texture2D colorCorrect = null) {
        var t = Camera.transform;
        // Zero local offset and rotation make the camera follow the anchor exactly; a null
        // colorCorrect clears the LUT.
        t.parent = position;
        t.localPosition = Vector3.zero;
        t.localEulerAngles = Vector3.zero;
        SetColorCorrection(colorCorrect);
    }

    static void SetColorCorrection(Texture2D colorCorrect) {
        if (colorCorrect == null) {
            CameraColorCorrection.LutTexture = null;
            return;
        }
        CameraColorCorrection.LutTexture = colorCorrect;
    }

    public static void Hide () {
        // global:: selects the types, because this class's static fields share their names and
        // would otherwise be resolved instead.
        global::ExplosionController.Hide();
        global::BulletController.Hide();
        global::CollectableItemsController.Hide();
    }
}
