/*
 * Watches a player vehicle on a repeating 0.1-second timer and slides in a paid recovery panel
 * when the vehicle seems stuck. While it drives upright, the timer keeps a two-slot pose history.
 * Recover charges the price and teleports the vehicle to the older slot. Init(target, ...) must
 * run before Recover.
 */
using DG.Tweening;
using UnityEngine;


public class TankRecover : ShowHideMove {
    private const float _RECOVERYTIME = 3f;
    private const float _UPDATEDELAY = 0.1f;
    public Price RecoweryPrice = new Price() { Type = PlayerInfo.Param.PremiumMoney, Value = 1f };
    public UnityEngine.UI.Text RecoverPriceText;
    public static bool NeedHelp;
    Rigidbody _target;
    PersMove _moveControll;
    float _failTimer, _lastPositionSave;
    Tween _timerTween;
    Vector3[] _positionPull;
    Vector3[] _anglePull;

    public override void Init() {
        base.Init();
        _showPosition = transform.localPosition;
        // The hidden position lies 1.15 panel widths left of the shown one.
        _hidePosition = _showPosition + new Vector3(-GetComponent<RectTransform>().sizeDelta.x * 1.15f, 0f, 0f);
        InstantHide();
    }

    public void Init(Rigidbody target, PersMove moveControl, Transform startTransform) {
        Init();
        if (_timerTween != null) _timerTween.Kill(false);
        // The previous timer is already killed, so an unaffordable price or a duel mission leaves
        // recovery off.
        if (!PlayerInfo.Check(RecoweryPrice) || MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel) return;
        _target = target;
        _moveControll = moveControl;
        _failTimer = 0f;
        _positionPull = new Vector3[] { startTransform.position, startTransform.position };
        _anglePull = new Vector3[] { startTransform.eulerAngles, startTransform.eulerAngles };
        _lastPositionSave = 0f;
        // The third argument ignores time scale, and SetLoops(-1) repeats the call until it is
        // killed.
        _timerTween = DOVirtual.DelayedCall(_UPDATEDELAY, UpdateTimer, true).SetLoops(-1);
        RecoverPriceText.text = Localizator.s("RecoverTank1") + " " +  RecoweryPrice.Value.ToString("F0");
        NeedHelp = false;
    }

    void OnDestroy() {
        if (_timerTween != null) _timerTween.Kill();
    }

    void UpdateTimer () {
        var velocity = _target.velocity.magnitude;
        if (NeedHelp) {
            // A NeedHelp tick adds 0.15 and clears the flag. A slow vehicle with |Direction.y|
            // above 0.3 adds 0.1, so about 31 such ticks exceed the 3 threshold below.
            _failTimer += 0.15f;
            NeedHelp = false;
        } else if (velocity < 1f) {
            if (Mathf.Abs(_moveControll.Direction.y) > 0.3f) {
                _failTimer += _UPDATEDELAY;
            }
        } else {
            _failTimer = 0f;
            if (isActive) Hide();
            // Poses are saved only while vertical speed stays below 1 and the up axis keeps a dot
            // above 0.2 with world up. Each save shifts the previous newest pose into slot 1.
            if (Mathf.Abs(_target.velocity.y) < 1f && Vector3.Dot(_target.transform.up, Vector3.up) > 0.2f) {
                _lastPositionSave += _UPDATEDELAY;
                if (_lastPositionSave > _RECOVERYTIME) {
                    _positionPull[1] = _positionPull[0];
                    _positionPull[0] = _target.position;

                    _anglePull[1] = _anglePull[0];
                    _anglePull[0] = _target.transform.eulerAngles;
                    _lastPositionSave = 0f;
                }
            } else if (_lastPositionSave > 1f) _lastPositionSave -= 1f;
        }
        if (_failTimer > 3f) {
            if (PlayerInfo.Check(RecoweryPrice)) Show();
            _failTimer = 0f;
        }
    }

    void SetPosition (Vector3 position, Vector3 angle) {
        _target.position = position;
        _target.transform.eulerAngles = angle;
        _target.velocity = Vector3.zero;
        _target.angularVelocity = Vector3.zero;

        _failTimer = 0f;
        _lastPositionSave = 0f;

        // Filling both slots with the restored pose makes another recovery before the next save
        // return to the same spot.
        _positionPull[1] = position;
        _positionPull[0] = position;

        _anglePull[1] = angle;
        _anglePull[0] = angle;
    }

    public void Recover() {
        if (PlayerInfo.Check(RecoweryPrice)) {
            PlayerInfo.Add(-RecoweryPrice);
            SetPosition(_positionPull[1], _anglePull[1]);
        }
        Hide();
    }
}
