/*
 * Each frame sets the sprite's scale to the component-wise product of two public vectors; the
 * component removes itself when there is no sprite.
 */
using UnityEngine;

public class HF_UIScaleAnimator : MonoBehaviour
{
    public Vector3 scale;
    public Vector3 factorScale;

    private tk2dSprite sprite;

    void Awake()
    {
        sprite = GetComponent<tk2dSprite>();

        if (sprite == null)
        {
            Destroy(this);
        }
    }

    void Update()
    {
        sprite.scale = Vector3.Scale(scale, factorScale);
    }
}
