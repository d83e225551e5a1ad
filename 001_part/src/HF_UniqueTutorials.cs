/*
 * Empty component holding a step subclass that only adds Type.
 */
using UnityEngine;

public class HF_UniqueTutorials : MonoBehaviour
{
    void Start () 
    {
	}
	
	void Update () 
    {
	}

    private class UniqueTutorialStep : HF_TutorialStep
    {
        public int Type;
    }
}
