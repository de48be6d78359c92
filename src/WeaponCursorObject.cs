/*
 * A weapon crosshair that follows where the aim ray from the target transform hits. It smooths its
 * screen position and hit distance over the last five samples, and it gets smaller as the distance
 * grows. Init must be called before Show. Show resets the sample buffers and points the cursor at
 * a transform, and FixedUpdate keeps calling Refresh while Active is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponCursorObject : MonoBehaviour
{
    #region consts
    /// <summary>
    /// The number of samples kept in the buffers.
    /// </summary>
    private const int _LerpCount = 5;
    private const float _MaxSize = 1f;
    private const float _MinSize = 0.6f;
    private const float _MinDistance = 100f;
    private const float _MaxDistance = 500f;
    #endregion

    #region memeber vars

    private Image
        _image;

    private Transform
        _target;

    private FightUI
        _fightUI;

    private Vector2[]
        _positionPull;

    private float[]
        _distancePull;

    private int
        _lastPullElement;

    private float
        _distanceSum;

    private Vector2 _positionSum;
    #endregion

    public bool Active { get; private set; }
    /// <summary>
    /// The average of the last five distances; just after Show, the empty slots still hold zeros
    /// and pull this value down.
    /// </summary>
    public float Distance => _distanceSum / _LerpCount;

    public void Init(FightUI fightUi)
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }
        _fightUI = fightUi;
        gameObject.SetActive(false);
        Active = false;
    }

    public void Show(Transform target, Sprite sprite, Color color)
    {
        _target = target;
        _image.sprite = sprite;
        _image.color = color;
        _positionPull = new Vector2[_LerpCount];
        _distancePull = new float[_LerpCount];
        _lastPullElement = 0;
        _distanceSum = 0;
        _positionSum = new Vector2();
        Active = true;
        Refresh();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        Active = false;
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        RaycastHit hit;
        // 1000 is used when nothing is hit.
        float distance = 1000;//Default distance
        if (Utils.TCPRaycast(_target.position, _target.forward, out hit, 50f, Constants.TARGET_LAYER_MASK))
        {
            // If Utils.TCPRaycast reports a hit within 50 units, the distance is set to 0, which
            // puts the cursor at the transform's own position.
            distance = 0;
        }
        else if (Physics.Raycast(_target.position, _target.forward, out hit, distance, Constants.TARGET_LAYER_MASK))
        {
            distance = hit.distance;
        }
        Vector2 screenPosition = _fightUI.GetScreenPosition(_target.position + _target.forward * distance);
        // Works as a running sum: it subtracts the oldest slot, adds the new value and overwrites
        // that slot, then moves the index on modulo 5. Dividing the sum by 5 gives the moving
        // average without adding all five values again.
        _distanceSum -= _distancePull[_lastPullElement];
        _distanceSum += distance;
        _distancePull[_lastPullElement] = distance;
        _positionSum -= _positionPull[_lastPullElement];
        _positionSum += screenPosition;
        _positionPull[_lastPullElement] = screenPosition;
        _lastPullElement = (_lastPullElement + 1) % _LerpCount;
        _image.rectTransform.anchoredPosition = _positionSum / _LerpCount;

        // A straight-line mapping from a distance of 100 to a scale of 1 and from 500 to 0.6; for
        // example, 300 gives 1 - 0.001 × 200 = 0.8, and values outside that range are clamped.
        float scale = _MaxSize - (((_MaxSize - _MinSize) / (_MaxDistance - _MinDistance)) * (_distanceSum / _LerpCount - _MinDistance));
        if (scale < _MinSize)
        {
            scale = _MinSize;
        }
        else if (scale > _MaxSize)
        {
            scale = _MaxSize;
        }
        _image.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void FixedUpdate()
    {
        if (Active)
        {
            Refresh();
        }
    }
}
