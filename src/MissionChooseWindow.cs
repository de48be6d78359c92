/*
 * Lists the missions of one kind on a rotating scroll and tracks which mission the fight button
 * will start. ShowCampaign or ShowDuel filters MissionData.Missions into _missions, and Show then
 * fills the pooled MissionChooseField cards. Show also reselects the last remembered index and
 * sets StaticData.CurrentMission from it. SetMissionNum runs on each scroll selection: it enables
 * the fight button only when the player level meets the mission's requirement, and it saves the
 * chosen index to PlayerPrefs. Init must run before any Show, because it builds the card list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionChooseWindow : ShowHideMove
{
    [HideInInspector]
    public Transform MissionCards;
    public RotateScroll Scroll;
    public Button FightButton;

    public CardEquipWindow CardEquipWindow;

    private List<MissionChooseField> _missionFields;
    private List<Mission> _missions;

    private int _lastDuel, _lastMission;

    public override void Init()
    {
        // Collects the card children under MissionCards; their count caps how many missions can be
        // shown.
        _missionFields = Utils.GetListOf<MissionChooseField>(MissionCards, true);
        for (int i = 0; i < _missionFields.Count; i++)
            _missionFields[i].Init();

        base.Init();
        InstantHide();

        _lastDuel = PlayerPrefs.GetInt("LastDuel", 0);
        // With nothing stored, the duel index defaults to 0 and the campaign index to 1.
        _lastMission = PlayerPrefs.GetInt("LastMission", 1);
    }

    public void ShowCampaign()
    {
        // Company and Polygon missions together form the campaign list, kept in MissionData order.
        _missions = new List<Mission>();
        for (int i = 0; i < MissionData.Missions.Count; i++)
            if (MissionData.Missions[i].Type == Mission.MissionType.Company || MissionData.Missions[i].Type == Mission.MissionType.Polygon)
                _missions.Add(MissionData.Missions[i]);

        Show();
    }

    public void ShowDuel()
    {
        _missions = new List<Mission>();
        for (int i = 0; i < MissionData.Missions.Count; i++)
            if (MissionData.Missions[i].Type == Mission.MissionType.Duel)
                _missions.Add(MissionData.Missions[i]);

        Show();
    }

    public override void Show()
    {
        // While the tutorial is active, steps 0, 1, 3 and 8 run a tutorial action and return
        // before the list is shown; any other step falls through to the normal display.
        if (SolbetiaTutorial.isActive)
        {
            switch (SolbetiaTutorial.instantiate.Step)
            {
                case 0:
                    SolbetiaTutorial.instantiate.StartFirstPolygon();
                    return;
                case 1:
                    SolbetiaTutorial.instantiate.StartFirstMission();
                    return;
                case 3:
                    Next();
                    return;
                case 8:
                    SolbetiaTutorial.instantiate.StartSecondMission();
                    return;
            }
        }

        int i; 
        for (i = 0; i < _missionFields.Count; i++)
        {
            // Cards beyond the mission count are hidden, and missions beyond the card count get no
            // card.
            if (i < _missions.Count)
            {
                // Reordering the siblings keeps card order equal to mission order, so scroll index
                // i refers to _missions[i].
                _missionFields[i].transform.SetSiblingIndex(i);
                _missionFields[i].Show(_missions[i]);
                _missionFields[i].gameObject.SetActive(true);
            }
            else
                _missionFields[i].gameObject.SetActive(false);
        }

        base.Show();

        int lastId = 0;
        // The first mission's type picks which saved index to restore; a Polygon first entry
        // matches neither case and keeps index 0.
        switch (_missions[0].Type)
        {
            case Mission.MissionType.Company:
                lastId = _lastMission;
                break;
            case Mission.MissionType.Duel:
                lastId = _lastDuel;
                break;
        }
        // Clamps the saved index into the list. For example, a saved 7 with 4 missions becomes 3.
        if (lastId > _missions.Count - 1) lastId = _missions.Count - 1;
        else if (lastId < 0) lastId = 0;
        FightButton.interactable = _missions[lastId].LevelReq <= StaticData.PlayerLevel.Value;
        StaticData.CurrentMission = _missions[lastId].ID;

        Scroll.RefreshElements(lastId);
        Scroll.OnElementSelect.AddListener(SetMissionNum);
    }

    private void SetMissionNum(Transform target)
    {
        // A locked mission only disables the button, leaving StaticData.CurrentMission and the
        // saved index as they were.
        if (_missions[Scroll.CurrentElementIndex].LevelReq > StaticData.PlayerLevel.Value)
            FightButton.interactable = false;
        else
        {
            switch (_missions[Scroll.CurrentElementIndex].Type)
            {
                case Mission.MissionType.Company:
                    // Only Company and Duel picks are saved; a Polygon pick sets the current
                    // mission but is not remembered.
                    _lastMission = Scroll.CurrentElementIndex;
                    PlayerPrefs.SetInt("LastMission", _lastMission);
                    break;
                case Mission.MissionType.Duel:
                    _lastDuel = Scroll.CurrentElementIndex;
                    PlayerPrefs.SetInt("LastDuel", _lastDuel);
                    break;
            }
            StaticData.CurrentMission = _missions[Scroll.CurrentElementIndex].ID;
            FightButton.interactable = true;
        }
    }

    public void Next()
    {
        Hide();
    }
}
