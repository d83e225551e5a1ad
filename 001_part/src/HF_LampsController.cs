using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Singleton that gathers the HF_Lamp components under it and turns seat orders on or off by chair
/// Id. A lamp object can be shared by several seats, so it is switched off only once none of the
/// other seats using it still has an order.
/// </summary>
public class HF_LampsController : HF_Manager {
    public static HF_LampsController Instance { get; private set; }

    public List<HF_Lamp> Lamps;

    void Awake() { Instance = this; }

    private void OnDestroy() { Instance = null; }

    public override void OnUpdateData() {
        Lamps.Clear();

        // Unlike the HUD map, inactive children are skipped here.
        var children = gameObject.GetComponentsInChildren<Transform>();

        foreach(var child in children) {
            var c = child.gameObject.GetComponent<HF_Lamp>();
            if(c) Lamps.Add(c);
        }
    }

    public void DeactivateOrder(int chairID) {
        var hudChair =
            Lamps.Where(a => a.Id == chairID).ToArray().FirstOrDefault();
        if(hudChair) {
            // Collects the other seats that share this seat's lamp object.
            var lamps = Lamps.Where(
                    a => a != hudChair && a.Lamp == hudChair.Lamp)
                .ToArray();

            bool turnOff = true;

            foreach(var lamp in lamps) {
                if(lamp.order) {
                    turnOff = false;
                    break;
                }
            }

            hudChair.NoOrder(turnOff);
        }
    }

    public void ActivateOrder(int chairID) {
        var hudChair =
            Lamps.Where(a => a.Id == chairID).ToArray().FirstOrDefault();
        if(hudChair)
            hudChair.Order();
    }

    public void SetLampsRendererEnabled(bool value) {
        foreach(var lamp in Lamps) {
			// Only lamps with these four Ids are affected, and a missing Lamp object is skipped.
			if(lamp.Id == 11 || lamp.Id == 16 || lamp.Id == 21 || lamp.Id == 26)
			{
				if(lamp.Lamp != null)
				{
					lamp.Lamp.renderer.enabled = value;
				}
			}
        }
    }
}
