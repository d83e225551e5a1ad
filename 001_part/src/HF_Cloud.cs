/*
 * Moves the first child in a straight line from startPosition toward endPosition at 10 × speed
 * local units per second. The child is hidden on arrival and sent back to the start every
 * 1/frequency seconds. SetAngle turns the path direction into a cached cos and sin. Start fits a
 * two-stage scale animation to the flight time, and each reset replays it.
 */
using UnityEngine;

public class HF_Cloud: MonoBehaviour {
    private Transform cloud;
    public Vector2 startPosition;
    public Vector2 endPosition;
    public float speed;
    public float frequency;
    private float angle;
    private float cos;
    private float sin;
    private float time;

    [SerializeField]
    private HF_Animations anim;

    private bool initialized = false;
    private bool stopped = false;

    private void Awake() {
        if (!initialized)
            Initialize();
        stopped = false;
    }

    private void Start() {
        if (anim) {
            // Flight time is path length divided by velocity. From (0,0) to (30,40) at speed 1 it
            // is 50/10 = 5 s, so the sprite grows to 3× over 2.25 s and shrinks back over the
            // remaining 2.75 s.
            float flyTime = Mathf.Sqrt((startPosition.x - endPosition.x) * (startPosition.x - endPosition.x) + (startPosition.y - endPosition.y) * (startPosition.y - endPosition.y)) / (10f * speed);
            anim.scaleAnimations[0].startTime = 0f;
            anim.scaleAnimations[0].endTime = flyTime * .45f;
            if (anim.scaleAnimations[0].sprite) {
                anim.scaleAnimations[0].Scale = anim.scaleAnimations[0].sprite.scale * 3;
            }

            anim.scaleAnimations[1].startTime = flyTime * .45f;
            anim.scaleAnimations[1].endTime = flyTime;
            if (anim.scaleAnimations[1].sprite) {
                // The second stage scales back to its own sprite's scale.
                anim.scaleAnimations[1].Scale = anim.scaleAnimations[1].sprite.scale;
            }
            anim.Play(false, true);
        }
    }

    private void Initialize() {
        SetAngle();
        cloud = transform.GetChild(0);
        if (cloud == null)
            enabled = false;
        else
            initialized = true;
        ResetCloud();
    }

    public void SetAngle() {
        angle = Vector2.Angle(endPosition - startPosition, Vector2.right);
        // Vector2.Angle is unsigned (0–180°). A downward path gives a positive cross z and becomes
        // 360° minus the angle, so (0,-1) yields 270° and a sin of −1.
        if (Vector3.Cross(endPosition - startPosition, Vector2.right).z > 0)
            angle = 360f - angle;
        angle *= Mathf.Deg2Rad;
        cos = Mathf.Cos(angle);
        sin = Mathf.Sin(angle);
    }

    public void Stop() {
        stopped = true;
    }

    private void OnEnable() {
        if (!initialized)
            Initialize();
        stopped = false;
    }

    private void ResetCloud() {
        cloud.localPosition = startPosition;
        cloud.gameObject.SetActive(true);
        time = Time.time;
    }

    private void Update() {
        if (stopped)
            return;
        if (cloud.gameObject.activeSelf) {
            float v = speed * Time.deltaTime * 10f;
            cloud.localPosition += new Vector3(v * cos, v * sin);
            // Hides the cloud once it is within one frame's step of endPosition.
            if (Vector3.Distance(cloud.localPosition, endPosition) < v)
                cloud.gameObject.SetActive(false);
        }
        if ((Time.time - time) * frequency >= 1) {
            ResetCloud();
            if (anim) {
                anim.Play(false, true);
            }
        }
    }
}
