using UnityEngine;

// Base of the windows a WindowController manages: Active while shown, Priority for the
// priority closes, Hide to close.
public class Window : MonoBehaviour {
	public int Priority;

	protected WindowController _windowController;

	public virtual bool Active {
		get { return gameObject.activeSelf; }
	}

	public virtual void Init(WindowController windowController) {
		_windowController = windowController;
	}

	public virtual void Hide() {
		gameObject.SetActive(false);
	}
}
