/*
 * Drives one of the in-cabin up or down arrows that step the view between waypoints. Start
 * subscribes it to the waypoint controller's change event and, for red arrows, to the UI
 * controller's up or down press event; OnDestroy removes the same subscriptions. On each waypoint
 * change, OnNewWaypoint shows or hides the arrow and asks the UI controller to refresh its arrows.
 * RedArrowLogics chooses between red and plain variants from the counts of open close and far
 * orders. A click, or a red arrow's UI event, calls MoveInCabinUp or MoveInCabinDown, which move
 * the waypoint by +1 or -1.
 */
using UnityEngine;

public class HF_ArrowToMoveInCabin : HF_Interactable {
	
	public delegate void ArrowChangeHandler(bool state);
	
	[SerializeField]
	private bool isUpTexture = false;
	[SerializeField]
	private bool isDownTexture = false;
	[SerializeField]
	private bool isRed = false;
	[SerializeField]
	private Vector3 scaleOnStart;
	private HF_Animations animator;
    [SerializeField]
    private int waypoint = 1;

	/// <summary>
	/// Once this is set at application quit, the active setter does nothing.
	/// </summary>
	protected bool ItsEnd = false;
	
	/// <summary>
	/// Only red up arrows raise this event, passing the new visibility, and only when it actually
	/// changes.
	/// </summary>
	public static event ArrowChangeHandler OnRedUpArrowStateChange;

	/// <summary>
	/// Extra scale factor shared by every arrow: set to 0.875 on a click and reset to 1 by ResetClickScale
	/// after 0.1 s, so the hovered arrow briefly shrinks to 1.1 * 0.875 = 0.9625 of its start size.
	/// </summary>
	private static float clickScale = 1;

	private void Start(){
		scaleOnStart = transform.localScale;
        HF_WaypointsController waypointsController = HF_WaypointsController.Instance;
        if(!waypointsController) {
            // Without a waypoint controller, the component removes itself before subscribing to
            // anything.
            Destroy(this);
            return;
        }
		animator = GetComponent<HF_Animations>();
        waypointsController.OnCurrentWaypointChanged += OnNewWaypoint;
		if(isRed){
			if(isUpTexture){
				HF_UIController.Instance.OnUpArrowPressed += OnAnyClick;
				HF_UIController.Instance.OnUpArrowPressed += OnUp;
			} else {
				HF_UIController.Instance.OnDownArrowPressed += OnDown;
				HF_UIController.Instance.OnDownArrowPressed += OnAnyClick;
			}
		}
	}

	protected bool active{
		// This setter has no getter. It returns early when the renderer already matches, so the
		// red-up event fires only on real changes. Red arrows also start their animation when
		// shown and switch their BoxCollider along with the renderer.
		set{
			if(ItsEnd) return;
			if(renderer.enabled == value) return;
			if(isUpTexture && isRed && OnRedUpArrowStateChange != null) OnRedUpArrowStateChange(value);
			if(value && animator != null && isRed) { 
				animator.Play(true, true);
			}
			renderer.enabled = value;
			BoxCollider bc = GetComponent<BoxCollider>();
			if(bc != null && isRed) bc.enabled = value;
		}
	}
	
	private void Update () {
		// Restarts a visible red arrow's animation whenever it stops, so the animation keeps
		// looping.
		if(renderer.enabled && animator != null && isRed && !animator.isPlaying) animator.Play(true, true);
	}

	private void OnApplicationQuit(){
		ItsEnd = true;
	}
	
	/// <summary>
	/// The empty override means the base class's Awake does not run for this arrow.
	/// </summary>
	protected override void Awake() {}
	void OnDestroy(){
		if(HF_WaypointsController.Instance)
			HF_WaypointsController.Instance.OnCurrentWaypointChanged -= OnNewWaypoint;
		// Stops a pending ResetClickScale call so it cannot run on a destroyed object.
		CancelInvoke();
		if(HF_UIController.Instance == null) return;
		if(isRed){
			if(isUpTexture){
				HF_UIController.Instance.OnUpArrowPressed -= OnAnyClick;
				HF_UIController.Instance.OnUpArrowPressed -= OnUp;
			} else {
				HF_UIController.Instance.OnDownArrowPressed -= OnDown;
				HF_UIController.Instance.OnDownArrowPressed -= OnAnyClick;
			}
		}
	}
	
	private void ResetClickScale() {
		clickScale = 1;
	}

	private void OnUp () {
		// Ignores the press while a global block is on (unless this arrow is listed as an
		// exception), or while the safe or level-end screen is active.
		if(HF_BlockAll.Activated
		|| HF_InteractionController.Instance.BlockAll && !HF_InteractionController.Instance.BlockAllExceptions.Contains(this)
		|| (HF_Safe.Instance && HF_Safe.Instance.gameObject.activeInHierarchy) 
		|| (HF_UILevelEnd.Instance && HF_UILevelEnd.Instance.gameObject.activeInHierarchy)) 
			return;
		MoveInCabinUp();
	}
	
