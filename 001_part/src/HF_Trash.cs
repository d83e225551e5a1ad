/*
 * A drop target for dragged interactables. A drop sends OnTrash to the item, raises the
 * dragging-success event and spawns an effect loaded from Resources. While hovered during a drag
 * it shows an open state, with a sound and a hover object that replaces its renderer. Losing the
 * selection closes it again. At HawaiiLocation, for levels below 5, Start deactivates it before it
 * registers as Instance.
 */
using UnityEngine;

public class HF_Trash : HF_Interactable
{
	[SerializeField]
	private GameObject	OnHoverTexture;
	
	private bool	isTrashOpen;	
	
	public static HF_Trash Instance { get; private set; }
	
	void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}
	
	private bool IsTrashOpen
	{
		get { return isTrashOpen; }
		set
		{
			// Work is done only when the state changes, so the open sound plays once per opening.
			if(value != isTrashOpen)
			{
				isTrashOpen = value;
				if(isTrashOpen)
				{
					HF_AudioController.Play("OpenTrashSound", false);
					// Without a hover object, opening only plays the sound.
					if(OnHoverTexture)
					{
						renderer.enabled = false;
						OnHoverTexture.SetActive(true);
					}
				}
				else 
				{
					if(OnHoverTexture)
					{
						renderer.enabled = true;
						OnHoverTexture.SetActive(false);
					}
				}
			}
		}
	}
	
	protected override void Awake()
	{		
		base.Awake();	
	}
	

	void Start()
	{		
		if (HF_GameController.Instance.CurrentLevelLocation == "HawaiiLocation" &&
			HF_UILevel.SelectedLevelNumber < 5)
		{
			gameObject.SetActive(false);
			return;
		}		
		if (gameObject.activeSelf)
		{
			Instance = this;
		}		
		// Ensures the trash starts in the closed state.
		OnSelectionLost();
	}
	
	public override bool OnInteraction(HF_Interactable dropped)
	{	
		if (dropped == null)
			return false;
		
		dropped.SendMessage("OnTrash");
		
		FireOnDraggingSuccess();
		
		GameObject go = Resources.Load("FX/CombinedDone", typeof(GameObject)) as GameObject;
		if (go)
		{
			// The effect spawns at the trash position with z reduced by 5.
			go = (GameObject)Instantiate(go, transform.position - new Vector3(0f, 0f, 5f), Quaternion.identity);
		}
		return true;
	}
	
	public override void OnSelectionActive()
	{		
		// Hovering without a drag counts as losing the selection, so the trash stays closed.
		if (HF_InteractionController.Instance.IsDragging)
		{
			base.OnSelectionActive();
			IsTrashOpen = true;
		}
		else
			OnSelectionLost();
	}
	
	public override void OnSelectionLost()
	{	
		base.OnSelectionLost();
		IsTrashOpen = false;
	}
}
