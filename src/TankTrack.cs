/*
 * Drives a tank's track visuals. Init makes a private copy of the track material and records wheel
 * offsets. FixedUpdate moves each wheel point to its wheel collider's pose, and TrackMove scrolls
 * the track texture and turns the wheel meshes by the same amount. WheelsPoint, WheelsMesh and
 * WheelsCollider are read with one shared index, and each needs at least one entry.
 */
using UnityEngine;

public class TankTrack : MonoBehaviour {
	
	public WheelCollider[] WheelsCollider;
	public Transform[] WheelsPoint;
	public Transform[] WheelsMesh;
	public SkinnedMeshRenderer GsncRenderer;
    public Transform[] AdditionalWheelsRotate;
    public bool InversRotate;
    private Material _gsncMaterial;
	private Vector2 _trackOffset;
    private Vector3[] _wheelPointOffset;
    private bool _initialized;
    private Vector3 _wheelAngle;
    private Vector3 _additonWheelAngle;
    private float _wheelAngleKoef;
	float _wheelMinY;
	public void Init () {
		if(!_initialized) {
			// Cloning the shared material means the texture scrolling in TrackMove changes only
			// this renderer, not every renderer that uses the same asset.
			_gsncMaterial = new Material(GsncRenderer.sharedMaterial);
			GsncRenderer.sharedMaterial = _gsncMaterial;
			_trackOffset = _gsncMaterial.mainTextureOffset;
            _wheelPointOffset = new Vector3[WheelsPoint.Length];
			for(int i = 0; i < WheelsPoint.Length; i++) {
				_wheelPointOffset[i] = WheelsMesh[i].localPosition;
				_wheelPointOffset[i].y -= 0.1f;
				_wheelPointOffset[i].z = 0;
				_wheelPointOffset[i].x = 0;
				
			}
			// Degrees of wheel spin per unit of track offset: with radius 0.5 this is -0.5*40*π ≈
			// -62.8, so TrackMove(0.1) turns the wheels about 6.3 degrees.
			_wheelAngleKoef = - WheelsCollider[0].radius * 40 * Mathf.PI;
			_initialized = true;
			_wheelMinY = WheelsPoint[0].localPosition.y - 0.35f;
		}
		
		_trackOffset = Vector2.zero;
		
        // Every wheel mesh later gets this one angle, taken from the first mesh.
        _wheelAngle = WheelsMesh[0].localEulerAngles;
        if(AdditionalWheelsRotate.Length > 0)
            _additonWheelAngle = AdditionalWheelsRotate[0].localEulerAngles;
		
		TrackMove(0);
	}
	
	
	void FixedUpdate () {
        if (!_initialized) return;
		for(int i = 0; i < WheelsPoint.Length; i++) {
			
            Vector3 pos;
            Quaternion quat;
            WheelsCollider[i].GetWorldPose(out pos, out quat);
            WheelsPoint[i].position = pos;
			
			pos = WheelsPoint[i].localPosition;
            pos -= _wheelPointOffset[i];
			// Keeps a wheel point from dropping more than 0.35 below the first wheel point's
			// starting height.
			if(pos.y < _wheelMinY) {
				pos.y = _wheelMinY;
			}
			WheelsPoint[i].localPosition = pos;
		}
	}
	
	public void TrackMove(float value) {
		_trackOffset.y += value;
		_gsncMaterial.mainTextureOffset = _trackOffset;
        _wheelAngle.z += value * _wheelAngleKoef * (!InversRotate ? 1: -1);
		
        _additonWheelAngle.z += value * _wheelAngleKoef * (!InversRotate ? 1 : -1); 

        for(int i = 0; i < WheelsMesh.Length; i++) {
			 
            WheelsMesh[i].localEulerAngles = _wheelAngle;
		}

        for (int i = 0; i < AdditionalWheelsRotate.Length; i++)
        {

            AdditionalWheelsRotate[i].localEulerAngles = _additonWheelAngle;
        }

		
	}
}
