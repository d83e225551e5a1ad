/*
 * Eases an object toward its start position plus Slide while a tk2d UI item is hovered, and back
 * when it isn't. OnEnable hooks the item's hover, down and up events to the IsOver and IsDown
 * flags; OnDisable clears both and unhooks. FixedUpdate clears both flags once AInput.Pressed()
 * returns false, and Update moves the object. Only IsOver affects the position; OnToggleHover
 * fires on each change of IsOver.
 */
using UnityEngine;
using System;

public class HF_UIHoverSlide : tk2dUIBaseItemControl {

	public		event 		Action<HF_UIHoverSlide> OnToggleHover;

	private		bool		isOver;
	public 		bool 		IsOver{
		get{ return isOver; } 
		set{ 
			if (isOver != value){
				isOver = value;
				if (OnToggleHover != null)
					OnToggleHover(this);
			}
		}
	}
	
	private		bool		isDown;
	public 		bool 		IsDown{
		get{ 
			return isDown; } set{ 
			if (isDown != value)
			{
				isDown = value;
			}
		}
	}
	
	public Vector3 					Slide;
	public float					speed;
	private Vector3					startPos;
	
	void Start () {
		// Captured in Start, so Slide is an offset from wherever the object sat at that moment.
		startPos = this.transform.localPosition;
	}

	void OnEnable(){
		if(uiItem){
			uiItem.OnHoverOver	+= HoverOver;
			uiItem.OnHoverOut	+= HoverOut;
			uiItem.OnDown		+= DownOver;
			uiItem.OnUp 		+= DownOut;
		}
	}
	
	void OnDisable(){
		if(uiItem){
			DownOut();
			HoverOut();
			uiItem.OnHoverOver	-= HoverOver;
			uiItem.OnHoverOut	-= HoverOut;
			uiItem.OnDown		-= DownOver;
			uiItem.OnUp 		-= DownOut;
		}
	}

	private void HoverOver(){
		IsOver = true;
	}
	
	private void HoverOut(){
		IsOver = false;
	}
	
	private void DownOver(){
		IsDown = true;
	}
	
	private void DownOut(){
		IsDown = false;
	}

	void FixedUpdate () {
		if((IsOver || IsDown) && !AInput.Pressed()){
			IsOver				= false;
			IsDown 				= false;
		}
	}
	
	void Update () {
		// The step is a fraction of the remaining distance: speed 10 at 60 fps moves about a sixth
		// of the gap per frame, and a product of 1 or more snaps to the target.
		this.transform.localPosition = Vector3.Lerp(
			this.transform.localPosition, 
			startPos + Slide*(IsOver?1:0), 
			speed*Time.deltaTime
		);
	}
}
