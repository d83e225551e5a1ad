/*
 * Keeps a tk2d text mesh showing the translation of its id. It refreshes on enable, in Start and
 * on each language change, then raises OnTextChange so that components built around the label,
 * such as price displays, can rebuild their own text.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(tk2dTextMesh))]
public class HF_LocalizableText : MonoBehaviour
{
    [SerializeField]
    private string _id = null;

    private tk2dTextMesh _lbl = null;
    /// <summary>
    /// Set only through Set, which changes the id without refreshing; the new text appears on the
    /// next OnUpdate, SetUpdate or enable.
    /// </summary>
    private bool _newLineReplace = false;

    public Action OnTextChange = null;

    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public void Set(string newID, bool useNewLineReplace = false)
    {
        _id = newID;
        _newLineReplace = useNewLineReplace;
    }

    public void SetUpdate(string newID)
    {
        _id = newID;
        OnUpdate();
    }

    void Start()
    {
        HF_LocalizationController.Instance.OnLanguageChanged += OnUpdate;
        OnUpdate();
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, so the text is set twice then; the language
    /// subscription is made only in Start.
    /// </summary>
    void OnEnable()
    {
        OnUpdate();
    }

    public void OnUpdate()
    {
        if (_lbl == null)
        {
            _lbl = GetComponent<tk2dTextMesh>();
        }

        _lbl.text = HF_LocalizationController.Get(_id);

        if (_newLineReplace)
        {
            _lbl.text = _lbl.text.Replace(HF_Constants.NewLineSymbol, Environment.NewLine);
        }

        if (OnTextChange != null)
        {
            OnTextChange();
        }
    }
    
    void OnDestroy()
    {
        if (HF_LocalizationController.Instance != null)
        {
            HF_LocalizationController.Instance.OnLanguageChanged -= OnUpdate;
        }
    }
}
