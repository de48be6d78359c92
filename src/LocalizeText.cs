/*
 * On Awake, replaces the sibling Text's content with the localized string for the key in text, in
 * upper case if upper is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour
{
    public string text;
    public bool upper = false;

    void Awake()
    {
        string s = Localizator.s(text);
        if (upper)
            s = s.ToUpper();
        GetComponent<Text>().text = s;
    }

}
