using UnityEngine;

public class HF_Stewardess : MonoBehaviour 
{		
	private bool _isRedUpArrowActive;
	
	/// <summary>
	/// Subscribes on every enable, removing the earlier subscription first, and unsubscribes in
	/// OnDestroy.
	/// </summary>
	void OnEnable()
	{
		_isRedUpArrowActive = false;
		animation.Stop();
		HF_ArrowToMoveInCabin.OnRedUpArrowStateChange -= OnArrowStateChange;
		HF_ArrowToMoveInCabin.OnRedUpArrowStateChange += OnArrowStateChange;
	}
	
	void OnDestroy()
	{
		HF_ArrowToMoveInCabin.OnRedUpArrowStateChange -= OnArrowStateChange;
	}
	
	void OnArrowStateChange(bool state)
	{
		_isRedUpArrowActive = state;
	}
	
	void Update() 
	{
		if (_isRedUpArrowActive)
		{
			// Starts the clip again as soon as it ends, for as long as the arrow is active.
			if (!animation.IsPlaying("Stewrdess_Hand"))
				animation.Play("Stewrdess_Hand");
		}
	}
}
