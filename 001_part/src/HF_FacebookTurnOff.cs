/*
 * Deactivates its object on every enable while HF_Constants.FacebookOff is true.
 */
using UnityEngine;

public class HF_FacebookTurnOff : MonoBehaviour {

    void OnEnable()
    {
        if(HF_Constants.FacebookOff)
        {
            this.gameObject.SetActive(false);
        }
    }

}
