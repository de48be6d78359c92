/*
 * Holds an image and two text references with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardInfoBonusField : MonoBehaviour
{
	public Image Icon;

	public Text Name;

	public Text ValueText;
}
