/*
 * The loading overlay kept under StaticController. LoadScene fades it in and then loads the
 * "LoadScene" scene, whose SceneLoading loads StaticData.CurrentScene; the new scene calls
 * SceneLoaded, which fades the overlay out. Fades run in unscaled time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour {
    public CanvasGroup CanvasGroup;

    private Tween _fadeTween;

    public void LoadScene() {
        if (!gameObject.activeSelf) {
            CanvasGroup.alpha = 0f;
            gameObject.SetActive(true);
        }
        if (_fadeTween != null)
            _fadeTween.Kill();
        _fadeTween = CanvasGroup.DOFade(1f, 0.3f).SetUpdate(true).OnComplete(() => {
            // The camera sits under the old scene's camera point: back under StaticController before that scene goes.
            StaticController.ReturnCamera();
            SceneManager.LoadSceneAsync("LoadScene");
        });
    }

    public void SceneLoaded() {
        if (_fadeTween != null)
            _fadeTween.Kill();
        _fadeTween = CanvasGroup.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() => gameObject.SetActive(false));
    }
}
