/*
 * Shared base for popups. The most recently enabled popup becomes Instance, and callers subscribe
 * to OnFinish: confirming fires true, while cancelling or Close fires false.
 */
using UnityEngine;

public class HF_UIPopUpBase : MonoBehaviour {

	public static HF_UIPopUpBase Instance;
    public tk2dTextMesh text;
    
    public delegate void Finished(bool successful);

    public event Finished OnFinish;

	void OnEnable()
	{
		Instance = this;
	}

    public virtual void SetParameters(string text)
    {
        this.text.text = text;
    }

    protected virtual void OnClick(tk2dButton source)
    {
		if (OnFinish != null) 
		{
			OnFinish(true);
		}
    }

    protected void OnCancel(tk2dButton source)
    {
		if (OnFinish != null) 
		{
			OnFinish(false);
		}
    }

	protected void FireOnSuccessFinish()
	{
		if (OnFinish != null) 
		{
			OnFinish(true);
		}
	}
    
    public void Close()
    {
        OnCancel(null);
    }
}
