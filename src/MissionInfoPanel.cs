/*
 * The battle's objective panel. Refresh() writes the mission targets' progress (ObjectiveText),
 * also on each mission progress event; Refresh(text) writes a given text. Show() toggles the panel
 * (fade in or out, unscaled time); while Lock is set it is left as it is.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoPanel : MonoBehaviour
{
    public Text Info;

    public bool Lock;

    public bool isActive { get; private set; }

    private WorldMissionController _missionController;
    private CanvasGroup _canvasGroup;
    private Tween _showTween;

    public void Init(WorldMissionController missionController)
    {
        _missionController = missionController;
        _missionController.OnMissionProgress.AddListener(target => Refresh());
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        Lock = false;
        Refresh();
        gameObject.SetActive(true);
        _canvasGroup.alpha = 1f;
        isActive = true;
    }

    public void Refresh()
    {
        Refresh(ObjectiveText(_missionController.Targets));
    }

    public void Refresh(string text)
    {
        Info.text = text;
    }

    public void Show()
    {
        if (Lock)
        {
            return;
        }
        isActive = !isActive;
        gameObject.SetActive(true);
        if (_showTween != null)
        {
            _showTween.Kill();
        }
        _showTween = _canvasGroup.DOFade(isActive ? 1f : 0f, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(isActive);
        });
    }

    /// <summary>
    /// One line a target: its description and how many are done of all (destroyed, or still
    /// alive for a target to save), as the target messages count them.
    /// </summary>
    public static string ObjectiveText(WorldMissionController.MissionTarget[] targets)
    {
        return string.Join("\n", targets.Select(t => Localizator.s(t.Description) + " "
            + t.Target.Count(x => t.TargetAction == WorldMissionController.MissionTarget.ActionType.Save ? x.isActive : !x.isActive)
            + "/" + t.Target.Length));
    }
}
