/*
 * Runs the chest-opening screen: Show rolls the chest's loot into a currency table and a card
 * table, then GetLoot plays one DOTween sequence per item. Each sequence's OnComplete credits that
 * item to the player and calls GetLoot again, so the items form a chain: a 0.5 s delay first, then
 * every currency entry, then every card entry. When both tables are empty, ShowResult lays the
 * shown items out in the grid with a close button. TakeCards flies them to their end points and
 * then calls Hide. Skip completes the running sequence at once, which fires its callback and moves
 * the chain on.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CaseOpenWindow : MonoBehaviour
{
    public Transform Case;
    public Transform CardStartPosition;
    public Text CaseName;

    public CaseOpenElement Money;
    public CaseOpenElement PremiumMoney;
    public CaseOpenElement[] Cards;
    public Sprite CardBack;

    public Transform CardEnd;
    public Transform MoneyEnd;
    public Transform PremiumEnd;

    public GridLayoutGroup Grid;
    public Button CloseButton;
    public Spine.Unity.SkeletonGraphic CaseSpine;
    public GameObject CardCounter;
    public Text CardCounterText;

    /// <summary>
    /// Loot tables are consumed entry by entry by GetLoot. _cardIndex counts the cards shown so far
    /// and picks the next slot in Cards. _moneyResults records which currencies were shown, for
    /// ShowResult and TakeCards. _resultShowed keeps ShowResult from running twice.
    /// </summary>
    private Chest _chest;
    private Vector3 _startPosition;
    private Sequence _currentSequence;
    private bool _firstLoot;

    private Dictionary<PlayerInfo.Param, int> _moneyLoot;
    private Dictionary<int, int> _cardsLoot;

    private System.Action _onHide;

    private Sprite _cardSprite;
    private float _topY;
    private int _cardIndex;
    private List<PlayerInfo.Param> _moneyResults;
    private bool _resultShowed;

    public void Show(Chest chest, System.Action onHide = null)
    {
        _chest = chest;
        _onHide = onHide;

        _startPosition = CardStartPosition.position;
        // Vertical distance from the card start point up to the chest name; GetLoot scales the
        // random scatter of each item by it.
        _topY = (CaseName.transform.position - _startPosition).y;
        CaseName.text = Localizator.s(_chest.Name);

        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].gameObject.SetActive(false);
        }
        Money.gameObject.SetActive(false);
        PremiumMoney.gameObject.SetActive(false);



        GenerateLoot();



        // The open animation is set but frozen with TimeScale 0, so the chest holds its first
        // frame until GetLoot restarts it at speed 1 for each item.
        CaseSpine.Initialize(false);
        CaseSpine.AnimationState.SetAnimation(0, chest.OpenAnimationName, false);
        CaseSpine.AnimationState.TimeScale = 0;

        Debug.Log("MoneyCount: " + _moneyLoot.Count + ", CardsCount: " + _cardsLoot.Count);

        gameObject.SetActive(true);
        // With this flag set, the first GetLoot call only schedules a 0.5 s pause before the first
        // item.
        _firstLoot = true;



        _cardIndex = 0;


        Grid.transform.localScale = Vector3.one;
        Case.localScale = Vector3.one;
        CloseButton.gameObject.SetActive(false);
        _resultShowed = false;

        // The grid layout stays off while items are tweened by position, so it does not snap them
        // into cells; ShowResult turns it back on.
        Grid.enabled = false;
        GetLoot();



        Dordevel.SoundManager.Play("chest_open");

        StaticData.Save();

        Amplitude.Instance.logEvent("Chest Open", new Dictionary<string, object> { { "Chest", chest.Name } });

        // During tutorial step 2 any onHide passed in is replaced, so closing the window advances
        // the tutorial to step 3 instead.
        if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step == 2)
        {
            SolbetiaTutorial.instantiate.HideCaseMessage();
            _onHide = () =>
            {
                SolbetiaTutorial.instantiate.Step = 3;
            };
        }

        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CaseOpen, 1);
    }

    private void GenerateLoot()
    {
        _moneyLoot = new Dictionary<PlayerInfo.Param, int>();
        _moneyResults = new List<PlayerInfo.Param>();
        if (_chest.Resourses != null)
        {
            for (int i = 0; i < _chest.Resourses.Length; i++)
            {
                if (!_moneyLoot.ContainsKey(_chest.Resourses[i].Type))
                {
                    // Random.Range with ints excludes its max, so +1 makes MaxCount reachable: Min
                    // 10, Max 20 gives 10 to 20. Repeated resource types add their rolls together.
                    _moneyLoot.Add(_chest.Resourses[i].Type, Random.Range(_chest.Resourses[i].MinCount, _chest.Resourses[i].MaxCount + 1));
                }
                else
                {
                    _moneyLoot[_chest.Resourses[i].Type] += Random.Range(_chest.Resourses[i].MinCount, _chest.Resourses[i].MaxCount + 1);
                }
            }
        }

        _cardsLoot = new Dictionary<int, int>();
        if (_chest.Cards != null)
        {
            for (int i = 0; i < _chest.Cards.Length; i++)
            {
                int[] cardList;
                if (!_chest.Cards[i].AllCards)
                {
                    cardList = _chest.Cards[i].Cards.Select(t => t.ID).ToArray();
                }
                else
                {
                    cardList = CardList.Cards.Where(t => t.RareType == _chest.Cards[i].CardRare).Select(t => t.ID).ToArray();
                }
                // The first MinCount draws always happen; each draw after that is kept only when
                // Random.value <= DropChance. With Min 1, Max 3 and DropChance 0.25 there is one
                // sure card and two more at 25% each.
                for (int j = 0; j < _chest.Cards[i].MaxCount; j++)
                {
                    if (j >= _chest.Cards[i].MinCount && Random.value > _chest.Cards[i].DropChance)
                    {
                        continue;
                    }

                    // Cards are drawn uniformly and with replacement, so a repeat raises that ID's
                    // count instead of adding a new entry.
                    int index = Random.Range(0, cardList.Length);
                    if (_cardsLoot.ContainsKey(cardList[index]))
                    {
                        _cardsLoot[cardList[index]]++;
                    }
                    else
                    {
                        _cardsLoot.Add(cardList[index], 1);
                    }
                }
            }
        }

        // Keys are copied to an array first, because entries can't be removed while enumerating
        // the dictionary. Rolls below 1 (possible when MinCount is 0) are dropped, so no zero item
        // is shown.
        PlayerInfo.Param[] paramList = _moneyLoot.Keys.ToArray();
        for (int i = 0; i < paramList.Length; i++)
        {
            if (_moneyLoot.ContainsKey(paramList[i]) &&  _moneyLoot[paramList[i]] < 1)
            {
                _moneyLoot.Remove(paramList[i]);
            }
        }
        int[] cardIDList = _cardsLoot.Keys.ToArray();
        for (int i = 0; i < cardIDList.Length; i++)
        {
            if (_cardsLoot[cardIDList[i]] < 1)
            {
                _cardsLoot.Remove(cardIDList[i]);
            }
        }
    }

    private void GetLoot()
    {
        CaseOpenElement target;
        if (_firstLoot)
        {
            _currentSequence = DOTween.Sequence();
            _currentSequence.AppendInterval(0.5f);
            _currentSequence.OnComplete(() => { GetLoot(); });
            _firstLoot = false;
            return;
        }
        else if (_moneyLoot.Count > 0)
        {
            // Takes whichever entry the dictionary enumerates first. Money uses the Money element,
            // and every other currency type uses PremiumMoney.
            PlayerInfo.Param key = _moneyLoot.First().Key;
            target = key == PlayerInfo.Param.Money ? Money : PremiumMoney;

            target.CountText.text = "x" + _moneyLoot[key];
            target.CountText.gameObject.SetActive(true);

            _currentSequence = DOTween.Sequence();

            // The amount is copied before the key is removed below, because the callback runs
            // after the entry is gone.
            float count = _moneyLoot[key];
            // Crediting happens only when the sequence completes, whether it plays out or is
            // skipped. The callback then hides the element and recurses to the next item.
            _currentSequence.OnComplete(() =>
            {
                PlayerInfo.Add(key, count);
                if (key == PlayerInfo.Param.Money)
                {
                    PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, count);
                }
                else if (key == PlayerInfo.Param.PremiumMoney)
                {
                    PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.PremiumMoneyGain, count);
                }
                target.gameObject.SetActive(false);
                GetLoot();
            });

            _moneyResults.Add(key);

            _moneyLoot.Remove(key);
        }
        else if (_cardsLoot.Count > 0)
        {
            int cardID = _cardsLoot.First().Key;
            // Each distinct card ID takes the next slot in Cards, so one slot shows a whole stack
            // with its "x" count.
            target = Cards[_cardIndex];

            if (_cardsLoot[cardID] > 1)
            {
                target.CountText.text = "x" + _cardsLoot[cardID];
                target.CountText.gameObject.SetActive(true);
            }
            else
            {
                target.CountText.gameObject.SetActive(false);
            }
            target.Icon.sprite = CardBack;
            // Kept in a field so the flip callback can swap the face in halfway through the turn.
            _cardSprite = CardList.Cards[cardID].Icon;
            _currentSequence = DOTween.Sequence();

            int count = _cardsLoot[cardID];
            _currentSequence.OnComplete(() =>
            {
                if (!StaticData.CardsCollection[cardID].Bought)
                {
                    PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CardBought, 1);
                }
                StaticData.CardsCollection[cardID].Bought = true;
                // Adds the whole stack of duplicates; Bought is checked before it is set, so the
                // CardBought stat counts only first-time cards.
                StaticData.CardsCollection[cardID].Count += count;
                target.gameObject.SetActive(false);
                LeftButtonPanel.NewCardGain();
                GetLoot();
            });

            _cardsLoot.Remove(cardID);

            // Incremented here, so for any card _cardIndex is at least 1 at the flip check below,
            // and for currency it is still 0; only cards flip.
            _cardIndex++;
        }
        else
        {
            if (!_resultShowed)
            {
                ShowResult();
            }

            return;
        }

        // Restarts the chest's open animation from the beginning for every item taken out.
        CaseSpine.AnimationState.SetAnimation(0, _chest.OpenAnimationName, false);
        CaseSpine.AnimationState.TimeScale = 1f;

        target.Transform.position = _startPosition;
        target.Transform.localScale = new Vector3(0, 0, 0);
        target.gameObject.SetActive(true);

        // Random target above the start point. With _topY 200, the item rises 120 to 160 and
        // shifts -120 to 120 sideways.
        Vector3 pos = _startPosition;
        pos.y += _topY * Random.Range(0.6f, 0.8f);
        pos.x += _topY * Random.Range(-0.6f, 0.6f);
        _currentSequence.Append(target.Transform.DOMove(pos, 0.3f));
        _currentSequence.Join(target.Transform.DOScale(1, 0.3f));

        if (_cardIndex > 0)
        {
            // The icon starts turned 180° showing CardBack. It rotates to 90° (edge-on), swaps to
            // the face sprite, then rotates to 0°. Because it is joined, this runs alongside the
            // fly-out.
            target.Icon.transform.localEulerAngles = new Vector3(0, 180f, 0);
            Sequence flipSequence = DOTween.Sequence();
            flipSequence.Append(target.Icon.transform.DOLocalRotate(new Vector3(0, 90, 0), 0.15f).OnComplete(() => { target.Icon.sprite = _cardSprite; }));
            flipSequence.Append(target.Icon.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f));
            _currentSequence.Join(flipSequence);
        }



        // Per-item timeline: 0.3 s fly out, 1 s hold, 0.3 s shrink, 0.3 s pause, about 1.9 s
        // before the callback.
        _currentSequence.AppendInterval(1f);
        _currentSequence.Append(target.Transform.DOScale(0, 0.3f));
        _currentSequence.AppendInterval(0.3f);
        _currentSequence.Play();
    }

    private void ShowResult()
    {
        // moneg
        for (int i = 0; i < _moneyResults.Count; i++)
        {
            if (_moneyResults[i] == PlayerInfo.Param.Money)
            {
                Money.gameObject.SetActive(true);
                Money.transform.localScale = Vector3.one;
            }
            else if (_moneyResults[i] == PlayerInfo.Param.PremiumMoney)
            {
                PremiumMoney.gameObject.SetActive(true);
                PremiumMoney.transform.localScale = Vector3.one;
            }
        }

        // kiricu
        for (int i = 0; i < _cardIndex && i < Cards.Length; i++)
        {
            Cards[i].gameObject.SetActive(true);
            Cards[i].transform.localScale = Vector3.one;
        }

        // + binds before <=, so this tests currencies + cards - 1. With 2 currencies and 5 cards:
        // 2 + 4 = 6 > 5, giving 0.7.
        float scale = _moneyResults.Count + (_cardIndex - 1) <= 5 ? 1 : 0.7f;
        // Grid pops from zero to the chosen scale while the chest shrinks to 0.55 and the close
        // button grows in, all at the same time.
        Grid.transform.localScale = Vector3.zero;
        _currentSequence = DOTween.Sequence();
        _currentSequence.Append(Grid.transform.DOScale(scale, 0.3f));
        _currentSequence.Join(Case.DOScale(0.55f, 0.3f));

        CloseButton.transform.localScale = Vector3.zero;
        CloseButton.gameObject.SetActive(true);
        _currentSequence.Join(CloseButton.transform.DOScale(1, 0.3f));

        _resultShowed = true;
        Grid.enabled = true;
        _currentSequence.Play();
    }

    /// <summary>
    /// The callback is cleared after it runs, so it fires once per Show; Save then persists what
    /// the chain credited.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        if (_onHide != null)
        {
            _onHide();
        }
        _onHide = null;

        StaticData.Save();
    }

    /// <summary>
    /// Every shown element flies to its end point and shrinks. Hide runs on completion, so closing
    /// always goes through this animation unless it is skipped.
    /// </summary>
    public void TakeCards()
    {
        _currentSequence = DOTween.Sequence();
        _currentSequence.AppendInterval(0.3f);
        for (int i = 0; i < _moneyResults.Count; i++)
        {
            if (_moneyResults[i] == PlayerInfo.Param.Money)
            {
                _currentSequence.Join(Money.Transform.DOMove(MoneyEnd.position, 0.3f));
                _currentSequence.Join(Money.Transform.DOScale(0, 0.3f));
            }
            else if (_moneyResults[i] == PlayerInfo.Param.PremiumMoney)
            {
                _currentSequence.Join(PremiumMoney.Transform.DOMove(PremiumEnd.position, 0.3f));
                _currentSequence.Join(PremiumMoney.Transform.DOScale(0, 0.3f));
            }
        }

        for (int i = 0; i < _cardIndex; i++)
        {
            _currentSequence.Join(Cards[i].Transform.DOMove(CardEnd.position, 0.3f));
            _currentSequence.Join(Cards[i].Transform.DOScale(0, 0.3f));
        }

        Grid.enabled = false;

        _currentSequence.OnComplete(Hide);
        _currentSequence.Play();
    }

    /// <summary>
    /// Kill(true) jumps the sequence to its end and fires OnComplete. During item reveals this
    /// credits the item and starts the next one; during TakeCards it hides the window.
    /// </summary>
    public void Skip()
    {
        if (_currentSequence != null && _currentSequence.IsActive())
        {
            _currentSequence.Kill(true);
        }
    }



    /// <summary>
    /// Counts remaining entries in both loot tables, showing the counter badge only while at least
    /// one is left.
    /// </summary>
    private void RefreshCardCounter()
    {
        int count = _moneyLoot.Count + _cardsLoot.Count;
        if (count > 0)
        {
            CardCounterText.text = count.ToString();
            CardCounter.SetActive(true);
        }
        else
        {
            CardCounter.SetActive(false);
        }
    }
}
