/*
 * Lets three Update calls pass, loads the "_Startup" scene once on the fourth, and sets time scale
 * to 0 while the application lacks focus.
 */
using UnityEngine;

public class LoadStartUp : MonoBehaviour 
{
	public static System.IntPtr wndPtr;
	private bool started = false;

	private int counter = 3;
	
	private void Awake()
	{
	}
	
	void Update()
	{
		if (started) return;

		if (this.counter > 0)
		{
			this.counter--;
		}
		else
		{
			started = true;

			Application.LoadLevel("_Startup");

		}
	}
	
	void OnApplicationFocus(bool isFocus)
	{
		if (isFocus)
			Time.timeScale = 1;
		else Time.timeScale = 0;
	}
}
