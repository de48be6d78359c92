/*
 * On Start, totals the played counts for duels 1–3 and shows each duel's win count.
 */
using UnityEngine;
using UnityEngine.UI;

public class DuelMedalPanel : MonoBehaviour {
  public Text BattleCount;
  public Text[] WonCount;

  void Start () {
    StaticData.CheckDuelGames();
    int battleCount=0;
    for(int i=1;i<=3;i++)
    {
      battleCount+=SPlayerPrefs.GetInt("Duel_"+i+"_played",0);
      // Duel i's wins go into WonCount[i-1].
      WonCount[i-1].text= SPlayerPrefs.GetInt("Duel_"+i+"_won",0).ToString();
    }
    BattleCount.text=battleCount.ToString();
  }
}