	private void OnDown () {
		// Uses the same guards as OnUp.
		if(HF_BlockAll.Activated
		|| HF_InteractionController.Instance.BlockAll && !HF_InteractionController.Instance.BlockAllExceptions.Contains(this)
		|| (HF_Safe.Instance && HF_Safe.Instance.gameObject.activeInHierarchy) 
		|| (HF_UILevelEnd.Instance && HF_UILevelEnd.Instance.gameObject.activeInHierarchy)) 
			return;
		MoveInCabinDown();
	}

	private void OnAnyClick () {
		FireOnClick();
	}
	
	private void OnNewWaypoint () {
		 // On the first level at waypoint 2, down arrows are hidden and unclickable.
		 if(HF_GameController.Instance.IsFirstLevel && HF_WaypointsController.Instance.CurrentWaypoint == 2 && !isUpTexture) { 
                active = false;
                BoxCollider bc = GetComponent<BoxCollider>();
                if(bc != null) bc.enabled = false;
          }	else { 			
			// For example, an arrow with waypoint 3 is hidden at waypoint 3 and shown at waypoints
			// 1 or 2.
			bool active2 = HF_WaypointsController.Instance.CurrentWaypoint == waypoint ? false : true;
			active = active2;
			BoxCollider bc = GetComponent<BoxCollider>();
			if(bc != null)
				bc.enabled = active2;
		}
		HF_UIController.Instance.UpdateArrows();
	}
	
	public override void OnSelectionActive () {
		// Grows to 1.1 times the start size while hovered.
		transform.localScale = scaleOnStart * 1.1f * clickScale;
	}

	public override void OnSelectionLost () {
		transform.localScale = scaleOnStart;
	}
	
	public override void OnInteraction () {
		if(HF_UILevelStartPopUp.Instance.PopUpActive || HF_UILevelEndPopUp.Instance.PopUpActive) return;
		OnAnyClick();
		if(isUpTexture) MoveInCabinUp();
		else MoveInCabinDown();
		// Shrinks the hover scale for 0.1 s as click feedback; ResetClickScale restores it.
		clickScale = HF_Constants.OnButtonDownScaleMultiplier;
		Invoke("ResetClickScale", 0.1f);
	}

	public void MoveInCabinUp() {
		if(HF_UILevelStartPopUp.Instance.PopUpActive) return;
		// MoveToPoint reports whether the move happened. The trolley sound plays only then, but
		// the back-button handling runs either way.
		if(HF_WaypointsController.Instance.MoveToPoint(1)){
			HF_AudioController.Play("trolley_move");
		}
		HF_InteractionController.Instance.OnBackButton();
	}
	
	public void MoveInCabinDown() {
         // On the first level, a down move is refused while the view is at waypoint 2 or heading
         // to it.
         if(HF_GameController.Instance.IsFirstLevel && (HF_WaypointsController.Instance.CurrentWaypoint == 2 || HF_WaypointsController.Instance.NextWaypoint == 2) && !isUpTexture) return;
		if(HF_UILevelStartPopUp.Instance.PopUpActive) return;
		if(HF_WaypointsController.Instance.MoveToPoint(-1)){
				HF_AudioController.Play("trolley_move");
		}
		HF_InteractionController.Instance.OnBackButton();
		// A down move also turns the lamp renderers back on.
		HF_LampsController.Instance.SetLampsRendererEnabled(true);
	}
	
	public void RedArrowLogics () {
		// Plain arrows start from their current visibility and red ones from hidden. If no case
		// below matches, a plain arrow keeps its visibility and a red one is hidden.
		bool active = renderer.enabled;
		if(isRed) active = false;
		// Waypoints 1 and 2 consult up arrows, and waypoint 3 consults down arrows; the red and
		// plain variants get opposite values. For example, at waypoint 2 with activeOrdersFar = 2,
		// the red up arrow shows and the plain one hides.
		switch(HF_WaypointsController.Instance.CurrentWaypoint) {
			case 1:
				if(isUpTexture){ 
					if(isRed) {
						active = HF_OrdersController.Instance.activeOrdersClose > 0 || HF_OrdersController.Instance.activeOrdersFar > 0;  
					}
					else {
						active = !(HF_OrdersController.Instance.activeOrdersClose > 0 || HF_OrdersController.Instance.activeOrdersFar > 0);
					}
				}
				break;
			case 2:
				if(isUpTexture){ 
					if(isRed){
						active =  HF_OrdersController.Instance.activeOrdersFar > 0;
					}
					else {
						active = HF_OrdersController.Instance.activeOrdersFar <= 0;
					}
				}
				break;
			case 3:
				if(isDownTexture){ 
					if(isRed){
						active = HF_OrdersController.Instance.activeOrdersClose > 0;  
					}
					else{
						active = HF_OrdersController.Instance.activeOrdersClose <= 0;
					}
				}
				break;
		}
		this.active = active;
	}
	
	public static HF_Interactable GetArrow(bool up){
		// Returns the HF_Interactable on the UI controller's up or down arrow button, which is not
		// necessarily this instance.
		return (up ? HF_UIController.Instance.UpArrowButton : HF_UIController.Instance.DownArrowButton).GetComponent<HF_Interactable>();
	}
}
