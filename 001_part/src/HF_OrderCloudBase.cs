/*
 * Base for order bubbles that fade and scale in or out as the current waypoint changes, and that
 * keep a queue of follow-up orders. OnEnable subscribes to waypoint and spawn events.
 * OnCurrentUpdate then decides from the waypoint and the chair's row whether the bubble shows. The
 * active setter records the direction and start time that LateUpdate animates from. InitFader runs
 * shortly after enabling and caches the child sprites and colliders. On destroy, unless the game
 * is quitting or a level is ending, any queued orders are handed back to HF_OrdersController.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_OrderCloudBase : HF_Interactable
{
    public HF_Order Order;
    internal int ChairID;

    [SerializeField]
    Vector3 StartScale = Vector3.zero;
    [SerializeField]
    Vector3 FinalScale = Vector3.one;
    bool scaleEnabled = true;

    [HideInInspector]
    public bool IsScenario = false;

    Vector3 _from;
    Vector3 _to;
    float _startT;

    string goname;

    /// <summary>
    /// Reading dequeues, so each read consumes an order and returns null once the queue is empty.
    /// Assigning null is ignored.
    /// </summary>
    [HideInInspector]
    internal HF_Order NextOrder
    {
        get
        {
            if (_nextOrders.Count == 0) return null;
            return _nextOrders.Dequeue();
        }
        set
        {
            if (value != null)
                _nextOrders.Enqueue(value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        tm = transform;

        _nextOrders.Clear();

        if (HF_OrdersController.Instance)
        {
            HF_OrdersController.Instance.OnLevelFinished += OnLevelEnd;
        }
    }

    /// <summary>
    /// Only a change of value does anything; setting the same value again keeps the running
    /// animation.
    /// </summary>
    bool active
    {
        get { return _lastValue; }
        set
        {
            if (value == _lastValue)
                return;

            // Hiding turns scale tweening off. scaleEnabled is private and only starts true, so
            // after the first hide LateUpdate no longer scales.
            if (!value)
            {
                scaleEnabled = false;
            }
           

            if (this != null)
            {
                // The scale snaps to FinalScale before the new tween is set up.
                transform.localScale = FinalScale;
            }

            if (colliders != null)
            {
                foreach (var item in colliders)
                {
                    if (item != null)
                        item.enabled = value;
                }
            }


            // Objects whose name contains "Up" get FinalScale replaced by the constant multiplier.
            if (goname.Contains("Up"))
            {
                FinalScale = Vector3.one * HF_Constants.UpCloudsScaleMultiplier;
            }

            _from = value ? StartScale : FinalScale;
            _to = value ? FinalScale : StartScale;
            // realtimeSinceStartup ignores Time.timeScale, so fades still play while timeScale is
            // zero.
            _startT = Time.realtimeSinceStartup;
            _lastValue = value;
        }
    }

    public virtual void OnSuccessOrder(HF_Interactable toFire)
    {
        toFire.FireParentOnDraggingSuccess();
    }

    tk2dBaseSprite[] sprites;
    Color[] spritesBaseColors;

    Collider[] colliders;

    void OnEnable()
    {

        goname = gameObject.name;
        // Removed first, so enabling again does not add a second handler.
        HF_WaypointsController.Instance.OnNextWaypointDetected -= OnNextUpdate;
        HF_WaypointsController.Instance.OnCurrentWaypointChanged -= OnCurrentUpdate;
        HF_OrdersController.Instance.OnSpawn -= OnUpdateOnSpawn;
        HF_WaypointsController.Instance.OnNextWaypointDetected += OnNextUpdate;
        HF_WaypointsController.Instance.OnCurrentWaypointChanged += OnCurrentUpdate;
        HF_OrdersController.Instance.OnSpawn += OnUpdateOnSpawn;

        // Until InitFader runs, sprites and colliders are null, so LateUpdate skips the fade and
        // the active setter skips the colliders.
        Invoke("InitFader", 0.15f);
    }

    void InitFader()
    {
        // Passing true includes inactive children. The base colours are stored so the fade can
        // return to them.
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);

        colliders = gameObject.GetComponentsInChildren<Collider>(true);

        spritesBaseColors = new Color[sprites.Length];

        for (int i = 0; i < sprites.Length; i++)
        {
            spritesBaseColors[i] = sprites[i].color;
        }
    }

    bool _isQuitting;
    void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    void OnLevelEnd()
    {
        // Setting _isQuitting stops OnDestroy from handing queued orders back when the level ends.
        _isQuitting = true;
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        base.OnDestroy();
        CancelInvoke();
        if (HF_WaypointsController.Instance)
        {
            HF_WaypointsController.Instance.OnNextWaypointDetected -= OnNextUpdate;
            HF_WaypointsController.Instance.OnCurrentWaypointChanged -= OnCurrentUpdate;
        }
        if (HF_OrdersController.Instance)
        {
            HF_OrdersController.Instance.OnSpawn -= OnUpdateOnSpawn;
            HF_OrdersController.Instance.OnLevelFinished -= OnLevelEnd;
        }

        if (_isQuitting || (HF_GameController.Instance && HF_GameController.Instance.isDestroyingLocation)) return;

        if (HF_OrdersController.Instance)
        {
            // Each NextOrder read dequeues, so this loop empties the queue.
            while (_nextOrders.Count > 0)
            {
                HF_OrdersController.Instance.RegisterOrder(NextOrder);
            }
        }
    }
    
    void OnUpdateOnSpawn()
    {
        OnCurrentUpdate();
    }

    void OnNextUpdate()
    {
        fadeEnabled = true;

        active = false;
    }

    void OnCurrentUpdate()
    {
        fadeEnabled = true;

        int w = HF_WaypointsController.Instance.CurrentWaypoint;

        // Waypoint 1 hides every bubble and its mask.
        if (w == 1)
        {
            active = false;
            if (maskParent)
            {
                maskParent.SetActive(false);
            }

            return;
        }


        active = IsAvailableRow(w);
        if (maskParent)
        {
            maskParent.SetActive(IsAvailableRow(w));
        }
  
    }

    [SerializeField]
    GameObject maskParent;

    bool fadeEnabled;
    Transform tm;

    void LateUpdate()
    {
        if (scaleEnabled)
        {
            // Lerp clamps its factor, so the scale reaches _to after 1 /
            // OrderCloudScaleSpeedMultiplier seconds and stays there.
            var t = Vector3.Lerp(_from, _to, (Time.realtimeSinceStartup - _startT) * HF_Constants.OrderCloudScaleSpeedMultiplier);
            // A NaN or infinite component skips this frame's scale.
            if (float.IsInfinity(t.x) || float.IsNaN(t.x) || float.IsInfinity(t.y) || float.IsNaN(t.y) || float.IsInfinity(t.z) || float.IsNaN(t.z))
                return;

            tm.localScale = t;
        }

        if (fadeEnabled && sprites!=null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                if (sprites[i] != null)
                {
                    Color invisible = spritesBaseColors[i];
                    invisible.a = 0;
                    // Showing fades from transparent to the base colour; hiding fades the reverse
                    // way.
                    Color Act = active ? invisible : spritesBaseColors[i];
                    Color InAct = active ? spritesBaseColors[i] : invisible;


                    // Chairs in row 1, the first digit of ChairID as in 12, fade 10 times faster.
                    var fadeMultiplier = int.Parse(ChairID.ToString().Substring(0, 1)) == 1 ? FirstRowFadeMultiplier : 1;

                    colorLerpResult = Color.Lerp(Act, InAct, (Time.realtimeSinceStartup - _startT) * HF_Constants.OrderCloudTransparencySpeedMultiplier * fadeMultiplier);
                    sprites[i].color = colorLerpResult;
                    
                    // The fade stops as soon as any sprite reaches its target colour.
                    if (colorLerpResult == InAct)
                    {
                        fadeEnabled = false;
                    }
                }

                
        }
            
        }
        
    }


 
    /// <summary>
    /// Last colour written by the fade. The alarm bubble reads its alpha to show or hide its label.
    /// </summary>
    protected Color colorLerpResult = new Color(1,1,1,1);
    
    bool _lastValue;

    static int FirstRowFadeMultiplier = 10;

    public string[] Orders = new string[2];

    /// <summary>
    /// Waypoint 1 rejects every row, waypoint 2 rejects rows 3 and 4, and waypoint 3 rejects rows 1
    /// and 2; other waypoints accept all. ChairID 35 is row 3, so it is hidden at waypoint 2.
    /// </summary>
    bool IsAvailableRow(int w)
    {
        int row = int.Parse(ChairID.ToString().Substring(0, 1));

        switch (w)
        {
            //MIDDLE
            case 1:
                return false;

            //DEAK
            case 2:
                //tnp filter for serves left rows
                if (row == 3 || row == 4)
                {
                    return false;
                }
                break;
            case 3:
                //tnp filter for serves left rows
                if (row == 1 || row == 2)
                {
                    return false;
                }
                break;
            default:

                break;
        }

        return true;
    }

    Queue<HF_Order> _nextOrders = new Queue<HF_Order>();

}
