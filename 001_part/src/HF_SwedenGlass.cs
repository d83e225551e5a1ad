/*
 * A combined glass whose ingredients are stacked as layers: SetComponentByID accepts an item by ID
 * into a free category, then RecalculatePriorities places each filled category's layer at the
 * anchor matching its rank by PriorityForSweden, lowest first. Lock and Unlock gate the glass:
 * while locked it ignores presses, refuses items and does not scale. Dropping an interactable onto
 * it is always refused, so ingredients arrive only through SetComponentByID.
 */
using System.Linq;
using UnityEngine;
using HF_Utilities;

public class HF_SwedenGlass : HF_Combined
{
    [HideInInspector]
    public float AnimationDuration = 0;

    /// <summary>
    /// Target positions from bottom to top; filled categories beyond their count are not placed.
    /// </summary>
    public Transform[] LowToHighAnchors = new Transform[3];
    private bool locked = false;

    public override bool DoNotScale()
    {
        // No scaling while anything is dragged or the glass is locked.
        return HF_InteractionController.Instance.Dragging != null || locked;
    }

    public override bool OnInteraction(HF_Interactable dropped)
    {
        return false;
    }

    public override void OnDown()
    {
        if (locked)
            return;
        
        base.OnDown();
    }

    public void Lock()
    {
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
    }

    /// <summary>
    /// For each available category, marks the first unused component with a matching ID as used and
    /// closes the category. With TakeOrder, the first unused component that does not match ends
    /// that category's search, so only it can match. A glass whose grandparent is an
    /// HF_OrderCloudBase plays no sound, and isInOrderCloud skips OnSuccess and the wrong-action
    /// sound.
    /// </summary>
    public override bool SetComponentByID(string id, GameObject droppedGO = null, bool isInOrderCloud = false)
    {
        if (locked)
            return false;

        bool any = false;
        foreach (var cat in this.Categories)
        {
            if (!cat.Available)
                continue;

            foreach (var com in cat.Components)
            {
                if (com.InUse)
                    continue;

                if (com.ItemID == id)
                {
                    cat.Available = false;
                    com.InUse = true;

                    if (this.transform.parent.parent.GetComponent<HF_OrderCloudBase>() == null)
                    {
                        if (com.AdditionSound != null)
                            HF_AudioController.Play(com.AdditionSound);
                        else
                            HF_AudioController.Play("DefaultComponentSound");
                    }
                    if (!isInOrderCloud)
                        OnSuccess();

                    // Layers in an order cloud are snapped rather than animated.
                    RecalculatePriorities(cat, this.transform.parent.parent.GetComponent<HF_OrderCloudBase>() != null);

                    any = true;
                }
                else
                {
                    if (TakeOrder)
                        break;
                }
            }
        }

        if (!any && !isInOrderCloud)
            HF_AudioController.Instance.WrongAction();

        // The dropped object is consumed only when something was accepted.
        if (any)
            if (droppedGO != null)
        {
            HF_ItemChild itemChild = droppedGO.GetComponent<HF_ItemChild>();
            if (itemChild != null)
                itemChild.Destroy();
            else
                Destroy(droppedGO);
        }

        return any;
    }

    /// <summary>
    /// Sorts filled categories by their first component's PriorityForSweden and moves layer i to
    /// anchor i. Example: filled categories with priorities 2 and 0 send the priority 0 layer to
    /// anchor 0 and the other to anchor 1. The category just added, or every layer in an order
    /// cloud, jumps there; others slide over AnimationDuration seconds.
    /// </summary>
    private void RecalculatePriorities(HF_CombinedCategory addedInCategory, bool isInOrderCloud = false)
    {
        var addedComps = Categories.Where(cat => !cat.Available);

        try
        {
            addedComps = addedComps.OrderBy(cat => cat.Components[0].PriorityForSweden);
        }
        catch
        {
            return;
        }

        HF_CombinedCategory[] toPosition = addedComps.ToArray();
        for (int i = 0; i < toPosition.Length; i++)
        {
            if (i >= LowToHighAnchors.Length)
                return;

            var layer = toPosition[i].Components[0].Child;

            if (isInOrderCloud || addedInCategory == toPosition[i])
                layer.transform.position = LowToHighAnchors[i].position;
            else
            {
                var anim = HF_Utils.GetOrAddComponent<HF_Animations>(layer);

                var move = new HF_AnimationMove() {
                
                };

                anim.moveAnimations = new[] { move };

                move.endTime = AnimationDuration;
                move.PlayWhenPaused = false;
                move.useWorldCoord = true;
                move.transform = layer.transform;
                // The move works in 2D world coordinates, so the anchor's depth is applied
                // directly to z after the animation starts.
                move.waypoints = new[] { (Vector2)LowToHighAnchors[i].position };

                anim.Play();
                layer.transform.position = layer.transform.position.WithNewZ(LowToHighAnchors[i].position.z);
            }
        }
    }
}
