/*
 * Shows one ad-plugin button in the UI once the plugin delivers it. Init requests the button
 * asynchronously, and ButtonLoaded stores it in static state that all instances share. It then
 * refreshes the AdButton that woke most recently. Show fills in the icon and text, and keeps the
 * object hidden until a button is loaded.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

public class AdButton : MonoBehaviour
{
    public Image Icon;
    public Text Message;

    private static DordevelButton button;
    private static bool initialized;
    private static bool loaded;
    private static AdButton currentButton;

    public static void Init()
    {
        IDordevel adPlugin = DordevelLocator.getPlugin();
        adPlugin.LoadButton(ButtonLoaded);
        initialized = true;
    }

    private static void ButtonLoaded(DordevelButton button)
    {
        AdButton.button = button;
        // A null button from the plugin leaves loaded false, so the view stays hidden and clicks
        // do nothing.
        loaded = (AdButton.button != null);
        if (currentButton != null)
            currentButton.Show();
    }
    void Awake()
    {
        // Only the latest awake instance is tracked, so a button that arrives later refreshes that
        // one only.
        currentButton = this;
        Show();
    }

    void Show()
    {
        if (loaded)
        {
            Icon.sprite = button.GetSprite();
            Message.text = button.Text;
        }
        gameObject.SetActive(loaded);
    }

    public void Click()
    {
        if (loaded)
            button.Action();
    }

    void OnDestroy()
    {
        currentButton = null;
    }
}
