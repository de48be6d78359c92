/*
 * Unlocks each duel button whose required level in Constants.DUEL_LEVELS_REQ is at most the
 * player's level, and shows a lock with the required level on the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class DuelButtonsLocker : MonoBehaviour {
  public Button[] Buttons;
  public Image[] Lock;
  public Text[] LockText;

  void Start()
  {
    Refresh();
  }

  public void Refresh()
  {
    for(int i=0;i<Buttons.Length;i++)
    {
      // Index i pairs Buttons, Lock, LockText and DUEL_LEVELS_REQ, so each array needs at least
      // Buttons.Length entries.
      if(Constants.DUEL_LEVELS_REQ[i]> StaticData.PlayerLevel.Value)
      {
        Lock[i].gameObject.SetActive(true);
        LockText[i].text = Constants.DUEL_LEVELS_REQ[i].ToString();
        Buttons[i].interactable=false;
      }
      else
      {
        Lock[i].gameObject.SetActive(false);
        Buttons[i].interactable=true;
      }
    }
      
  }


}
