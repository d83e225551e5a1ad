/*
 * Shakes an object sideways along local x with a ping-pong motion while isPlaying is true,
 * together with extra objects listed on an HF_Machine on the same GameObject. Turning isPlaying on
 * records the starting x of the object and of each extra object. Turning it off puts them all back
 * at those x values. Update offsets every object by the same PingPong value scaled by vibration.
 */
using UnityEngine;

public class HF_Vibrator : MonoBehaviour
{
    /// <summary>
    /// Start x of each extra object, in the same order as HF_Machine.thisMustVibrateToo; empty
    /// until Start sizes it.
    /// </summary>
    private float[] thisMustVibrateX = new float[0];
    [SerializeField]
    bool _isPlaying;
    private HF_Machine m;
    private float startX;
    /// <summary>
    /// A negative start time marks the object as not shaking; the setter captures or restores
    /// positions only when this flips.
    /// </summary>
    private float startTime = -100500f;
    public float vibration = 1f;

    public bool isPlaying
    {
        get
        {
            return this._isPlaying;
        }
        set
        {
            // Capturing only when startTime is negative stops a second true from re-recording
            // positions mid-shake.
            if (value && this.startTime < 0f)
            {
                this.startTime = Time.time;
                this.startX = base.transform.localPosition.x;
                for (int i = 0; i < this.thisMustVibrateX.Length; i++)
                {
                    if (this.m.thisMustVibrateToo[i] != null)
                    {
                        this.thisMustVibrateX[i] = this.m.thisMustVibrateToo[i].transform.localPosition.x;
                    }
                }
            }
            this._isPlaying = value;
            if (!value && this.startTime >= 0f)
            {
                this.startTime = -100500f;
                base.transform.localPosition = new Vector3(this.startX, base.transform.localPosition.y, base.transform.localPosition.z);
                for (int i = 0; i < this.thisMustVibrateX.Length; i++)
                {
                    if (this.m.thisMustVibrateToo[i] != null)
                    {
                        this.m.thisMustVibrateToo[i].transform.localPosition = new Vector3(this.thisMustVibrateX[i], this.m.thisMustVibrateToo[i].transform.localPosition.y, this.m.thisMustVibrateToo[i].transform.localPosition.z);
                    }
                }
            }
        }
    }

    void Start()
    {
        this.m = base.GetComponent<HF_Machine>();
        if (this.m != null)
        {
            // Takes vibration from the machine, overriding the serialized value.
            this.vibration = this.m.vibration;
            if (this.m.thisMustVibrateToo.Length != 0)
            {
                this.thisMustVibrateX = new float[this.m.thisMustVibrateToo.Length];
            }
        }
        // Shaking switched on before Start captured no extra objects, so it starts again here.
        if (this._isPlaying)
        {
            this.startTime = -100500f;
            this.isPlaying = true;
        }
    }

    void Update()
    {
        if (isPlaying && vibration != 0)
        {
            // PingPong runs from 0 up to the amplitude and back, so the object moves only on one
            // side of startX; both speed and range scale with vibration.
            base.transform.localPosition = new Vector3(startX + Mathf.PingPong((Time.time - startTime) * HF_Constants.VibratorSpeed * vibration, HF_Constants.VibratorAmplitude * vibration), base.transform.localPosition.y, base.transform.localPosition.z);
            for (int i = 0; i < this.thisMustVibrateX.Length; i++)
            {
                if (this.m.thisMustVibrateToo[i] != null)
                {
                    this.m.thisMustVibrateToo[i].transform.localPosition = new Vector3(this.thisMustVibrateX[i] + Mathf.PingPong((Time.time - this.startTime) * HF_Constants.VibratorSpeed * this.vibration, HF_Constants.VibratorAmplitude * this.vibration), this.m.thisMustVibrateToo[i].transform.localPosition.y, this.m.thisMustVibrateToo[i].transform.localPosition.z);
                }
            }
        }
    }
}
