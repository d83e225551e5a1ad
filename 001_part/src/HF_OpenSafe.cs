/*
 * Clickable object that opens or closes the HF_Safe. With _open set, a click plays a sound and
 * shows the safe; otherwise it hides it. Only an active, open-type instance registers itself as
 * Instance, and it clears Instance on destroy only if it still holds it.
 */
using UnityEngine;

public class HF_OpenSafe : HF_Interactable {

	public static HF_OpenSafe Instance { get; private set; }

	[SerializeField] private bool _open = true;
	
	private void OnDestroy()
	{
        base.OnDestroy();
        if (Instance == this)
            Instance = null;
	}
	
	void Start()
	{
		Interaction = HF_InteractionType.SingleClick;
		
		if (_open && gameObject.activeSelf)
		{
			Instance = this;
		}
        // On Hawaii levels 1 to 4, the BoxCollider is switched off if present.
        if (HF_GameController.Instance.CurrentLevelLocation == "HawaiiLocation")
        {
            if (HF_GameController.Instance.CurrentLevelName == "Level 1" || HF_GameController.Instance.CurrentLevelName == "Level 2" || HF_GameController.Instance.CurrentLevelName == "Level 3" || HF_GameController.Instance.CurrentLevelName == "Level 4")
            {
                if (gameObject.GetComponent<BoxCollider>())
                    gameObject.GetComponent<BoxCollider>().enabled = false;
            }
        }
	}
	
	public override void OnInteraction()
	{
		// Without an HF_Safe instance the click is ignored entirely, including FireOnClick.
		if (!HF_Safe.Instance) return;
		
		FireOnClick();
		
		if (_open)
		{
			HF_AudioController.Play("2_plate_grab_mp3");
            HF_Safe.Instance.Show();
		}
		else
		{
            HF_Safe.Instance.Hide();
		}
	}
}
