/*
 * Holds the icon, name and value texts of one bonus row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpBonusField : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Count;
}
