/*
 * Holds a serializable list of prefab entries, each with an enabled flag, on a component that
 * requires an HF_LoadItemsList beside it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

#region HF_ItemData

[Serializable]
public class HF_ItemData
{
    #region Fields

    public bool IsEnabled;

    public GameObject Prefab;

    #endregion
}

#endregion

#region HF_ItemsList

[AddComponentMenu("Happy Flight/Level/ItemsList")]
[RequireComponent(typeof(HF_LoadItemsList))]
public class HF_ItemsList : MonoBehaviour
{
    #region Fields

    public List<HF_ItemData> Items;

    #endregion
}
#endregion
