/*
 * Dresses a passenger at start by keeping one random suit, hair and accessory and destroying the
 * other outfit children. It then caches every child sprite's original color. A mood number picks
 * which emotion object is shown. Selection freezes the mood, makes the sprites glow and is undone
 * by OnSelectionLost. Update glows, shakes or re-centres the passenger. After a lost selection it
 * also settles moods 1 and 4 back to the middle mood.
 */
using UnityEngine;

public class HF_Passenger : MonoBehaviour
{
    private tk2dSprite[] _sprites;
    /// <summary>
    /// Parallel to _sprites. OnSelectionLost and the glow lerp read it to get each sprite's
    /// original color.
    /// </summary>
    private Color32[] _spritesDefaultColors;

    [SerializeField] private string _bodyName = "Body";
    [SerializeField] private GameObject[] _suits = new GameObject[3];
    [SerializeField] private GameObject[] _hairs = new GameObject[4];
    [SerializeField] private GameObject[] _accs = new GameObject[3];

    /// <summary>
    /// -1 matches no mood, so the first UpdateEmotion always applies its choice.
    /// </summary>
    private int _currentEmotion = -1;
    private float selectionLostTime;
    /// <summary>
    /// Set only when a selection ends with an order going down or being destroyed. Update then
    /// waits 1.5 seconds of Time.time before relaxing the mood.
    /// </summary>
    private bool selectionLost;

    [SerializeField] private GameObject _emotion0_10;
    [SerializeField] private GameObject _emotion10_20;
    [SerializeField] private GameObject _emotion20_50;
    [SerializeField] private GameObject _emotion50_75;
    [SerializeField] private GameObject _emotion75_100;
    [SerializeField] private GameObject _emotionSleep;
    private GameObject[] _emotions;

    private bool _isSelectionActive;

    private void Start()
    {
        // Emotions are set up before the sprites are cached, so the colors recorded include the
        // emotion objects, which are looked up with inactive children included.
        InitEmotions();

        // This first cache is the one still in use when the early return below skips outfit
        // selection.
        _sprites = GetComponentsInChildren<tk2dSprite>(true);
        _spritesDefaultColors = new Color32[_sprites.Length];
        for (var i = 0; i < _sprites.Length; i++)
        {
            _spritesDefaultColors[i] = (Color32) _sprites[i].color;
        }

        // If any outfit array is empty, every outfit child is kept.
        if (_suits.Length <= 0 || _hairs.Length <= 0 || _accs.Length <= 0)
            return;

        // The integer Random.Range excludes its upper bound, so each index is valid for its array.
        var nSuit = Random.Range(0, _suits.Length);
        var nHair = Random.Range(0, _hairs.Length);
        var nAcc = Random.Range(0, _accs.Length);

        var saveList = new System.Collections.Generic.List<GameObject>
        {
            _suits[nSuit],
            _hairs[nHair],
            _accs[nAcc]
        };
        // Destroy other models
        if (Application.isPlaying)
        {
            // Walks backwards, since each destroyed child leaves the list at once and its sprites
            // are not read again below.
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                if(saveList.Contains(child.gameObject) || child.name == _bodyName || child.gameObject.name.Contains("_emotions"))
                    continue;
                
                DestroyImmediate(child.gameObject);
            }
        }

        // Cached again because destroyed children's sprites must drop out of _sprites, or
        // OnSelectionLost and Update would touch destroyed objects.
        _sprites = GetComponentsInChildren<tk2dSprite>(true);
        _spritesDefaultColors = new Color32[_sprites.Length];
        for (var i = 0; i < _sprites.Length; i++)
        {
            _spritesDefaultColors[i] = (Color32) _sprites[i]. color;
        }

        saveList.Clear();
        saveList = null;

