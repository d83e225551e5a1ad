/*
 * Plays a cutscene of subtitle phrases on a tk2d label, typing each phrase letter by letter on a
 * repeating timer while voice clips and background music play, then tears itself down. Start wires
 * up the skip and next buttons and the focus handler, then starts the scene. OnNextPhrase advances
 * on a timer set for each phrase and OnNextLetter fills the label. OnCutsceneEnded restores the UI
 * state and music volume, fires OnEnd and destroys the object. The world map pop-up is hidden
 * while the scene plays and shown again at the end.
 */
using System;
using UnityEngine;

public class HF_UICutScene : MonoBehaviour
{
    [SerializeField]
    tk2dTextMesh _label;

    [SerializeField]
    tk2dButton _skipBtn;

    [SerializeField]
    tk2dButton _nextStepBtn;

    /// <summary>
    /// Seconds between letters: at 0.015, a 100-character phrase takes about 1.5 s to type.
    /// </summary>
    [SerializeField]
    float _symbolInSecond = 0.015f;

    /// <summary>
    /// UI state to switch to at the end; Null leaves the current state as it is.
    /// </summary>
    [SerializeField]
    HF_UIScreenState _state = HF_UIScreenState.Null;

    public Action OnEnd;

    [SerializeField]
    HF_CutSceneText[] _phrases;

    int _currentPhraseIndex;

    float _delayTime;

    /// <summary>
    /// Time scale saved when focus is lost and restored when focus returns.
    /// </summary>
    float oldTimeScale = 1;

    [SerializeField]
    AudioClip BackgroundMusicStart;
    
    [SerializeField]
    AudioClip BackgroundMusic;
    
    /// <summary>
    /// True while the intro clip plays and the looped track should start once it stops.
    /// </summary>
    bool checkForLoopedBackground;
    
    AudioSource _musicSource;

    void Start()
    {
        if(_skipBtn)
            _skipBtn.ButtonPressedEvent += OnSkipAll;
        
        if(_nextStepBtn)
            _nextStepBtn.ButtonPressedEvent += OnSkipThisPhrase;

        HF_AppFocus.OnChange += OnFocusChanged;
        StartCatScene();
    }
    
    void OnDestroy()
    {
        if(HF_AppFocus.OnChange != null)
        {
            HF_AppFocus.OnChange -= OnFocusChanged;
        }
        
        if(_skipBtn)
            _skipBtn.ButtonPressedEvent -= OnSkipAll;
        
        if(_nextStepBtn)
            _nextStepBtn.ButtonPressedEvent -= OnSkipThisPhrase;
    }

    /// <summary>
    /// Pauses game time and audio when focus is lost and restores both when it returns. The checks
    /// stop a repeated focus loss from overwriting the saved scale with 0.
    /// </summary>
    void OnFocusChanged(bool isFocus)
    {
        if(isFocus)
        {
            if(Time.timeScale != oldTimeScale)
            {
                Time.timeScale = oldTimeScale;
                HF_AudioController.Instance.PauseOrResume(false);
            }
        }
        else
        {
            if(Time.timeScale != 0f)
            {
                oldTimeScale = Time.timeScale;
                Time.timeScale = 0f;
                HF_AudioController.Instance.PauseOrResume(true);
            }
        }
    }

    void StartCatScene()
    {
        // Stops any timers left over from an earlier start.
        CancelInvoke();

        for(int i = 0; i < _phrases.Length; ++i)
        {
            _phrases[i].Init();
        }

        InvokeRepeating("OnNextLetter", _symbolInSecond, _symbolInSecond);
        OnResetLabel();
        // Skip-all is ignored until this delay has passed.
        _delayTime = Time.time + HF_Constants.CutSceneSkipDelay;
        // OnResetLabel above reads the index while it still holds its default of 0; -1 here makes
        // the first OnNextPhrase land on phrase 0.
        _currentPhraseIndex = -1;
        OnNextPhrase();
        OnPlay();
        HF_UIController.Instance.FindReferenceOnUIWindow("WorldMapPopUp").SetActive(false);
    }

