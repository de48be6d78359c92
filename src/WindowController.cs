/*
 * Initializes each window with this controller and hides active windows, either from the end of
 * the array backwards or by their Priority value.
 */
using System;
using System.Linq;
using UnityEngine;

public class WindowController : MonoBehaviour {
	public Window[] windows;

	public void Init() {
		foreach (var window in windows) {
			window.Init(this);
		}
	}

	public bool HasActive() {
		foreach (var window in windows) {
			if (window.Active) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The last active entry in the array counts as topmost, and only that window is hidden.
	/// </summary>
	public bool CloseLast() {
		for (int i = windows.Length - 1; i >= 0; i--) {
			if (windows[i].Active) {
				windows[i].Hide();
				return true;
			}
		}

		return false;
	}

	public void CloseAll() {
		foreach (var window in windows) {
			if (window.Active) {
				window.Hide();
			}
		}
	}

	/// <summary>
	/// Hides active windows whose Priority is at or above the argument: 5 hides windows at 5 and 7,
	/// but not at 3.
	/// </summary>
	public void ClosePriority(int Priority) {
		foreach (var window in windows) {
			if (window.Active && Priority <= window.Priority) {
				window.Hide();
			}
		}
	}

	/// <summary>
	/// Takes the lowest Priority among active windows below 101 and hides every active window with
	/// that value; returns false when no window qualifies.
	/// </summary>
	public bool CloseLastPriority() {
		int maxPriority = 101;
		for (int i = windows.Length - 1; i >= 0; i--) {
			if (windows[i].Active && windows[i].Priority < maxPriority) {
				maxPriority = windows[i].Priority;
			}
		}

		if (maxPriority == 101) {
			return false;
		}

		for (int i = windows.Length - 1; i >= 0; i--) {
			if (windows[i].Active && windows[i].Priority == maxPriority) {
				windows[i].Hide();
			}
		}

		return true;
	}

	public Window GetWindowOfType(Type type) {
		return windows.FirstOrDefault(window => window.GetType() == type);
	}
}
