/*
 * Plays a location's music. When BackgroundMusicStart is set, OnPlay plays it once and hooks
 * LateUpdate onto HF_GameController.CheckSound, so that once the intro stops the looping
 * BackgroundMusic takes over. Otherwise it loops BackgroundMusic straight away. Ambient music can
 * loop on a second index. Losing focus holds off the intro-ended check for ten updates, and
 * OnDestroy removes the hook.
 */
using UnityEngine;

public class HF_LocationSounds : MonoBehaviour
{
    public static HF_LocationSounds Instance { get; private set; }

    private void Awake()
    {
        HF_LocationSounds.Instance = this;
    }

    private void OnDestroy()
    {
        HF_LocationSounds.Instance = null;
        if (HF_GameController.Instance && HF_GameController.Instance.CheckSound != null)
        {
            HF_GameController.Instance.CheckSound -= this.LateUpdate;
        }
    }

    public void OnApplicationFocus(bool isFocus)
    {
        if (!isFocus)
        {
            this.loseFocus = true;
            // The delay counts LateUpdate calls, both per-frame ones and those made through
            // CheckSound. While it runs, a source that reports not playing is not taken as the
            // intro having ended.
            this.delayToRecieveFocus = 10;
        }
    }

    public void OnPlay(bool ambientOn = true)
    {
        this.checkForLoopedBackground = (this.BackgroundMusicStart != null);
        if (this.checkForLoopedBackground)
        {
            // Keeps the intro source so LateUpdate can tell when it has stopped.
            this._musicSource = HF_AudioController.PlayMusic(this.BackgroundMusicStart, false, 0);
            HF_GameController.Instance.CheckSound += this.LateUpdate;
        }
        else
        {
            HF_AudioController.PlayMusic(this.BackgroundMusic, true, 0);
        }
        if (this.AmbientMusic && ambientOn)
        {
            this._ambientMusicSource = HF_AudioController.PlayMusic(this.AmbientMusic, true, 1);
        }
    }

    private void LateUpdate()
    {
        // Starts the looping background once the intro has stopped, then clears _musicSource so
        // this branch runs only once.
        if (this.checkForLoopedBackground && this._musicSource != null && !this.loseFocus && !this._musicSource.isPlaying)
        {
            HF_AudioController.PlayMusic(this.BackgroundMusic, true, 0);
            this._musicSource = null;
        }
        // From 10, ten calls count down to 0, and the eleventh call clears loseFocus.
        if (this.loseFocus)
        {
            if (this.delayToRecieveFocus > 0)
            {
                this.delayToRecieveFocus--;
            }
            else
            {
                this.loseFocus = false;
            }
        }
    }

    private void OnDisable()
    {
    }

    public AudioClip BackgroundMusicStart;

    public AudioClip BackgroundMusic;

    public AudioClip AmbientMusic;

    private bool checkForLoopedBackground;

    private AudioSource _musicSource;

    private AudioSource _ambientMusicSource;

    private bool loseFocus;

    private int delayToRecieveFocus;
}
