/*
 * Shows a tutorial overlay: an optional tint that can be clicked, a typed-out dialog, a highlight
 * centred on a target, and target objects lifted under ShowedObjectsParent so they appear above
 * the tint. Every object lifted is recorded with its old parent and sibling index, and Hide puts
 * them all back, stops the coroutines and removes the click listeners.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialHighlight : MonoBehaviour
{
    private const float _DIALOGSPEED = 40;
    public Button BackFull;
    public Image Dialog;
    public Image Light;
    public Text DialogText;
    public Transform ShowedObjectsParent;
    public Text TapToCloseText;

    List<ObjectParentNum> _showedObjects = new List<ObjectParentNum>();

    /// <summary>
    /// A zero vector for scale or dialogPosition means "not given", so the light is hidden when
    /// scale is zero.
    /// </summary>
    public void Show(bool tint = true, GameObject showedObject = null, Vector2 scale = new Vector2(), string dialogText = null, Vector2 dialogPosition = new Vector2(), bool tapToClose = false, UnityAction onBackClick = null)
    {
        BackFull.gameObject.SetActive(tint);
        gameObject.SetActive(true);

        if (showedObject != null)
        {
            // The parent and sibling index are stored before reparenting, so the object can later
            // be put back exactly.
            _showedObjects.Add(new ObjectParentNum(showedObject));
            showedObject.transform.parent = ShowedObjectsParent;
        }

        if (!string.IsNullOrEmpty(dialogText))
        {
            // Both branches give the same result, so the dialog simply goes to dialogPosition.
            Dialog.transform.localPosition = dialogPosition == new Vector2() ? Vector2.zero : dialogPosition;
            Dialog.gameObject.SetActive(true);
            StartCoroutine(TextFillCoroutine(dialogText));
                    }
        else
            Dialog.gameObject.SetActive(false);

        if (scale != new Vector2() && showedObject != null)
        {
            RectTransform rectTransform = showedObject.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // A RectTransform's position is its pivot, so each axis is moved by (0.5 - pivot)
                // * size * lossyScale to reach the centre; e.g. pivot (0,0), size (200,100), scale
                // 1 moves it (+100,+50).
                Vector2 correctpos = rectTransform.position;
                correctpos.x += (0.5f - rectTransform.pivot.x) * rectTransform.sizeDelta.x * rectTransform.lossyScale.x;
                correctpos.y += (0.5f - rectTransform.pivot.y) * rectTransform.sizeDelta.y * rectTransform.lossyScale.y;
                Light.transform.position = correctpos;
            }
            else
                Light.transform.position = showedObject.transform.position;

            Light.transform.localScale = scale;
            Light.gameObject.SetActive(true);
        }
        else
            Light.gameObject.SetActive(false);

        if (tapToClose)
        {
            // Listeners pile up over Show calls and are removed only by Hide, so showing twice
            // without hiding adds the same handlers twice.
            BackFull.onClick.AddListener(Hide);
            TapToCloseText.gameObject.SetActive(true);
        }
        else
            TapToCloseText.gameObject.SetActive(false);

        if (onBackClick != null)
            BackFull.onClick.AddListener(onBackClick);
    }

    /// <summary>
    /// Reveals the text one character every 0.025 seconds of unscaled time, so it keeps typing
    /// while the game is paused.
    /// </summary>
    IEnumerator TextFillCoroutine(string text)
    {
        WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
        float textDelay = 0;
        int shownLength = 0;
        DialogText.text = string.Empty;
        while (text.Length > DialogText.text.Length)
        {
            if (textDelay <= 0)
            {
                textDelay = 0.025f;
                shownLength++;
                DialogText.text = text.Substring(0, shownLength);
            }

            // Yielding a plain float just waits one frame; the timing comes from textDelay falling
            // by unscaledDeltaTime.
            yield return textDelay;
            textDelay -= Time.unscaledDeltaTime;
        }
        yield break;
    }

    public void LightFollow(GameObject target)
    {
        Light.gameObject.SetActive(true);
        StartCoroutine(LightFollowCoroutine(target));
    }

    /// <summary>
    /// Keeps the light on the target's centre, using the same pivot offset as Show, until Hide
    /// stops all coroutines.
    /// </summary>
    IEnumerator LightFollowCoroutine(GameObject target)
    {
        WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
        RectTransform objectRectTransform = target.GetComponent<RectTransform>();
        while (true)
        {
            if (objectRectTransform != null)
            {
                Vector2 correctpos = objectRectTransform.position;
                correctpos.x += (0.5f - objectRectTransform.pivot.x) * objectRectTransform.sizeDelta.x * objectRectTransform.lossyScale.x;
                correctpos.y += (0.5f - objectRectTransform.pivot.y) * objectRectTransform.sizeDelta.y * objectRectTransform.lossyScale.y;
                Light.transform.position = correctpos;
            }
            else
                Light.transform.position = target.transform.position;
            yield return endOfFrame;
        }
    }

    public void Hide()
    {
        StopAllCoroutines();

        // Objects go back in the order they were lifted.
        for (int i = 0; i < _showedObjects.Count; i++)
        {
            _showedObjects[i].Return();
        }
        _showedObjects.Clear();
        BackFull.onClick.RemoveAllListeners();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts back only the first entry recorded for target and leaves the overlay open.
    /// </summary>
    public void ReturnObject(GameObject target)
    {
        ObjectParentNum objectToReturn = _showedObjects.FirstOrDefault(x => x.Target == target);
        if (objectToReturn != null)
        {
            objectToReturn.Return();
            _showedObjects.Remove(objectToReturn);
        }
    }

    /// <summary>
    /// Stores where a lifted object came from, so Return can restore its parent and its order among
    /// its siblings.
    /// </summary>
    class ObjectParentNum
    {
        public GameObject Target;
        Transform _parent;
        int _siblingIndex;

        public ObjectParentNum(GameObject target)
        {
            Target = target;
            _parent = target.transform.parent;
            _siblingIndex = target.transform.GetSiblingIndex();
        }

        public void Return()
        {
            Target.transform.parent = _parent;
            Target.transform.SetSiblingIndex(_siblingIndex);
        }
    }
}
