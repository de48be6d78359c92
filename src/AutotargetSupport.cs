/*
 * Keeps a cursor marker on the auto-aim controller's chosen target. Each physics step it follows
 * the target's screen position, shows its health in a bar and shrinks as the player's distance to
 * it grows. A new target replays the show animation, in which the cursors slide down by
 * CursorMoveDistance and fade in; losing the target hides them. Init must run first, since
 * FixedUpdate does nothing until it has.
 */
using UnityEngine;

using DG.Tweening;

public class AutotargetSupport : MonoBehaviour
{

    private const float MAXSIZE = 1; //минимальный и максимальный размер курсора
    private const float MINSIZE = 0.4f;
    private const float MAXDISTANCE = 1000; //максимальное расстояние при котором надо начать уменьшать curcor

    public UnityEngine.UI.Image[] Cursors;
    public GameObject HpBar;
    public RectTransform HpBarFill;
    public float CursorMoveDistance = 30;
    public float CursorShowTime = 1;

    private Color _showColor;
    private Color _hideColor;
    private AutoTargetController _autoTargetController;
    private Sequence _showSequence;

    private bool _show;

    private MapActiveObject _currentTarget;

    private RectTransform _myTransform;
    private FightUI _fightUi;
    private bool _initialized;

    public void Init(AutoTargetController autoTargetController, FightUI fightUi)
    {

        _autoTargetController = autoTargetController;
        _myTransform = GetComponent<RectTransform>();
        _fightUi = fightUi;

        // Both colours come from the first cursor, so Cursors must not be empty; every cursor
        // shows in that colour, and the hidden colour is that colour with zero alpha.
        _showColor = Cursors[0].color;
        _hideColor = Cursors[0].color;
        _hideColor.a = 0;
        for (int i = 0; i < Cursors.Length; i++)
        {
            Cursors[i].color = _hideColor;
        }
        HpBar.SetActive(false);

        _currentTarget = null;
        _initialized = true;
    }

    public void Show()
    {
        // Killing the running sequence stops an earlier show from fighting this one over the same
        // cursors.
        if (_showSequence != null) _showSequence.Kill();

        _showSequence = DOTween.Sequence();

        for (int i = 0; i < Cursors.Length; i++)
        {
            Cursors[i].color = _hideColor;
            Cursors[i].rectTransform.anchoredPosition = new Vector3(0, CursorMoveDistance, 0);
            // The first slide is appended and the rest joined, so all cursors move together, and
            // the colour fades finish in half that time.
            if (i == 0)
            {
                _showSequence.Append(Cursors[i].rectTransform.DOAnchorPosY(0, CursorShowTime));
            }
            else
            {
                _showSequence.Join(Cursors[i].rectTransform.DOAnchorPosY(0, CursorShowTime));
            }
            _showSequence.Join(Cursors[i].DOColor(_showColor, CursorShowTime / 2));
        }
        HpBar.SetActive(true);
        _showSequence.Play();

        _show = true;
    }

    public void Hide()
    {
        if (_showSequence != null) _showSequence.Kill();
        for (int i = 0; i < Cursors.Length; i++)
        {
            Cursors[i].color = _hideColor;
        }
        HpBar.SetActive(false);
        _show = false;
    }

    void FixedUpdate()
    {
        if (_initialized == false) return;

        if (_autoTargetController.PlayerCurrentTarget == null)
        {
            // The _show check makes a lost target call Hide only once.
            if (_show == true)
            {
                _currentTarget = null;
                Hide();
            }
            return;
        }
        else if (_currentTarget != _autoTargetController.PlayerCurrentTarget)
        {
            _currentTarget = _autoTargetController.PlayerCurrentTarget;
            Show();
        }
        // Health is used as it stands for the bar's horizontal scale, so a health of 1 fills it.
        HpBarFill.localScale = new Vector3(_currentTarget.health, 1, 1);

        float distance;

        //позиция
        Vector3 direction = WorldController.PlayerMachine.center - _currentTarget.center;
        distance = direction.magnitude;
        _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_currentTarget.center);

        // At 500 units the scale is 1 - 0.6 × 0.5 = 0.7. It reaches MINSIZE (0.4) at MAXDISTANCE,
        // and the clamp holds it there beyond.
        float scale = 1 - 0.6f * (distance / MAXDISTANCE);
        if (scale < MINSIZE) scale = MINSIZE;
        else if (scale > MAXSIZE) scale = MAXSIZE;

        _myTransform.localScale = new Vector3(scale, scale, scale);
    }
}
