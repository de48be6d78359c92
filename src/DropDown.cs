/*
 * Builds a dropdown from a fixed pool of Toggle children under Scroll. Init runs once, from Awake
 * or from SetItems: it creates the three events, places every toggle in the Scroll's ToggleGroup
 * and caches each toggle's Text. SetItems fills the first items.Count toggles with labels, hides
 * the rest and wires each visible toggle to SelectItem by its index. SelectItem copies the chosen
 * label into MainText and raises OnItemSelect. Show and Hide open and close the list, moving
 * Scroll under this object's grandparent while it is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;




public class DropDown : MonoBehaviour
{
  public Event<int> OnItemSelect;
  public Event<DropDown> OnScrollOpen;
  public Event<DropDown> OnScrollClose;
  public bool HideOnSelect = true;
  public bool ShowScrollBar;

  public Text MainText;
  public GameObject Scroll;

  ToggleGroup _toggleGroup;
  Toggle[] _toggles;
  Text[] _togglesText;

  bool _initialized = false;

  public void Init()
  {
    // Both Awake and SetItems call Init, and the guard keeps later calls from replacing the events
    // and dropping handlers that were already added.
    if (_initialized)
      return;
    OnItemSelect = new Event<int>();
    OnScrollOpen = new Event<DropDown>();
    OnScrollClose = new Event<DropDown>();

    _toggleGroup = Scroll.GetComponent<ToggleGroup>();
    // With switch-off disabled, clicking the toggle that is already on leaves it on, so a false
    // value change only comes from the group when another toggle is chosen.
    _toggleGroup.allowSwitchOff = false;
    // Inactive toggles are included, so toggles hidden by an earlier SetItems stay in the pool.
    // The pool size caps how many items can appear.
    _toggles = _toggleGroup.GetComponentsInChildren<Toggle>(true);
    _togglesText = new Text[_toggles.Length];
    for (int i = 0; i < _toggles.Length; i++)
    {
      _toggles[i].isOn = false;
      _toggleGroup.RegisterToggle(_toggles[i]);
      _toggles[i].group = _toggleGroup;
      _togglesText[i] = _toggles[i].GetComponentInChildren<Text>(true);
    }

    Scrollbar scrollbar = GetComponentInChildren<Scrollbar>(true);
    if (scrollbar != null)
    {
      ScrollRect sr = GetComponentInChildren<ScrollRect>(true);
      if (sr != null)
      {
        sr.horizontalScrollbar = null;
        sr.verticalScrollbar = null;
      }
      scrollbar.gameObject.SetActive(ShowScrollBar);
    }

    _initialized = true;
  }

  void Awake()
  {
    Init();
  }

  public void SetItems(List<string> items, int current = 0)
  {
    Init();
    for (int i = 0; i < _toggles.Length; i++)
    {

      if (i < items.Count)
      {
        _togglesText[i].text = items[i];
        // If current is outside 0..items.Count-1, no toggle is turned on and MainText keeps its
        // old text.
        if (i == current)
        {
          _toggles[i].Select();
          MainText.text = items[i];
          _toggles[current].isOn = true;
        }



        _toggles[i].gameObject.SetActive(true);
        // The copy gives each lambda its own index. Example: items A and B with four toggles shows
        // A and B on toggles 0 and 1 and hides toggles 2 and 3.
        int toggleIndex = i;
        // Clearing listeners first keeps repeated SetItems calls from stacking handlers on the
        // same toggle.
        _toggles[i].onValueChanged.RemoveAllListeners();
        _toggles[i].onValueChanged.AddListener((bool val) =>
        {
          if (val)
            SelectItem(toggleIndex);
        });
      }
      else
      {
        _toggles[i].gameObject.SetActive(false);
      }
    }
    // The list starts closed, but Scroll is not reparented here.
    Scroll.SetActive(false);
  }

  private void SelectItem(int index)
  {
    MainText.text = _togglesText[index].text;
    OnItemSelect.Invoke(index);
    // Show flips visibility, so with the list open this closes it and raises OnScrollClose.
    if (HideOnSelect)
      Show();
  }

  public void Show()
  {
    Scroll.SetActive(!Scroll.activeSelf);
    // The check runs after the flip. When open, Scroll goes under transform.parent.parent, which
    // this object must have. When closed, Scroll returns under this object.
    Scroll.transform.parent = !Scroll.activeSelf ? transform : transform.parent.parent;
    if (Scroll.activeSelf)
      OnScrollOpen.Invoke(this);
    else
      OnScrollClose.Invoke(this);
  }

  /// <summary>
  /// Closes the list without raising OnScrollClose.
  /// </summary>
  public void Hide()
  {
    Scroll.SetActive(false);
    Scroll.transform.parent = transform;
  }
}
