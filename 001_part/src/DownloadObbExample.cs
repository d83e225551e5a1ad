/*
 * On enable, waits for the logos builder's init-done event, then activates the first logo once and
 * unsubscribes itself.
 */
using UnityEngine;

public class DownloadObbExample : MonoBehaviour
{ 
    void LaunchGame()
    {
        HF_LogosBuilder.Instance.OnInitDone += Actually_LaunchGame;
    }
    
    private void Actually_LaunchGame()
    {
        HF_LogosBuilder.Instance.firstLogo.Activate();
        HF_LogosBuilder.Instance.OnInitDone -= Actually_LaunchGame;
    }

    void OnEnable()
    {
        LaunchGame();
    }
}
