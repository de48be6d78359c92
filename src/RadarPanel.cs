/*
 * Shows mission targets as markers on a horizontal strip. Init gives each primary, secondary and
 * friendly target one marker from a pool. Each physics step, FixedUpdate flattens the camera axes
 * onto the ground plane and RefreshPosition slides each marker left or right by its target's
 * bearing. When a target's isActive turns false, its marker goes back to a pool. Init must run
 * first, because it creates the lists that both getters read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadarPanel : MonoBehaviour {
    public Transform OrangeParent;
    public Transform RedParent;
    public Transform GreedParent;
    /// <summary>
    /// Bearing in degrees from the camera's flattened forward at which a marker reaches the strip
    /// edge; targets at or beyond it stay pinned there.
    /// </summary>
    public float MaxAngle = 70f;
    /// <summary>
    /// Pools of markers not yet given to a target: Init removes each one it assigns, and
    /// RefreshPosition adds markers back when their targets go inactive.
    /// </summary>
    List<Image> _orangeMarkers;
    List<Image> _redMarkers;
    List<Image> _greenMarkers;
    List<KeyValuePair<MapActiveObject, Image>> _targets;
    List<KeyValuePair<MapActiveObject, Image>> _secondaryTargets;
    List<KeyValuePair<MapActiveObject, Image>> _friendlyTargets;
    WorldMissionController _missionController;
    Transform _cameraTransform;
    /// <summary>
    /// Half the panel width, so anchored x runs from -_maxX to +_maxX around the centre.
    /// </summary>
    float _maxX;
    Vector2 cameraForward, cameraRight;
    bool _initialized;

    public void Init (WorldMissionController missionController, Transform cameraTransform) {
        // Every child image starts hidden, so only markers later given to a target become visible.
        _orangeMarkers = Utils.GetListOf<Image>(OrangeParent, true);
        _redMarkers = Utils.GetListOf<Image>(RedParent, true);
        _greenMarkers = Utils.GetListOf<Image>(GreedParent, true);
        for (int i = 0; i < _orangeMarkers.Count; i++) _orangeMarkers[i].gameObject.SetActive(false);
        for (int i = 0; i < _redMarkers.Count; i++) _redMarkers[i].gameObject.SetActive(false);
        for (int i = 0; i < _greenMarkers.Count; i++) _greenMarkers[i].gameObject.SetActive(false);
        _missionController = missionController;
        _cameraTransform = cameraTransform;

        _targets = new List<KeyValuePair<MapActiveObject, Image>>();
        _secondaryTargets = new List<KeyValuePair<MapActiveObject, Image>>();
        _friendlyTargets = new List<KeyValuePair<MapActiveObject, Image>>();

        // Destroy targets take red markers and Save targets take green ones, always from index 0,
        // which is then removed. Each parent must hold at least as many images as the targets that
        // draw on it, or the indexer throws.
        for (int i = 0; i < _missionController.Targets.Length; i++) {
            for (int n = 0; n < _missionController.Targets[i].Target.Length; n++) {
                if (_missionController.Targets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy) {
                    _targets.Add(new KeyValuePair<MapActiveObject, Image>(_missionController.Targets[i].Target[n], _redMarkers[0]));
                    _redMarkers[0].gameObject.SetActive(true);
                    _redMarkers.RemoveAt(0);
                } else if (missionController.Targets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Save) {
                    _friendlyTargets.Add(new KeyValuePair<MapActiveObject, Image>(_missionController.Targets[i].Target[n], _greenMarkers[0]));
                    _greenMarkers[0].gameObject.SetActive(true);
                    _greenMarkers.RemoveAt(0);
                }
            }
        }
        // Secondary Destroy targets take orange markers; secondary Save targets take green markers
        // but are still kept in the secondary list.
        for (int i = 0; i < _missionController.SecondaryTargets.Length; i++) {
            for (int n = 0; n < _missionController.SecondaryTargets[i].Target.Length; n++) {
                if (_missionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy) {
                    _secondaryTargets.Add(new KeyValuePair<MapActiveObject, Image>(_missionController.SecondaryTargets[i].Target[n], _orangeMarkers[0]));
                    _orangeMarkers[0].gameObject.SetActive(true);
                    _orangeMarkers.RemoveAt(0);
                } else if (missionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Save) {
                    _secondaryTargets.Add(new KeyValuePair<MapActiveObject, Image>(_missionController.SecondaryTargets[i].Target[n], _greenMarkers[0]));
                    _greenMarkers[0].gameObject.SetActive(true);
                    _greenMarkers.RemoveAt(0);
                }
            }
        }
        _maxX = GetComponent<RectTransform>().sizeDelta.x / 2f;
        _initialized = true;
    }

    void FixedUpdate() {
        if (!_initialized) return;
        // Only x and z are kept, so camera pitch does not affect the bearings computed in
        // RefreshPosition.
        cameraForward = new Vector2(_cameraTransform.forward.x, _cameraTransform.forward.z).normalized;
        cameraRight = new Vector2(_cameraTransform.right.x, _cameraTransform.right.z).normalized;
        RefreshPosition(_targets, _redMarkers);
        RefreshPosition(_secondaryTargets, _orangeMarkers);
        RefreshPosition(_friendlyTargets, _greenMarkers);
    }

    void RefreshPosition (List<KeyValuePair<MapActiveObject, Image>> targetList, List<Image> imagesList) {
        for (int i = 0; i < targetList.Count; i++) {
            // An inactive target hides its marker, returns it to the given pool and leaves the
            // list; i steps back so the element shifted into slot i is not skipped.
            if (!targetList[i].Key.isActive) {
                imagesList.Add(targetList[i].Value);
                targetList[i].Value.gameObject.SetActive(false);
                targetList.RemoveAt(i);
                i--;
            } else {
                var direction = (new Vector2(targetList[i].Key.center.x - _cameraTransform.position.x, targetList[i].Key.center.z - _cameraTransform.position.z)).normalized;
                // Vector2.Angle is unsigned, from 0 to 180, so the sign comes from the right axis:
                // within 90 degrees of camera right means the target lies to the right.
                var angle = Vector2.Angle(cameraForward, direction);
                var side = Vector2.Angle(cameraRight, direction) <= 90f ? 1f : -1f;
                if (angle > 180f) angle -= 360f;
                // Example: with MaxAngle 70 and _maxX 200, a target 35 degrees to the left lands
                // at 35 / 70 * 200 * -1 = -100, and one at 120 degrees sits at the edge, -200.
                if (Mathf.Abs(angle) >= MaxAngle) {
                    targetList[i].Value.rectTransform.anchoredPosition = new Vector2(_maxX * side, 0f);
                } else {
                    targetList[i].Value.rectTransform.anchoredPosition = new Vector2(angle / MaxAngle * _maxX * side, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Collects world positions of markers whose targets are still active, in the order primary,
    /// secondary, friendly. GetMarkersTransforms walks the lists the same way but returns the
    /// transforms.
    /// </summary>
    public List<Vector3> GetMarkersPos () {
        List<Vector3> result = new List<Vector3>();
        for (int i = 0; i < _targets.Count; i++) {
            if (_targets[i].Key.isActive) result.Add(_targets[i].Value.transform.position);
        }
        for (int i = 0; i < _secondaryTargets.Count; i++) {
            if (_secondaryTargets[i].Key.isActive) result.Add(_secondaryTargets[i].Value.transform.position);
        }
        for (int i = 0; i < _friendlyTargets.Count; i++) {
            if (_friendlyTargets[i].Key.isActive) result.Add(_friendlyTargets[i].Value.transform.position);
        }
        return result;
    }

    public List<Transform> GetMarkersTransforms () {
        List<Transform> result = new List<Transform>();
        for (int i = 0; i < _targets.Count; i++) {
            if (_targets[i].Key.isActive) result.Add(_targets[i].Value.transform);
        }
        for (int i = 0; i < _secondaryTargets.Count; i++) {
            if (_secondaryTargets[i].Key.isActive) result.Add(_secondaryTargets[i].Value.transform);
        }
        for (int i = 0; i < _friendlyTargets.Count; i++) {
            if (_friendlyTargets[i].Key.isActive) result.Add(_friendlyTargets[i].Value.transform);
        }
        return result;
    }
}
