/*
 * Places this element beside a Text at the end of its rendered width, on the right or left side.
 * It can also shift the text by half this element's width to centre the pair. SetIcon does the
 * layout. It runs on enable, on Start, from the context menu, and in FixedUpdate whenever the
 * text's preferred width changes.
 */
using UnityEngine;
using UnityEngine.UI;


public class FollowText : MonoBehaviour
{
    public enum Side 
    {
        Right,
        Left
    };
    public Side side = FollowText.Side.Right;
    public bool moveTextToCenter = false;
    [SerializeField]
    private Text text;


    private RectTransform textRT;
    private RectTransform RT;

    /// <summary>
    /// Gap added between the text and this element, in anchoredPosition units.
    /// </summary>
    public int spacing = 5;

    Image image;

    /// <summary>
    /// Preferred width used by the last layout; FixedUpdate compares against it so the layout is
    /// redone only when the text changes.
    /// </summary>
    private float m_TextWidth;
    /// <summary>
    /// Text position as first read in Start. Centring offsets start from this base, so repeated
    /// SetIcon calls do not keep shifting the text.
    /// </summary>
    private Vector2 m_TextAnchoredPostion;

    void Start()
    {
        
        if (text != null)
        {
            textRT = text.GetComponent<RectTransform>();
            m_TextAnchoredPostion = new Vector2(textRT.anchoredPosition.x, textRT.anchoredPosition.y);

            RT = GetComponent<RectTransform>();
            SetIcon();

        }
    }

    void FixedUpdate()
    {
        if (text != null)
        {
            if (m_TextWidth != text.preferredWidth)
                SetIcon();
        }
    }

    void OnEnable()
    {
        SetIcon();
    }

    [ContextMenu("Update Icon Position")]
    void SetIcon()
    {
        // OnEnable can run before Start, so the references are fetched here if still missing.
        // Without a text, textRT stays null and the layout is skipped.
        if (textRT == null)
            Start();
        // A zero-width text rect skips the layout without updating m_TextWidth, so FixedUpdate
        // tries again on a later step.
        if (textRT == null || textRT.rect.width == 0)
            return;
        m_TextWidth = text.preferredWidth;

        if (side == Side.Right)
        {

            if (moveTextToCenter)
            {
                textRT.anchoredPosition = new Vector2(m_TextAnchoredPostion.x - RT.sizeDelta.x / 2, m_TextAnchoredPostion.y);
            }
            // Pivot at the left edge, so anchoredPosition.x marks where this element starts.
            RT.pivot = new Vector2(0, RT.pivot.y);

            if (text.alignment == TextAnchor.UpperCenter || text.alignment == TextAnchor.MiddleCenter || text.alignment == TextAnchor.LowerCenter)
            {
                RT.anchoredPosition = new Vector2(textRT.rect.width * (1 - textRT.pivot.x) + m_TextWidth / 2 + spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
            }
            else if (text.alignment == TextAnchor.UpperLeft || text.alignment == TextAnchor.MiddleLeft || text.alignment == TextAnchor.LowerLeft)
            {
                // Left-aligned text: with preferred width 80, spacing 5 and text x 10, this
                // element starts at 80 + 5 + 10 = 95. Right-aligned text matches neither branch on
                // this side, so only the pivot changes.
                RT.anchoredPosition = new Vector2(m_TextWidth + spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
            }
        }
        else if (side == FollowText.Side.Left)
        {
            if (moveTextToCenter)
            {
                textRT.anchoredPosition = new Vector2(m_TextAnchoredPostion.x + RT.sizeDelta.x / 2, m_TextAnchoredPostion.y);
            }
            // Pivot at the right edge, so anchoredPosition.x marks where this element ends.
            RT.pivot = new Vector2(1, RT.pivot.y);
            if (text.alignment == TextAnchor.UpperCenter || text.alignment == TextAnchor.MiddleCenter || text.alignment == TextAnchor.LowerCenter)
            {
                RT.anchoredPosition = new Vector2(textRT.rect.width * (textRT.pivot.x) - m_TextWidth / 2 - spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
            }
            else if (text.alignment == TextAnchor.UpperLeft || text.alignment == TextAnchor.MiddleLeft || text.alignment == TextAnchor.LowerLeft)
            {
                RT.anchoredPosition = new Vector2( spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
            }

            // Tested after the centre and left cases. With width 80, spacing 5 and text x 10,
            // right-aligned text puts this element at -(80 + 5 + 10) = -95.
            if (text.alignment == TextAnchor.UpperRight || text.alignment == TextAnchor.MiddleRight || text.alignment == TextAnchor.LowerRight)
            {
                RT.anchoredPosition = new Vector2(-(m_TextWidth + spacing + textRT.anchoredPosition.x), RT.anchoredPosition.y);
            }
        }
        
    }
}
