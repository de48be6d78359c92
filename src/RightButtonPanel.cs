/*
 * Drives the right-side menu, which slides between a collapsed strip of two tab buttons and an
 * expanded view showing either the quest panel or the case panel. Each public show call picks a
 * target position and a PanelStates value, then hands off to the inherited show or hide.
 * MoveButtons reads that state afterwards to animate the tab sizes. A static instance reference
 * lets other code toggle the "new" badges, and each badge stays hidden while its own tab is open.
 * Init must run first, since it computes every position and the mid button size.
 */
using DG.Tweening;
using UnityEngine;

public class RightButtonPanel : ShowHideMove
{
    /// <summary>
    /// Show is the collapsed button strip, Quest and Case mean that panel is expanded, and Hide is
    /// the hidden state.
    /// </summary>
    private enum PanelStates
    {
        Show,
        Quest,
        Case,
        Hide
    }
	public RectTransform PanelBorder;
    public RectTransform ButtonsPanel;
    public CasePanel CasePanel;
    public QuestPanel QuestPanel;
    public LeftButtonPanel.ButtonItem QuestButton;
    public LeftButtonPanel.ButtonItem CaseButton;
    public GameObject NewQuestIcon;
    public GameObject NewCaseIcon;
    public Vector2 ButtonActiveHeight;
    public Vector2 ButtonInactiveHeight;

    private Vector3 _buttonsShowPosition;
    private Vector3 _panelShowPosition;
    private Vector3 _buttonsHidePosition;
    private PanelStates _state;
    private Sequence _moveButtonSequence;
    private Vector2 ButtonMidHeight;

    /// <summary>
    /// Set by Init and cleared in OnDestroy; the static badge methods do nothing while it is null.
    /// </summary>
    private static RightButtonPanel _instantiate;

    public override void Init()
    {
        if (_initialized)
        {
            return;
        }
        _instantiate = this;
        _showPosition = transform.localPosition;
        _panelShowPosition = _showPosition;
        _buttonsShowPosition = _showPosition;
        // Example: local x 100 with PanelBorder at x 300 gives buttons at x -200, and a
        // ButtonsPanel width of 150 puts the hide position at x -50.
        _buttonsShowPosition.x -= PanelBorder.localPosition.x;
        _buttonsHidePosition = _buttonsShowPosition;
        _buttonsHidePosition.x += ButtonsPanel.sizeDelta.x;
        _hidePosition = _buttonsHidePosition;
        QuestPanel.Init();
        CasePanel.Init();
        // Example: active (200, 120) and inactive (200, 80) give (200, 100).
        ButtonMidHeight = (ButtonActiveHeight + ButtonInactiveHeight) / 2;
        _state = PanelStates.Hide;
        _initialized = true;
    }

