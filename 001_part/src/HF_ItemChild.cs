/*
 * A temporary drag copy of an item's drag texture. Dropping it refreshes the item without changing
 * its count, shows the item's hidden texture again and destroys the copy. Trashing it or using it
 * in an interaction tells the item that a child was consumed, then destroys it.
 */
using UnityEngine;

[AddComponentMenu("Happy Flight/Interactable/ItemChild (DragTexture)")]
public class HF_ItemChild : HF_Interactable
{
    public string Id;
    public HF_Item Item;
    public override string ID
    {
        get
        {
            return Id;
        }
    }

    void Start()
    {
        if (!Item)
        {
            return;
        }
    }

    public override void OnDropped()
    {
        if (Item)
        {
            Item.Refresh(true);
            Item.OnDropChild();
        }
        Destroy(gameObject);
    }

    public override void OnTrash()//child is destroyed, will only refresh item
	{
        AddPointsOnTrash();
        Destroy();
    }

    public override bool OnInteraction(HF_Interactable dropped)//child is dropped
    {
        Destroy();
        return true;
    }
    public override void FireOnDraggingSuccess()
    {
        if (Item == null)
        {
            return;
        }
        Item.FireOnDraggingSuccess();
    }
    public override void Destroy() //real destroing ItemChild (DragTexture)
    {
        // Infinite items are fully refreshed first; OnChildDestroy then returns early for them, so
        // their count is left unchanged.
        if (Item && Item.IsInfinite)
        {

            Item.Refresh();
        }
        OnRealDestroy();
        Destroy(gameObject);
    }

    void OnRealDestroy()
    {
        if (Item)
        {
            Item.OnChildDestroy(); //turn off lastChild
        }
    }
}
