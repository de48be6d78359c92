/*
 * Shows the free chest, the battle chest and each saved chest in its slot. Init links every slot
 * to the panel and fills it, and Refresh reassigns all slots from saved data. Every 0.3 seconds
 * FixedUpdate has each slot update itself. Both read CurrentTime once from the synchronized clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CasePanel : MonoBehaviour
{

    public CaseOpenWindow CaseOpenWindow;
    public CaseBoostWindow CaseBoostWindow;

    public CaseSlot[] Slots;   
    public Sprite HidenCaseSprite ;
    public Color HidenColor;

    const float _refreshDelay = 0.3f; // 0.3 sec
    float _nextRefresh = 0;

    [HideInInspector]
    public DateTime CurrentTime;

    public void Init()
    {
        CaseBoostWindow.Init();

        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i].Init(this);
        }
        Refresh();
    }

    public void Show()
    {
        Refresh();
        gameObject.SetActive(true);
    }

    public void Refresh()
    {
        CurrentTime = SynchronizedTime.Time;

        // k counts only Simple slots, so with slots Free, Simple, Simple the two Simple slots read
        // CurrentChests[0] and [1].
        int k = 0;
        for (int i = 0; i < Slots.Length; i++)
        {
            switch (Slots[i].SlotType)
            {
                case CaseSlot.CaseSlotType.Free:
                    Slots[i].Show(ChestList.Chests[Constants.FREE_CASE], StaticData.FreeChestReadyTime, 0);
                    break;
                case CaseSlot.CaseSlotType.Battle:
                    Slots[i].Show(ChestList.Chests[Constants.BATTLE_CASE], StaticData.BattleChestReadyTime, 0);
                    break;
                case CaseSlot.CaseSlotType.Simple:
                    // A saved -1 marks an empty slot, shown with no chest and a default ready
                    // time.
                    if (StaticData.CurrentChests[k] != -1)
                    {
                        Slots[i].Show(ChestList.Chests[StaticData.CurrentChests[k]], StaticData.CurrentChestsReadyTime[k], k);
                    }
                    else
                    {
                        Slots[i].Show(null, default(DateTime), k);
                    }
                    k++;
                    break;
            }
        }
        // Restarts the countdown so the next tick comes a full delay later.
        _nextRefresh = _refreshDelay;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {

        // With a 0.02 s fixed step this reaches zero after 15 steps.
        _nextRefresh -= Time.fixedDeltaTime;
        if (_nextRefresh <= 0)
        {
            _nextRefresh = _refreshDelay;
            CurrentTime = SynchronizedTime.Time;

            for (int i = 0; i < Slots.Length; i++)
            {
                Slots[i].Refresh();
            }

        }
    }

    public bool HaveCompleteCase()
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            // Returns at the first ready slot, and false if Slots is empty.
            if (Slots[i].isReady()) return true;
        }
        return false;
    }
}