    public override void Hide()
    {
        // While the tutorial is active at step 2, hide requests are ignored, and Show does the
        // same; InstantHide and InstantShow skip this check.
        if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step == 2)
        {
            return;
        }
        _hidePosition = _buttonsHidePosition;
        _state = PanelStates.Hide;
        OnHide = ()=>
        {
            QuestButton.SetActive(false);
            CaseButton.SetActive(false);
        };
        base.Hide();
    }

    public override void Show()
    {
        if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step == 2)
        {
            return;
        }
        // The collapsed position shows only the button strip; the panel position is used only by
        // the quest and case views.
        _showPosition = _buttonsShowPosition;
        OnShow = ()=>
        {
            _state = PanelStates.Show;
        };
        QuestButton.SetActive(false);
        CaseButton.SetActive(false);
        _state = PanelStates.Show;
        ShowNewQuestIcon(QuestList.HaveCompleteQuest());
        NewCaseIcon.SetActive(CasePanel.HaveCompleteCase());
        base.Show();
        // Runs after _state is Show, so both tabs animate to the mid size.
        MoveButtons();
        SolbetiaCamera.MovePositionStatic(SolbetiaCamera.CameraPositionType.Center);
    }

    public void ShowQuest()
    {
        // Pressing an already open tab collapses back to the button strip; ShowChest does the same
        // for the case tab.
        if (_state == PanelStates.Quest)
        {
            Show();
            return;
        }
        ShowQuestAction();
        // Runs after ShowQuestAction sets _state to Quest, so the quest tab grows to the active
        // size and the case tab shrinks.
        MoveButtons();
        SolbetiaCamera.MovePositionStatic(SolbetiaCamera.CameraPositionType.TopLeft);
    }
    private void ShowQuestAction()
    {
        QuestPanel.Show();
        CasePanel.Hide();
        _showPosition = _panelShowPosition;
        QuestButton.SetActive(true);
        CaseButton.SetActive(false);
        NewCaseIcon.SetActive(CasePanel.HaveCompleteCase());
        _state = PanelStates.Quest;
        ShowNewQuestIcon(false);
        // Clears the callback a previous Show installed, so it cannot reset _state to Show after
        // this movement.
        OnShow = null;
        base.Show();
    }

    public void ShowChest()
    {
        if (_state == PanelStates.Case)
        {
            Show();
            return;
        }
        ShowChestAction();
        MoveButtons();
        SolbetiaCamera.MovePositionStatic(SolbetiaCamera.CameraPositionType.TopLeft);
    }
    private void ShowChestAction()
    {
        QuestPanel.Hide();
        CasePanel.Show();
        _showPosition = _panelShowPosition;
        QuestButton.SetActive(false);
        CaseButton.SetActive(true);
        NewCaseIcon.SetActive(false);
        _state = PanelStates.Case;
        ShowNewQuestIcon(QuestList.HaveCompleteQuest());
        OnShow = null;
        base.Show();
    }

    /// <summary>
    /// Sets the same target and state as Hide, but without the OnHide callback that deactivates the
    /// tabs.
    /// </summary>
    public override void InstantHide()
    {
        _hidePosition = _buttonsHidePosition;
        _state = PanelStates.Hide;
        base.InstantHide();
    }

    public override void InstantShow()
    {
        _showPosition = _buttonsShowPosition;
        _state = PanelStates.Show;
        base.InstantShow();
    }

    private void OnDestroy()
    {
        _instantiate = null;
    }

    public static void ShowNewCaseIcon(bool show)
    {
        if (_instantiate == null)
            return;
        _instantiate.NewCaseIcon.SetActive(show && _instantiate._state != PanelStates.Case);
    }

    public static void ShowNewQuestIcon(bool show)
    {
        if (_instantiate == null)
            return;
        // The stored tutorial counter defaults to 0, so with no stored value the badge stays
        // hidden.
        _instantiate.NewQuestIcon.SetActive(PlayerPrefs.GetInt("SolbetiaTutorial", 0) > 5 && show && _instantiate._state != PanelStates.Quest);
    }

    private void MoveButtons()
    {
        // Killing the running sequence keeps two resize tweens from acting on the same buttons
        // when tabs are switched quickly.
        if (_moveButtonSequence != null)
            _moveButtonSequence.Kill();
        QuestButton.SetActive(false);
        CaseButton.SetActive(false);
        _moveButtonSequence = DOTween.Sequence();
        if (_state == PanelStates.Show || _state == PanelStates.Hide)
        {
            _moveButtonSequence.Append(QuestButton.RectTransform.DOSizeDelta(ButtonMidHeight, 0.5f));
            _moveButtonSequence.Join(CaseButton.RectTransform.DOSizeDelta(ButtonMidHeight, 0.5f));
        }
        else
        {
            _moveButtonSequence.Append(QuestButton.RectTransform.DOSizeDelta(_state != PanelStates.Quest ? ButtonInactiveHeight : ButtonActiveHeight, 0.5f));
            _moveButtonSequence.Join(CaseButton.RectTransform.DOSizeDelta(_state != PanelStates.Case ? ButtonInactiveHeight : ButtonActiveHeight, 0.5f));
            // The callback reads _state when the 0.5 second resize ends, so a state changed in the
            // meantime decides which button is activated.
            _moveButtonSequence.OnComplete(() =>
            {
                switch (_state)
                {
                    case PanelStates.Quest:
                        QuestButton.SetActive(true);
                        break;
                    case PanelStates.Case:
                        CaseButton.SetActive(true);
                        break;
                }
            });
        }
    }
}
