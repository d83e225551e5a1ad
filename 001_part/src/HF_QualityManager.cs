/*
 * Chooses the asset quality and the matching tk2d platform, "1x" for Low and "2x" otherwise, then
 * activates the configured objects. When forced, Awake applies the inspector quality at once;
 * otherwise QualityDetection compares screen width and memory with HF_Constants thresholds on
 * desktop and mobile platforms. The static helpers build file-name suffixes from the current or a
 * given quality. The object persists across scene loads.
 */
using UnityEngine;
using System.Collections;

public class HF_QualityManager : MonoBehaviour 
{
    public static bool isLowMemoryDevice = false; 
	public HF_Quality quality = HF_Quality.Medium;
	public static HF_QualityManager Instance = null;
	
	[SerializeField] private bool _forceSelectedQuality;
	[SerializeField] private GameObject[] _objectsToActivate;

	public static HF_Quality Current
	{
		// Instance is null before Awake and after OnDestroy, so this and the postfix helpers need
		// a live manager.
		get { return Instance.quality; }
	}
	
	public static string CurrPostfix
	{
		// For example, Medium gives "_medium".
		get { return "_" + Current.ToString().ToLower(); }
	}
	
	public static string CurrPostfix_tk2d
	{
		get { return "@" + (Current == HF_Quality.Low ? "1x" : "2x"); }
	}
	
	public static string Postfix(string n, HF_Quality q)
	{
		return n + "_" + q.ToString().ToLower();
	}
	
	public static string Postfix_tk2d(string n, HF_Quality q)
	{
		return n.Replace(".png", "@" + (q == HF_Quality.Low ? "1x" : "2x") + ".png");
	}
	
	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		// Forced quality activates the objects immediately, with no detection and no frame delay.
		if (_forceSelectedQuality)
		{
			tk2dSystem.CurrentPlatform = quality == HF_Quality.Low ? "1x" : "2x";
			
			if (_objectsToActivate != null)
			{
				foreach (var go in _objectsToActivate)
				{
					go.SetActive(true);
				}
			}
			
			return;
		}
		
		if (gameObject.activeInHierarchy)
			StartCoroutine(QualityDetection());
	}
	
	private void OnDestroy()
	{
		Instance = null;
		StopAllCoroutines();
	}
	
	private IEnumerator DelayedActivateObjects()
	{
		yield return new WaitForSeconds(2.1f);
		
		if (_objectsToActivate != null)
		{
			foreach (var go in _objectsToActivate)
			{
				go.SetActive(true);
			}
		}
	}
	
	private IEnumerator QualityDetection()
	{
        yield return null; // Waiting for the initialization of unity internal things
        yield return null;
        yield return null;
		
		if (Application.platform == RuntimePlatform.WindowsPlayer ||
		    Application.platform == RuntimePlatform.WindowsEditor ||
		    Application.platform == RuntimePlatform.OSXPlayer ||
		    Application.platform == RuntimePlatform.OSXEditor)
		{
            bool isScreenWide = Screen.currentResolution.width > HF_Constants.MinResolutionToLoadLowQuality;
			bool hasEnoughMemory = SystemInfo.systemMemorySize > HF_Constants.MinMemoryToLoadLowQuality;
			
			bool hasEnoughVideoMemory = SystemInfo.graphicsMemorySize > HF_Constants.MinVideoMemoryToLoadLowQuality;
			
            // Low is chosen only when all three checks exceed their thresholds; failing any one
            // gives Medium.
            quality = hasEnoughVideoMemory && isScreenWide && hasEnoughMemory ? HF_Quality.Low : HF_Quality.Medium;
				
			tk2dSystem.CurrentPlatform = quality == HF_Quality.Low ? "1x" : "2x";
            
            yield return new WaitForEndOfFrame();
		}
		
		// Platforms outside both lists skip detection and keep the inspector quality without
		// setting tk2dSystem.
		if (Application.platform == RuntimePlatform.WP8Player || 
		    Application.platform == RuntimePlatform.Android ||
		    Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bool isScreenWide = Screen.currentResolution.width > HF_Constants.MinResolutionToLoadLowQuality;
            bool hasEnoughMemory = SystemInfo.systemMemorySize > HF_Constants.MinMemoryToLoadLowQualityMobile;
            // Sums system and graphics memory, both in MB, and compares with 1024. For example,
            // 768 + 256 = 1024 is not below 1024, so the result is false. It is set only on these
            // platforms.
            isLowMemoryDevice = (SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize) < 1024;

            quality = isScreenWide && hasEnoughMemory ? HF_Quality.Low : HF_Quality.Medium;

            tk2dSystem.CurrentPlatform = quality == HF_Quality.Low ? "1x" : "2x";
            
            yield return new WaitForEndOfFrame();
		}
		
		// Twelve frames, for i from 0 to 11, pass before the objects are activated.
		for (int i = 0; i <= 11; i++) // Waiting for load loading screen icons
			yield return null;
		
		if (_objectsToActivate != null)
		{
			foreach (var go in _objectsToActivate)
			{
				go.SetActive(true);
			}
		}
		
		yield return null;
	}
}
