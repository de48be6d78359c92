/*
 * Forwards pointer enter and exit events from the UI event system to the OnEnter and OnExit
 * delegates, doing nothing when a delegate is unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class MouseEnterCheck : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Action OnEnter, OnExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnEnter != null) OnEnter();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnExit != null) OnExit();
    }
}
