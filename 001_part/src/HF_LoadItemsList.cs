using System.Collections.Generic;
using System.Linq;

using UnityEngine;

#region HF_LoadItemsList
/// <summary>
/// Empties the sibling HF_ItemsList and keeps a copy of it, so Cancel can restore the items later.
/// </summary>
public class HF_LoadItemsList : MonoBehaviour
{
    #region Fields

    /// <summary>
    ///     The backup items.
    /// </summary>
    public List<HF_ItemData> BackupItems;

    /// <summary>
    ///     The original.
    /// </summary>
    private HF_ItemsList _original;

    /// <summary>
    ///     To find.
    /// </summary>
    public string ToFind = string.Empty;
    #endregion

    #region Props

    /// <summary>
    ///     Gets the original.
    /// </summary>
    public HF_ItemsList Original
    {
        // Looks up the component once and caches it; afterwards the cached reference is reused.
        get { return _original ? _original : (_original = GetComponent<HF_ItemsList>()); }
    }
    #endregion

    #region Methods

    /// <summary>
    ///     Finds and loads.
    /// </summary>
    public void FindAndLoad()
    {
        // Nothing happens without a search string, a list, or any items, so an earlier backup is
        // not overwritten with an empty list.
        if (string.IsNullOrEmpty(ToFind) || Original == null || Original.Items.Count <= 0)
        {
            return;
        }

        BackupItems = Original.Items.ToList();
        Original.Items.Clear();
    }

    /// <summary>
    ///     Cancel this instance.
    /// </summary>
    public void Cancel()
    {
        // Copies the backup back into the list, then empties the backup, so a second Cancel leaves
        // the list empty.
        Original.Items = BackupItems.ToList();
        BackupItems.Clear();
    }
    #endregion
}
#endregion
