/*
 * Keeps positions inside limits marked by child transforms named after tk2d anchors. Awake sets
 * this component as the shared Instance and maps each of nine anchor values to the child whose
 * name matches that anchor's enum name. Clamp then uses that child's world position as a bound on
 * one or both axes, depending on the anchor. Awake must run before Clamp.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class HF_AnchorsLimiter : MonoBehaviour {
	public static HF_AnchorsLimiter Instance = null;
	/// <summary>
	/// Awake fills this with nine entries, one per anchor; if a matching child is missing, its
	/// entry holds null.
	/// </summary>
	private Dictionary<tk2dBaseSprite.Anchor, Transform> _limiters = new Dictionary<tk2dBaseSprite.Anchor, Transform>();

	void OnDestroy() {
		Instance = null;
	}

	void Awake() {
		Instance = this;
		// Clearing first lets Awake run again without Add throwing on keys that are already
		// present.
		if(_limiters == null) _limiters = new Dictionary<tk2dBaseSprite.Anchor, Transform>();
		else _limiters.Clear();
		_limiters.Add(tk2dBaseSprite.Anchor.LowerCenter, GetTransform(tk2dBaseSprite.Anchor.LowerCenter));
		_limiters.Add(tk2dBaseSprite.Anchor.LowerLeft, GetTransform(tk2dBaseSprite.Anchor.LowerLeft));
		_limiters.Add(tk2dBaseSprite.Anchor.LowerRight, GetTransform(tk2dBaseSprite.Anchor.LowerRight));
		_limiters.Add(tk2dBaseSprite.Anchor.MiddleCenter, GetTransform(tk2dBaseSprite.Anchor.MiddleCenter));
		_limiters.Add(tk2dBaseSprite.Anchor.MiddleLeft, GetTransform(tk2dBaseSprite.Anchor.MiddleLeft));
		_limiters.Add(tk2dBaseSprite.Anchor.MiddleRight, GetTransform(tk2dBaseSprite.Anchor.MiddleRight));
		_limiters.Add(tk2dBaseSprite.Anchor.UpperCenter, GetTransform(tk2dBaseSprite.Anchor.UpperCenter));
		_limiters.Add(tk2dBaseSprite.Anchor.UpperLeft, GetTransform(tk2dBaseSprite.Anchor.UpperLeft));
		_limiters.Add(tk2dBaseSprite.Anchor.UpperRight, GetTransform(tk2dBaseSprite.Anchor.UpperRight));
	}

	private Transform GetTransform(tk2dBaseSprite.Anchor anchor){
		// Looks up the child by the anchor's enum name, such as "LowerLeft".
		return transform.FindChild(anchor.ToString());
	}

	public Vector3 Clamp(Vector3 pos, tk2dBaseSprite.Anchor anchorType) {
		Vector3 limiterPosition = (_limiters[anchorType] as Transform).position;
		// Lower anchors raise y to at least the limiter's y, and Upper anchors lower it to at most
		// that y. Left anchors raise x, and Right anchors lower x. For example, UpperRight with a
		// limiter at (5, 3) turns (7, 1) into (5, 1). MiddleCenter has no case, so that position
		// comes back unchanged.
		switch(anchorType) {
			case tk2dBaseSprite.Anchor.LowerCenter:
				if(pos.y < limiterPosition.y) pos.y = limiterPosition.y;
				break;
			case tk2dBaseSprite.Anchor.LowerLeft:
				if(pos.y < limiterPosition.y) pos.y = limiterPosition.y;
				if(pos.x < limiterPosition.x) pos.x = limiterPosition.x;
				break;
			case tk2dBaseSprite.Anchor.LowerRight:
				if(pos.y < limiterPosition.y) pos.y = limiterPosition.y;
				if(pos.x > limiterPosition.x) pos.x = limiterPosition.x;
				break;
			case tk2dBaseSprite.Anchor.MiddleLeft:
				if(pos.x < limiterPosition.x) pos.x = limiterPosition.x;
				break;
			case tk2dBaseSprite.Anchor.MiddleRight:
				if(pos.x > limiterPosition.x) pos.x = limiterPosition.x;
				break;
			case tk2dBaseSprite.Anchor.UpperCenter:
				if(pos.y > limiterPosition.y) pos.y = limiterPosition.y;
				break;
			case tk2dBaseSprite.Anchor.UpperLeft:
				if(pos.y > limiterPosition.y) pos.y = limiterPosition.y;
				if(pos.x < limiterPosition.x) pos.x = limiterPosition.x;
				break;
			case tk2dBaseSprite.Anchor.UpperRight:
				if(pos.y > limiterPosition.y) pos.y = limiterPosition.y;
				if(pos.x > limiterPosition.x) pos.x = limiterPosition.x;
				break;
		}
		return pos;
	}
}
