/*
 * Sets the fill of the Image on the same object through the fillAmount property. The change runs
 * in a coroutine, and each new assignment stops the old one first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    Image barImg;



    public float fillAmount
    {
        set
        {
            if (currentCoroutine != null)
                StopCoroutine(currentCoroutine);
            currentCoroutine = StartCoroutine(SetProgressBar(value));
        }
        get
        {
            return barImg.fillAmount;
        }
    }

    Coroutine currentCoroutine;
    void Awake()
    {
        barImg = GetComponent<Image>();
    }

    IEnumerator SetProgressBar(float amount)
    {
        float prevFill = barImg.fillAmount;
        const float timeTotal = 0.5f;
        float time = timeTotal;
        // For about half a second of frames, starting with the frame after the call, the target
        // fill is written every frame.
        while (time > 0)
        {
            yield return null;
            time -= Time.deltaTime;
            barImg.fillAmount = amount;
        }
    }
}