    void OnNextLetter()
    {
        var nextLetter = _phrases[_currentPhraseIndex].GetNextLetter();

        // HF_CutSceneText adds this marker to the last character; only that character is kept and
        // typing stops.
        if(nextLetter.Contains("/last")) {
            CancelInvoke("OnNextLetter");
            nextLetter = nextLetter.Substring(0, 1);
        }

        _label.text += nextLetter;
    }

    void OnNextPhrase()
    {
        _currentPhraseIndex++;
        // Past the last phrase the scene ends instead of scheduling more.
        if(_currentPhraseIndex >= _phrases.Length)
        {
            OnCutsceneEnded();

            return;
        }

        CancelInvoke("OnNextPhrase");
        CancelInvoke("OnNextLetter");
        InvokeRepeating("OnNextLetter", _symbolInSecond, _symbolInSecond);
        OnResetLabel();
        // Each phrase's Duration fixes when the next one starts, whether or not typing has
        // finished.
        Invoke("OnNextPhrase", _phrases[_currentPhraseIndex].Duration);
    }

    void OnCutsceneEnded()
    {
        if(_state != HF_UIScreenState.Null)
        {
            HF_UIController.Instance.CurrentState = _state;
        }

        HF_AudioController.Instance.PlayPhrase(null);
        checkForLoopedBackground = false;
        
        if(_musicSource)
        {
            // Undoes the multiplier applied in OnPlay so the music source gets its volume back.
            _musicSource.volume /= HF_Constants.CutScenesMusicVolumeMultiplier;
            
            if(_musicSource.isPlaying)
                _musicSource.Stop();
        }

        CancelInvoke();

        if(OnEnd != null)
            OnEnd();

        OnEnd = null;
        _phrases = null;
        HF_UIController.Instance.FindReferenceOnUIWindow("WorldMapPopUp").SetActive(true);
        HF_SpriteCollectionUnloader.UnloadCollections(gameObject);
        Destroy(gameObject);
    }

    void OnResetLabel()
    {
        if(_phrases[_currentPhraseIndex].Sound != null)
        {
            HF_AudioController.Instance.PlayPhrase(_phrases[_currentPhraseIndex].Sound);
        }

        // maxChars is sized to the full phrase and committed before the text is cleared, so the
        // label has room for every typed letter.
        _label.maxChars = _phrases[_currentPhraseIndex].GetPhrase().Length;
        _label.Commit();
        _label.text = string.Empty;
        _label.color = _phrases[_currentPhraseIndex].GetColor();
    }

    void OnSkipThisPhrase(tk2dButton src)
    {
        CancelInvoke("OnNextLetter");

        // The first press completes the phrase being typed; a second press, once the label already
        // matches, moves on. On the last phrase the first press already ends the scene.
        if(_label.text != _phrases[_currentPhraseIndex].GetPhrase())
        {
            _label.text = _phrases[_currentPhraseIndex].GetPhrase();

            if(_currentPhraseIndex >= _phrases.Length - 1)
            {
                OnCutsceneEnded();
                return;
            }
        }
        else
        {
            OnNextPhrase();
        }
    }

    void OnSkipAll(tk2dButton src)
    {
        // Skip-all does nothing during the start delay; the next-phrase button has no such delay.
        if (IsStartDelay())
        {
            return;
        }

        OnCutsceneEnded();
    }

    void Update()
    {
        // Once the intro clip has stopped, and not while the game is paused, the looped track is
        // started.
        if(checkForLoopedBackground && _musicSource != null && !_musicSource.isPlaying && HF_GameController.Instance.State != GameState.Pause)
            HF_AudioController.PlayMusic(BackgroundMusic, true);

        if(IsStartDelay())
            return;
    }

    bool IsStartDelay()
    {
        if(Time.time < _delayTime)
        {
            return true;
        }
        return false;
    }

    void OnPlay()
    {
        // With an intro clip, that clip plays once and Update switches to the looped track;
        // without one, the looped track starts directly.
        checkForLoopedBackground = BackgroundMusicStart != null;

        if(checkForLoopedBackground)
        {
            _musicSource = HF_AudioController.PlayMusic(BackgroundMusicStart, false);
        }
        else
        {
            _musicSource = HF_AudioController.PlayMusic(BackgroundMusic, true);
        }
        
        if(_musicSource)
        {
            _musicSource.volume *= HF_Constants.CutScenesMusicVolumeMultiplier;
        }
    }
}
