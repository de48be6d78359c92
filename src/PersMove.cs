/*
 * Implements an on-screen joystick on a UI Image. Pointer and drag events turn the pointer's
 * offset from the knob's rest point into Direction, a vector no longer than 1, and move the knob
 * PointObject to match. Show and Hide fade both images between the full colour and 60% alpha with
 * DOTween and raise OnStateChanged. Init sets the rest point and radius, so it must run before
 * input is handled; Awake calls it only when the image takes raycasts. Releasing the pointer or
 * ending a drag zeroes Direction and recentres the knob.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class PersMove : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler {

    public Vector2 Direction;
    public RectTransform PointObject;
    public bool UseKeyboard;
    public Event<bool> OnStateChanged;

	private bool moving;

	private Vector2 pointStartPos;
	private float maxDelta;

    private float health = 1;
    private float maxHealth = 1;

    private bool lastUpdateMoving;

    private RectTransform _baseRectTransform;
    private Color _showColor;
    private Color _hideColor;
    private Image _image;
    private Image _pointImage;

    private Tween _showTween;

    public bool isUse
    {
        get { return moving; }
    }

    void Awake()
    {
        _baseRectTransform = GetComponent<RectTransform>();
        _image = GetComponent<Image>();
        _pointImage = PointObject.GetComponent<Image>();
        _showColor = _image.color;
        _hideColor = _image.color;

        // Both images start at the dimmed colour until Show fades them in.
        _hideColor.a *= 0.6f;
        _image.color = _hideColor;
        _pointImage.color = _hideColor;
        // The event is created here, so subscribers must attach after Awake.
        OnStateChanged = new Event<bool>();
        if (_image.raycastTarget)
        {
            Init();
        }
    }

	public void Init(){
		PointObject.localPosition = _baseRectTransform.rect.center;

		pointStartPos = PointObject.localPosition;

        // Knob travel radius is 90% of half the rect height, e.g. a height of 200 gives 90 units.
        maxDelta = _baseRectTransform.rect.height  / 2 * 0.9f;

		Show();
    }

    private void Show()
    {
        // Killing the running fade stops two tweens fighting; each fade starts from the current
        // colour, so an interrupted fade continues without a jump.
        if(_showTween != null) _showTween.Kill();
        Color startColor = _image.color;
        // One tween writes the same colour to both images.
        _showTween = DOTween.To(() => startColor, x => { _image.color = x; _pointImage.color = x; }, _showColor, 0.3f);
        OnStateChanged.Invoke(true);
    }

    public void Hide()
    {
        if (_showTween != null) _showTween.Kill();
        Color startColor = _image.color;
        _showTween = DOTween.To(() => startColor, x => { _image.color = x; _pointImage.color = x; }, _hideColor, 0.5f);
        OnStateChanged.Invoke(false);
    }

	public void Reset(){
		moving = false;
		Direction = Vector3.zero;
		PointObject.localPosition = pointStartPos;
	}


	#region PointerHandler

	public void OnBeginDrag(PointerEventData eventData){
		moving = true;
		RefreshPosition(eventData.position);
    }

	public void OnDrag(PointerEventData eventData){
		RefreshPosition(eventData.position);
    }

	public void OnEndDrag(PointerEventData eventData){
		moving = false;			
		Direction = Vector3.zero;
		PointObject.localPosition = pointStartPos;
    }

	public void OnPointerDown(PointerEventData eventData){
		moving = true;
		RefreshPosition(eventData.position);
    }

    void Update()
    {
    }

	public void OnPointerUp(PointerEventData eventData){
		moving = false;			
		Direction = Vector3.zero;
		PointObject.localPosition = pointStartPos;
    }

	private void RefreshPosition(Vector3 newPosition){
		Vector2 pos;
		// A null camera is what Unity expects for a screen-space overlay canvas.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_baseRectTransform, newPosition, null, out pos);

		// Normalises the offset by the radius, e.g. 45 units right of rest with maxDelta 90 gives
		// (0.5,0).
		Direction = (pos - pointStartPos) / maxDelta;

		float magnitude = Direction.magnitude;
		// Clamps to the unit circle: 180 units right gives (2,0), scaled down to (1,0), so the
		// knob stops at the rim.
		if (magnitude > 1) {
			Direction.x = Direction.x / magnitude;
			Direction.y = Direction.y / magnitude;
		}

		RefreshPointer();
	}

	private void RefreshPointer(){
		PointObject.localPosition = Direction * maxDelta + pointStartPos;
	}
    #endregion pointerhandler
}
