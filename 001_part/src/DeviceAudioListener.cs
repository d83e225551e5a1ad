/*
 * Asks Android for audio focus on Awake through the activity's audio system service, handing it a
 * proxy that records focus changes. A coroutine then copies that record into AudioListener.pause
 * every frame. When the app loses focus, the coroutine stops and focus is given up. When it
 * regains focus, focus is requested again and a new polling coroutine starts.
 */
using System.Collections;
using UnityEngine;

public class DeviceAudioListener : MonoBehaviour
{
    private AndroidJavaObject audioManager;
    private AudioFocusListener nativeAudioFocusListener;

    private void Awake()
    {
        requestAudioFocus();
    }

    private void requestAudioFocus()
    {
        // The proxy is created once and reused, so the same listener object is passed both when
        // focus is abandoned and when it is requested again.
        if (nativeAudioFocusListener == null)
            nativeAudioFocusListener = new AudioFocusListener();

        AndroidJavaClass unityPlayer= new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        audioManager =  currentActivity.Call<AndroidJavaObject>("getSystemService", "audio");
        audioManager.Call<int>("requestAudioFocus", nativeAudioFocusListener, 2, 3);
        StartCoroutine(ListenAudioFocusStatus());
    }

    private IEnumerator ListenAudioFocusStatus()
    {
        while (true)
        {
            // This runs every frame, so a focus change from the Java side takes effect on the next
            // frame.
            if (nativeAudioFocusListener.HasAudioFocus)
                AudioListener.pause = false;
            else
                AudioListener.pause = true;

            yield return null;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            requestAudioFocus();
        } else
        {
            StopAllCoroutines();
            // The polling coroutine is stopped first, so the pause state stays as it was while the
            // app is in the background.
            audioManager.Call<int>("abandonAudioFocus",nativeAudioFocusListener);
        }
    }

    private class AudioFocusListener : AndroidJavaProxy
    {
        public bool HasAudioFocus = true;
        public AudioFocusListener() : base("android.media.AudioManager$OnAudioFocusChangeListener") { }
        /// <summary>
        /// Any non-negative change code counts as having focus, and a negative code makes the
        /// polling coroutine pause audio.
        /// </summary>
        public void onAudioFocusChange(int focus)
        {
            HasAudioFocus = focus >= 0;
        }

        /// <summary>
        /// Handles Java-side toString calls on the proxy by returning the C# object's own string.
        /// </summary>
        public string toString()
        {
            return this.ToString();
        }
    }
}
