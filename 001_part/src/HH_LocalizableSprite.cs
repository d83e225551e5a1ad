using UnityEngine;

public class HH_LocalizableSprite : MonoBehaviour
{
    [SerializeField] private string _id = "logo_";
    private tk2dSprite _s;
    private string spritename;
    private string id;

    private tk2dSprite sprite
    {
        get
        {
            if (_s == null)
            {
                _s = GetComponent<tk2dSprite>();
            }
            return _s;
        }
    }

    public bool logo;

    void Awake()
    {
    }

    void OnDestroy()
    {
        if (HF_LocalizationController.Instance)
            HF_LocalizationController.Instance.OnLanguageChanged -= OnUpdate;
    }

    public void OnUpdate()
    {
        if(gameObject.activeInHierarchy)
            LoadSprite();
        
    }

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable and OnDestroy. The removals check Instance
    /// because the controller may already be gone.
    /// </summary>
    void OnEnable()
    {
        HF_LocalizationController.Instance.OnLanguageChanged += OnUpdate;
        OnUpdate();
    }

    void OnDisable()
    {
        if (HF_LocalizationController.Instance)
            HF_LocalizationController.Instance.OnLanguageChanged -= OnUpdate;
    }

    /// <summary>
    /// Inserts each language code after every underscore, in GetAllLanguages order, until SetSprite
    /// accepts the name. For example, "logo_" with "en" gives "logo_en". An id without an
    /// underscore is tried unchanged on each pass. If no candidate exists, the loop ends after the
    /// last language.
    /// </summary>
    void LoadSprite()
    {
        var i = 0;
        var tt = HF_LocalizationController.Instance.GetAllLanguages();

        id = string.Empty;
        do 
        {
            if (_id.Contains("_"))
                id = _id.Replace("_", "_" + tt[i]);
            else id = _id;
            i++;
        } 
        while(!sprite.SetSprite(id) && i < tt.Length);

        // Rebuilds the sprite mesh at once, so the new frame shows without waiting.
        sprite.ForceBuild();
    }
}
