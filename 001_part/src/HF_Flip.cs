/*
 * Mirrors a hierarchy along X or Y without leaving the root's scale negated. The root scale is
 * negated, each active transform's world position and rotation is stored in an HF_TransformData,
 * the scale is restored, and NewPosition and NewRotation are written back. Sprites get FlipX or
 * FlipY toggled, and HF_Waypoints components get Flip.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_Flip {
    public static void FlipAllChildsRecursively(GameObject go, bool XAxis = true) {
        if (go) {
            Transform transform = go.transform;
            if (transform) {
                var newScale = transform.localScale;
                transform.localScale = XAxis ? new Vector3(-newScale.x, newScale.y, newScale.z) : new Vector3(newScale.x, -newScale.y, newScale.z);

                List<Transform> transforms = new List<Transform>();
                // GetComponentsInChildren includes go itself but skips inactive objects, so those
                // keep their placement relative to the root.
                foreach (var item in go.GetComponentsInChildren<Transform>()) {
                    transforms.Add(item);
                }
                List<HF_TransformData> transformDatas = new List<HF_TransformData>();
                foreach (var item in transforms) {
                    transformDatas.Add(new HF_TransformData(item, item.position, item.rotation));
                }

                transforms.Clear();
                transforms = null;
                newScale = transform.localScale;
                transform.localScale = XAxis ? new Vector3(-newScale.x, newScale.y, newScale.z) : new Vector3(newScale.x, -newScale.y, newScale.z);

                foreach (HF_TransformData item in transformDatas) {
                    if (item != null) {
                        if (item.Transform) {
                            // Example: a child at local x 2 under an unrotated, unit-scale root at
                            // the origin is stored at world x -2 while flipped. It is put back
                            // there after the scale is restored, ending at local x -2.
                            item.Transform.position = item.NewPosition;
                            item.Transform.rotation = item.NewRotation;

                            tk2dSprite sprite = item.Transform.gameObject.GetComponent<tk2dSprite>();
                            if (sprite) {
                                if (XAxis) {
                                    sprite.FlipX = !sprite.FlipX;
                                }
                                else {
                                    sprite.FlipY = !sprite.FlipY;
                                }
                            }

                            HF_Waypoints waypoints = item.Transform.gameObject.GetComponent<HF_Waypoints>();
                            if (waypoints) {
                                waypoints.Flip(XAxis);
                            }
                        }
                    }
                }
            }
        }
    }
}
