/*
 * Lays out child cards along a line as a carousel: cards shrink and bunch together the farther
 * they are from BasePosition, and they move under simple velocity physics. RefreshElements
 * collects the cards, picks a starting card and places them. FixedUpdate then moves a virtual
 * position each step, and SetPositions recomputes every card's place, scale and draw order and
 * finds the card nearest the centre. Dragging adds velocity; after release the cards glide and
 * settle on the current card.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RotateScroll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public Transform ScrollElementsParent;

    /// <summary>
    /// Recreated by every RefreshElements, so listeners must be added after the refresh or they are
    /// dropped.
    /// </summary>
    [HideInInspector]
    public Event<Transform> OnElementSelect;

    public int CurrentElementIndex
    {
        get
        {
            return _currentElement;
        }
    }

    public int FirstElementIndex
    {
        get
        {
            return distanceList[0].Value;
        }
    }

    public Transform CurrentElementTransform
    {
        get
        {
            return _elements[_currentElement];
        }
    }

    public Transform FirstElementTransform
    {
        get
        {
            return _elements[distanceList[0].Value];
        }
    }

    List<Transform> _elements;
    int _currentElement;
    Vector3 _defaultElementPosition;
    int _defaultElement;

    Vector3 _velocity;
    /// <summary>
    /// Holds one entry per card: Key is the distance from BasePosition, Value is the card index and
    /// SecondValue is the signed distance. After SetPositions the list is sorted nearest first.
    /// </summary>
    List<ValueTriple<float, int, float>> distanceList;

    bool _isUse = false;
    bool _updateUseVelocity = false;

    /// <summary>
    /// While true, the current card is a chosen target, and the nearest card no longer replaces it.
    /// </summary>
    bool _followTarget;

    public float Acceleration = 0.1f;

    public float BaseDistance = 350f;

    public float DistanceKoef = 0.8f;

    public float ScaleKoef = 0.8f;

    public Vector3 BasePosition = Vector3.zero;
    public Vector3 RotateDirection = new Vector3(1, 0, 0);

    private Vector3 _rotateDirectionKoef;

    public float DragKoef = 1.0f;

    public float MaxDragSpeed = 10.0f;

    public bool RefreshOnEnable = true;

    void Init()
    {
        if (ScrollElementsParent == null)
            ScrollElementsParent = transform;

        // Only active RotateScrollElement children are found. Each is handed this scroll so it can
        // forward its pointer events.
        var elements = ScrollElementsParent.GetComponentsInChildren<RotateScrollElement>();
        _elements = new List<Transform>();

        for (var i = 0; i < elements.Length; i++)
        {
            elements[i].Init(this);
            _elements.Add(elements[i].transform);
        }

        if (_elements.Count == 0)
        {
            Debug.LogError(gameObject.name + ".RotateScroll: No active elements");
            return;
        }
    }

    void PlaceElements()
    {
        OnElementSelect = new Event<Transform>();

        _isUse = false;
        _updateUseVelocity = false;
        _velocity = Vector3.zero;

        _currentElement = _defaultElement;
        _defaultElementPosition = BasePosition;

        distanceList = new List<ValueTriple<float, int, float>>();
        for (var i = 0; i < _elements.Count; i++)
            distanceList.Add(new ValueTriple<float, int, float>(0, 0, 0));

        SetPositions();
    }

    public void RefreshElements(int defaultElement = 0)
    {
        Init();
        // Clamps the requested start card into range; for example, 7 with five cards becomes 4.
        if (defaultElement < 0)
            _defaultElement = 0;
        else if (defaultElement >= _elements.Count)
            _defaultElement = _elements.Count - 1;
        else
            _defaultElement = defaultElement;

        PlaceElements();
    }

    public void RefreshElements(Transform target)
    {
        Init();
        _defaultElement = 0;
        for (var i = 0; i < _elements.Count; i++)
        {
            if (_elements[i] == target)
            {
                _defaultElement = i;
                break;
            }
        }
        PlaceElements();
    }

    void OnEnable()
    {
        if (RefreshOnEnable)
            RefreshElements();
    }

    void SetPositions()
    {
        _rotateDirectionKoef = new Vector3(RotateDirection.x / RotateDirection.magnitude, RotateDirection.y / RotateDirection.magnitude, RotateDirection.z / RotateDirection.magnitude);
        for (int i = 0; i < _elements.Count; i++)
        {
            var position = _defaultElementPosition;
            // Cards sit evenly on a straight line, BaseDistance apart, with the default card at
            // _defaultElementPosition. Scrolling only moves that position.
            position.x += (i - _defaultElement) * BaseDistance;

            float distance = position.x - BasePosition.x;
            distanceList[i].Key = Mathf.Abs(distance);
            distanceList[i].Value = i;
            distanceList[i].SecondValue = distance;

            // Offsets are squeezed by DistanceKoef raised to the distance in card steps. With the
            // defaults, a card one step away (350) sits at 280 and a card two steps away (700)
            // sits at 448, scaled 0.8 and 0.64.
            position = BasePosition + distance * Mathf.Pow(DistanceKoef, Mathf.Abs(distance) / BaseDistance) * _rotateDirectionKoef;
            _elements[i].localPosition = position;

            float scaleKoef = Mathf.Pow(ScaleKoef, Mathf.Abs(distance) / BaseDistance);
            _elements[i].localScale = new Vector3(scaleKoef, scaleKoef, scaleKoef);
        }
        // Any entry can serve as the comparer. It orders by Key, so the nearest card comes first.
        distanceList.Sort(distanceList[0]);

        // Without a target, the nearest card becomes current. OnElementSelect fires on every call,
        // even when that card has not changed.
        if (!_followTarget)
            SetCurrentElement(distanceList[0].Value);

        // Setting each card to index 0, from nearest to farthest, leaves the nearest card as the
        // last sibling, so it is drawn on top.
        for (int i = 0; i < distanceList.Count; i++)
            _elements[distanceList[i].Value].SetSiblingIndex(0);
    }

    void SetCurrentElement(int index)
    {
        _currentElement = index;
        OnElementSelect.Invoke(_elements[_currentElement]);
    }

    /// <summary>
    /// Needs distanceList from RefreshElements. If RefreshOnEnable is off, RefreshElements must be
    /// called before the first physics step.
    /// </summary>
    void FixedUpdate()
    {
        float tempVelocity = 0;
        //Limit

        if (distanceList[0].Value == 0 && distanceList[0].SecondValue > 0)
        {
            // When the first card is nearest and its signed offset from BasePosition is above
            // zero, a spring term pulls it back in proportion to the overshoot. With the defaults,
            // 35 units past gives 0.1 * -35 / 17.5 = -0.2.
            tempVelocity = Acceleration * -distanceList[0].SecondValue / (BaseDistance / 20);
        }

        else if (distanceList[0].Value == _elements.Count - 1 && distanceList[0].SecondValue < 0)
        {
            tempVelocity = Acceleration * -distanceList[0].SecondValue / (BaseDistance / 20);

        }

        //drag
        if (_isUse)
        {
            // While the pointer is held, velocity survives only the step after a drag event; a
            // pointer held still halves it each step.
            if (_updateUseVelocity)
                _updateUseVelocity = false;
            else
                _velocity *= 0.5f;
        }
        else
        {
            float dir = 0;
            for (int i = 0; i < distanceList.Count; i++)
                if (distanceList[i].Value == _currentElement)
                {
                    dir = -distanceList[i].SecondValue;
                    break;
                }


            // Within one Acceleration of the current card, velocity is cut by Acceleration each
            // step until it reaches zero.
            if (Mathf.Abs(dir) < Acceleration)
            {
                //remove velocity
                if (Mathf.Abs(_velocity.x) <= Acceleration)
                    _velocity.x = 0;
                else
                    _velocity.x -= Acceleration * Mathf.Sign(_velocity.x);
            }
            else
            {
                float sign = Acceleration * Mathf.Sign(dir);

                // When already moving toward the card, it brakes once v*v/Acceleration exceeds the
                // remaining distance. At speed 2 and Acceleration 0.1 that point is 40 units away.
                if ((_velocity.x / dir) > 0) // if dir and velocity at the same direction
                {
                    //calc brake distance
                    float d = _velocity.x * _velocity.x / Acceleration;

                    if (d > Mathf.Abs(dir))
                        sign *= -1;
                }
                _velocity.x += sign;
            }
        }
        _velocity.x += tempVelocity;

        //Velocity limit
        if (Mathf.Abs(_velocity.x) > MaxDragSpeed)
        {
            _velocity.x = MaxDragSpeed * Mathf.Sign(_velocity.x);
        }

        if (_velocity.x != 0)
        {
            _defaultElementPosition += _velocity;
            SetPositions();
        }
    }

    //======================EVENTS

    public void SetTargetCard(Transform target)
    {
        // Setting _followTarget keeps SetPositions from replacing this choice, so FixedUpdate
        // glides to the target.
        SetCurrentElement(_elements.IndexOf(target));
        _followTarget = true;
    }

    public void Next()
    {
        int index = _currentElement + 1;
        if (index < _elements.Count)
            SetCurrentElement(index);
        _followTarget = true;
    }

    public void Prew()
    {
        int index = _currentElement - 1;
        if (index >= 0)
            SetCurrentElement(index);
        _followTarget = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Touching the carousel drops any target, so the card nearest the centre becomes current
        // again.
        _isUse = true;
        _followTarget = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _isUse = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _velocity *= 0.5f;
        // Halving the velocity and then adding half the projected delta averages recent drags.
        // With a steady 20 px delta and DragKoef 1, velocity goes 10, 15, 17.5 toward 20.
        _velocity.x += Vector3.Dot(eventData.delta, _rotateDirectionKoef) * DragKoef * 0.5f;
        _updateUseVelocity = true;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isUse = true;
        _followTarget = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isUse = false;
    }

    /// <summary>
    /// Only Key is compared. The class is its own comparer for the listed type pairs, which is how
    /// Sort can be handed a list entry.
    /// </summary>
    public class ValuePair<T,K>: IComparer<ValuePair<int,int>>, IComparer<ValuePair<float,int>>, IComparer<ValuePair<float,float>>, IComparer<ValuePair<int,float>>
    {
        public T Key;
        public  K Value;

        public ValuePair(T key, K value)
        {
            Key = key;
            Value = value;
        }

        public ValuePair()
        {
            Key = default(T);
            Value = default(K);
        }

        public int Compare(ValuePair<int, int> x, ValuePair<int, int> y)
        {
            return x.Key.CompareTo(y.Key);
        }
        public int Compare(ValuePair<float, int> x, ValuePair<float, int> y)
        {
            return x.Key.CompareTo(y.Key);
        }
        public int Compare(ValuePair<float, float> x, ValuePair<float, float> y)
        {
            return x.Key.CompareTo(y.Key);
        }
        public int Compare(ValuePair<int, float> x, ValuePair<int, float> y)
        {
            return x.Key.CompareTo(y.Key);
        }
        
    }

    public class ValueTriple<T, K, H>: ValuePair<T,K>, IComparer<ValueTriple<float, int, float>>, IComparer<ValueTriple<int, int, float>>
    {
        public H SecondValue;
        public ValueTriple()
        {
            Key = default(T);
            SecondValue = default(H);
        }

        public ValueTriple(T key, K value, H secondValue)
            : base(key, value)
        {
            SecondValue = secondValue;
        }

        public int Compare(ValueTriple<float, int, float> x, ValueTriple<float, int, float> y)
        {
            return x.Key.CompareTo(y.Key);
        }
        public int Compare(ValueTriple<int, int, float> x, ValueTriple<int, int, float> y)
        {
            return x.Key.CompareTo(y.Key);
        }
    }

    public class Event<T> : UnityEngine.Events.UnityEvent<T>
    {
    }

    public class Event<T, K> : UnityEngine.Events.UnityEvent<T, K>
    {
    }
}
