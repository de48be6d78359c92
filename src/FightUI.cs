/*
 * Builds the in-battle HUD for the player machine and wires it to the world. Init fades the canvas
 * in, fills a pool of weapon cursors, hands the joystick direction and camera to the
 * TankController, binds the health display, scales the auto-target range by a bonus, and shows one
 * shot button for each filled weapon slot (Machinegun, SpecialGun, Action). Weapon cursors move
 * between a free list and a map keyed by the tracked transform, and SetWeaponCursor does every
 * move. Init must run before PlayerReInit, which uses the map Init creates, and before FixedUpdate
 * does any work.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FightUI : MonoBehaviour {

	public PersMove MoveControl;
	public TankCameraControll CameraControll;
	public Transform WeaponCursorParent;
	public AutoTargetController AutoTargetController;
	public ShotButton NormalShot, SpecialShot, ActionButton;
	public Image HealthBar;
	public Text HealthText;
	public MissionInfoPanel MissionInfoPanel;
	public RadarPanel RadarPanel;
	public WarningMessage WarningMessage;
	public TargetMessageController TargetMessageController;
	public HitWarning HitWarning;
	public TankRecover TankRecover;
	public DuelCounter DuelCounter;
	public AutotargetSupport AutotargetSupport;
	public TutorialMessage MissionMessage;

	/// <summary>
	/// Free cursors sit in _weaponCursorList and cursors in use sit in _weaponCursors, keyed by the
	/// transform they follow; a cursor is only ever in one of the two.
	/// </summary>
	private TankController _mechController;
	private WeaponController _weaponController;
	private Dictionary<Transform, WeaponCursorObject> _weaponCursors; 
	private List<WeaponCursorObject> _weaponCursorList;
	private Camera _camera;
	private WorldController _worldController;
	private CanvasGroup _myCanvasGroup;
	private bool _initialized;

	public void Init(WorldController worldController, Transform cameraTransform) {
		// The canvas group starts fully transparent and DOTween fades it to opaque over one
		// second.
		_myCanvasGroup = GetComponent<CanvasGroup>();
		_myCanvasGroup.alpha = 0f;
		_myCanvasGroup.DOFade(1f, 1f);
		MoveControl.Reset();
		DuelCounter.gameObject.SetActive(false);

		gameObject.SetActive(true);
		
		_worldController = worldController;
		// If the scene has no EventSystem, one is created so the HUD buttons receive input.
		CheckEventSystem();

		_weaponCursors = new Dictionary<Transform, WeaponCursorObject>();
		// The cursors returned for WeaponCursorParent form the starting free pool, and each is
		// given a reference back to this UI.
		_weaponCursorList = WeaponCursorParent.GetListOf<WeaponCursorObject>(true);
		for (int i = 0; i < _weaponCursorList.Count; i++) {
			_weaponCursorList[i].Init(this);
		}
		_weaponController = WorldController.PlayerMachine.GetComponent<WeaponController>();

		_camera = cameraTransform.GetComponentInChildren<Camera>();
		HitWarning.Init(_camera.transform);
		WarningMessage.Hide();
		TargetMessageController.Init(_worldController.GameController.WorldMissionController, AutoTargetController);

		// Ten seconds after Init, SendFpsAnalitics spawns the FPS analytics object.
		Invoke("SendFpsAnalitics", 10f);

		_mechController = WorldController.PlayerMachine.GetComponent<TankController>();
		// Movement is passed as a lambda, so the controller reads the joystick direction whenever
		// it asks, not a copy taken at Init.
		_mechController.Init(
			this, 
			() => {return MoveControl.Direction;}, 
			CameraControll, 
			StaticData.EquipedCards);

		CameraControll.Init(_mechController, AutoTargetController, cameraTransform);
		CameraControll.gameObject.SetActive(true);

		// The event value feeds the bar fill, and the text shows the absolute health from
		// GetHealth. The two lines below set the first values, because the listener only runs when
		// health changes.
		_mechController.OnHealthChange.AddListener((val) => {HealthBar.fillAmount = val; HealthText.text = _mechController.GetHealth().ToString("F0");});
		HealthBar.fillAmount = _mechController.health;
		HealthText.text = _mechController.GetHealth().ToString();

		TankRecover.Init(_mechController.rigidbody, MoveControl, _worldController.StartPosition);
		// The range is the base constant times the bonus multiplier; with a base of 100 and a
		// bonus of 1.2, targets are searched out to 120.
		AutoTargetController.SetTargettingTransform(CameraControll.CameraTransform, Constants.AUTOTARGET_DISTANCE * GameController.BonusManager.GetBonus(Bonus.BonusType.Tank_AutotargetDistance, Weapon.WeaponPlace.Machinegun));
		AutoTargetController.ResetTarget();
		AutotargetSupport.Init(AutoTargetController, this);
		MissionInfoPanel.Init(_worldController.GameController.WorldMissionController);
		RadarPanel.Init(_worldController.GameController.WorldMissionController, CameraControll.CameraRotate);

		// Each slot's button gets four things: a delay query for its reload display, the fire
		// call, the weapon's icon and the camera-correction callback. An empty slot hides its
		// button.
		if (_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun] != null) {
			NormalShot.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].ShowButtonDelay;
			NormalShot.gameObject.SetActive(true);
			NormalShot.Init(
				() => {return _weaponController.ShotDelay(Weapon.WeaponPlace.Machinegun);},
				() => {_weaponController.ShotMachinegun();},
				_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].ButtonIcon,
				CameraControll.CorrectCameraByShootingButton);
		}
		else {
			NormalShot.gameObject.SetActive(false);
		}

		if (_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun] != null) {
			SpecialShot.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].ShowButtonDelay;
			SpecialShot.gameObject.SetActive(true);
			SpecialShot.Init(
				() => {return _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun);},
				() => {_weaponController.ShotSpecial();},
				_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].ButtonIcon,
				CameraControll.CorrectCameraByShootingButton);
		}
		else {
			SpecialShot.gameObject.SetActive(false);
		}

		if (_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action] != null) {
			ActionButton.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].ShowButtonDelay;
			ActionButton.gameObject.SetActive(true);
			ActionButton.Init(
				() => {return _weaponController.ShotDelay(Weapon.WeaponPlace.Action);},
				() => {_weaponController.SpecialAction();},
				_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].ButtonIcon,
				CameraControll.CorrectCameraByShootingButton);
		}
		else {
			ActionButton.gameObject.SetActive(false);
		}

		// vvvvvv         MISSION UI        vvvvvv
		if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel) {
			DuelCounter.gameObject.SetActive(true);
			DuelCounter.Init(3 * 60);
		}
		// ^^^^^^          MISSION UI          ^^^^^^
		_initialized = true;
	}

	public void PlayerReInit() {
		// Every cursor except the one on the camera transform goes back to the pool. The keys are
		// copied with ToArray first, because SetWeaponCursor removes entries, and removing from a
		// Dictionary while enumerating it throws.
		Transform[] cursors = _weaponCursors.Keys.Where(cursor => cursor != CameraControll.CameraTransform).ToArray();
		for (int i = 0; i < cursors.Length; i++) {
			SetWeaponCursor(cursors[i]);
		}
		
		// The controller is bound again with the same direction lambda, camera and equipped cards
		// that Init used.
		_mechController.Init(
			this, 
			() => {return MoveControl.Direction;}, 
			CameraControll, 
			StaticData.EquipedCards);
		
		_mechController.OnHealthChange.AddListener((val) => {HealthBar.fillAmount = val; HealthText.text = _mechController.GetHealth().ToString("F0");});
		HealthBar.fillAmount = _mechController.health;
		HealthText.text = _mechController.GetHealth().ToString();
	}

	private void SendFpsAnalitics() {
		GameObject requester = new GameObject("FPSAnalitics");
		requester.AddComponent<FPSAnalitics>();
		// A null parent leaves the analytics object at the scene root.
		requester.transform.parent = null;
	}

	/// <summary>
	/// A tracked transform given a sprite is shown again with that sprite and colour. A tracked
	/// transform given no sprite hides its cursor and returns it to the free list. An untracked
	/// transform takes the first free cursor. The default colour is new Color(), which is
	/// transparent black.
	/// </summary>
	public void SetWeaponCursor(Transform targetTransform, Sprite sprite = null, Color color = new Color()) {
		if (_weaponCursors.ContainsKey(targetTransform)) {
			if (sprite != null) {
				_weaponCursors[targetTransform].Show(targetTransform, sprite, color);
			}
			else {
				_weaponCursorList.Add(_weaponCursors[targetTransform]);
				_weaponCursors[targetTransform].Hide();
				_weaponCursors.Remove(targetTransform);
			}
		}
		else {
			_weaponCursorList[0].Show(targetTransform, sprite, color);
			_weaponCursors.Add(targetTransform, _weaponCursorList[0]);
			_weaponCursorList.RemoveAt(0);
		}
	}

	private void FixedUpdate() {
		if (!_initialized) {
			return;
		}
		UpdateCursors();
	}

	private void UpdateCursors() {
	}

	public Vector2 GetScreenPosition(Vector3 position) {
		Vector3 scrnPos = _camera.WorldToScreenPoint(position);
		// A negative z means the point is behind the camera, so it is placed off-screen at (-100,
		// -100).
		if (scrnPos.z < 0f) {
			return new Vector2(-100f, -100f);
		}
		else {
			// Pixels are divided by the parent's scale to get canvas units; pixel (800, 400) under
			// a parent scaled by 2 gives (400, 200).
			float x = scrnPos.x / transform.parent.localScale.x;
			float y = scrnPos.y / transform.parent.localScale.y;
			return new Vector2(x, y);
		}
	}

	public void PauseShow() {
		PauseWindow.Show(_worldController.GameController);
	}

	private void CheckEventSystem() {
		if (FindObjectOfType<EventSystem>() == null) {
			GameObject system = new GameObject("eventSystem");
			// The new EventSystem is put under this object's grandparent.
			system.transform.parent = transform.parent.parent;
			system.AddComponent<EventSystem>();
			system.AddComponent<StandaloneInputModule>();
		}
	}
}