        // The outfit arrays are not needed after this choice, so they are cleared.
        _suits = _hairs = null;
        _accs = null;
    }

    /// <summary>
    /// All five face objects are required. If any is missing, _emotions stays null and
    /// UpdateEmotion does nothing for this passenger.
    /// </summary>
    private void InitEmotions()
    {
        if (!_emotion0_10 || !_emotion10_20 || !_emotion20_50 || !_emotion50_75 || !_emotion75_100)
        {
            return;
        }
        
        _emotions = new[] {_emotion0_10, _emotion10_20, _emotion20_50, _emotion50_75, _emotion75_100};

        // 51 maps to mood 3, so a passenger starts with the 50–75 face.
        UpdateEmotion(51);
    }

    private bool HasEmotions()
    {
        return _emotions != null && _emotions.Length > 0;
    }

    /// <summary>
    /// Maps p to a mood from 0 to 5 and shows the matching face. Unless forced, it does nothing
    /// while selected or when the mood is unchanged.
    /// </summary>
    public void UpdateEmotion(int p, bool force = false)
    {
        if (_emotions == null || _emotions.Length <= 0)
            return;

        if (!force && _isSelectionActive)
        {
            return;
        }

        var emotionNum = 0;

        // Example: p = 15 gives mood 1 (the 10–20 face), and p = 201 gives mood 5 (sleep).
        if (p > 200) emotionNum = 5;
        else if (p > 75) emotionNum = 4;
        else if (p > 50) emotionNum = 3;
        else if (p > 20) emotionNum = 2;
        else if (p > 10) emotionNum = 1;

        if (!force && emotionNum == _currentEmotion)
            return;

        var emotion = _emotion0_10;

        // Mood 5 falls back to the 50–75 face when no sleep object is set.
        if (emotionNum == 5)
            emotion = _emotionSleep ? _emotionSleep : _emotion50_75;
        else if (emotionNum == 4)
            emotion = _emotion75_100;
        else if (emotionNum == 3)
            emotion = _emotion50_75;
        else if (emotionNum == 2)
            emotion = _emotion20_50;
        else if (emotionNum == 1)
            emotion = _emotion10_20;

        _currentEmotion = emotionNum;
        // The sleep object is not in _emotions, so it is switched off here and only switched on
        // again when mood 5 selects it; the faces in _emotions are then all hidden.
        if(_emotionSleep)
            _emotionSleep.SetActive(false);
        if (emotion == _emotionSleep)
            _emotionSleep.SetActive(true);
        HF_Utils.SetActiveAllExcept(_emotions, false, emotion);
    }

    /// <summary>
    /// Shows mood 4 (p = 100) by force before setting the flag. Unforced updates then return until
    /// the selection is lost.
    /// </summary>
    public void OnSelectionActive()
    {
        UpdateEmotion(100, true);
        _isSelectionActive = true;
    }

    /// <summary>
    /// Clears the selection and undoes the glow and shake by restoring position and cached colors.
    /// </summary>
    public void OnSelectionLost(bool orderDown = false, bool orderDestroyed = false)
    {
        _isSelectionActive = false;
        transform.localPosition = Vector3.zero;
        for (int i = 0; i < _sprites.Length; i++)
        {
            _sprites[i].color = _spritesDefaultColors[i];
        }

        // Only these two outcomes start the delayed mood reset in Update.
        if (orderDown || orderDestroyed)
        {
            selectionLostTime = Time.time;
            selectionLost = true;
        }
    }

    private void Update()
    {
        // A sleeping passenger neither glows, shakes nor has its position reset here.
        if (_currentEmotion == 5)
            return;
        
        // Glowing
        if (_isSelectionActive)
        {
            for (int i = 0; i < _sprites.Length; i++)
            {
                var glowingColor = _spritesDefaultColors[i];
                // Sprites whose original alpha is at or below the glow alpha are raised to it.
                // Brighter sprites instead get the same amount added to each color channel.
                if (glowingColor.a <= HF_Constants.PassengerGlowingColor32Alpha)
                {
                    glowingColor = new Color32(glowingColor.r, glowingColor.g, glowingColor.b, HF_Constants.PassengerGlowingColor32Alpha);
                }
                else
                {
                    var colorToAdd = HF_Constants.PassengerGlowingColor32ToAddToBaseColor;
                    // The sum is clamped before the byte cast, so it cannot wrap. A channel of 250
                    // with 20 added gives 255, not 14.
                    byte newR = (byte)Mathf.Clamp(glowingColor.r + colorToAdd, 0, 255);
                    byte newG = (byte)Mathf.Clamp(glowingColor.g + colorToAdd, 0, 255);
                    byte newB = (byte)Mathf.Clamp(glowingColor.b + colorToAdd, 0, 255);
                    glowingColor = new Color32(newR, newG, newB, glowingColor.a);
                }
                // PingPong over realtimeSinceStartup moves the blend between 0 and 1 and back,
                // independent of time scale.
                _sprites[i].color =
                    Color32.Lerp(_spritesDefaultColors[i], glowingColor,
                        Mathf.PingPong(Time.realtimeSinceStartup * HF_Constants.PassengerGlowingSpeed, 1f));
            }
        }
        // Shaking
        else if (_currentEmotion < 1 && HasEmotions())
        {
            // Shaking applies only to mood 0, and only when face objects exist. The x position
            // ping-pongs between 0 and the shaking limit.
            transform.localPosition = new Vector3(
                Mathf.PingPong(Time.realtimeSinceStartup * HF_Constants.PassengerShakingSpeed,
                    HF_Constants.PassengerShakingLimit), 0, 0);
        }
        else if (transform.localPosition != Vector3.zero)
        {
            // Re-centres once after shaking stops. Until that frame passes, the delayed reset
            // below is not reached.
            transform.localPosition = Vector3.zero;
        }
        else
        {
            // Waits until at least 1.5 seconds of Time.time have passed since a lost selection
            // that was flagged.
            if (!selectionLost || !(Time.time - selectionLostTime >= 1.5f))
                return;
            // Only moods 1 and 4 return to 51. For other moods selectionLost stays true, so this
            // check repeats every frame.
            if (_currentEmotion == 1 || _currentEmotion == 4)
            {
                UpdateEmotion(51);
                selectionLost = false;
            }
        }
    }
}
