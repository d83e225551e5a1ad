/*
 * Counts down to an offer's end time on two labels: hours and minutes with trailing colons on one,
 * seconds on the other. OnEnable does nothing when buying is off; otherwise it computes what is
 * left and ends the offer at once if nothing is. Update recomputes the remainder every frame from
 * the end time the UI controller gives, which is the offer's end minus now. When hours, minutes
 * and seconds are all exactly zero, it ends the offer.
 */
using System;
using UnityEngine;

public class HF_UIOfferTimer : MonoBehaviour 
{
    [SerializeField]
    private string offerName = "Australia";

    int secondsLeft,
        minutesLeft,
        hoursLeft;

	[SerializeField]
    private HF_UILabel label, secondsLabel;
	
    float currentTime;
    float interval;

    bool enabled;
	
    /// <summary>
    /// Reading this also sets the seconds label, with two digits each. For example, 1 day 3 h 5 min
    /// 9 s gives "27:05:" and "09". Any time with no positive part shows "00:00:", and more than 99
    /// hours shows "99:99:".
    /// </summary>
    private string TextToShow
    {
        get
        {
            if (minutesLeft <= 0 && hoursLeft <= 0 && secondsLeft <= 0)
            {
				secondsLabel.Set("00");
                return "00:00:";
            }
            else if (hoursLeft > 99)
            {
				secondsLabel.Set("99");
                return "99:99:";
            }

			secondsLabel.Set(secondsLeft.ToString().Length == 1 ? "0" + secondsLeft.ToString() : secondsLeft.ToString());

            string text;

            text = hoursLeft.ToString().Length == 1 ? "0" + hoursLeft.ToString() : hoursLeft.ToString();
            text += ":";
            text += minutesLeft.ToString().Length == 1 ? "0" + minutesLeft.ToString() : minutesLeft.ToString();
            text += ":";

            return text;
        }
    }

    void Awake()
    {
        currentTime = 0f;
        interval = 1f;
    }

    void OnEnable()
    {
        if (!HF_Constants.IsBuyingOn)
            return;

        TimeSpan timeLeft = HF_UIController.Instance.GetOfferTimeLeft(offerName).Subtract(System.DateTime.Now);
        secondsLeft = timeLeft.Seconds;
        minutesLeft = timeLeft.Minutes;
        // Days are folded into hours, so the hours field can exceed 23.
        hoursLeft = timeLeft.Hours + timeLeft.Days * 24;

        if (secondsLeft <= 0 && minutesLeft <= 0 && hoursLeft <= 0)
        {
            OnOfferLoadFail();
        }
        enabled = true;
    }
    
    void OnDisable()
    {
        enabled = false;
    }
    
    void Update()
    {
        TimeSpan timeLeft = HF_UIController.Instance.GetOfferTimeLeft(offerName).Subtract(System.DateTime.Now);
        secondsLeft = timeLeft.Seconds;
        minutesLeft = timeLeft.Minutes;
        hoursLeft = timeLeft.Hours + timeLeft.Days * 24;

        label.Set(TextToShow);

        if (secondsLeft == 0 && minutesLeft == 0 && hoursLeft == 0)
        {

            OnOfferLoadFail();
            return;
        }

    }

    /// <summary>
    /// Only "Africa" (0) and "Australia" (1) map to an offer slot. For those it clears the offer's
    /// flags, turns off its airplanes and saves. Any other name just hides the timer's grandparent
    /// object.
    /// </summary>
    private void OnOfferLoadFail()
    {
        int offerIndex = -1;

        switch (offerName)
        {
            case "Africa":
                offerIndex = 0;
                break;
            case "Australia":
                offerIndex = 1;
                break;
        }

        if (offerIndex != -1)
        {
            HF_ProfileController.Instance.CurrentProfile.SetOfferUnlockedAnimation(offerIndex, false);
            HF_ProfileController.Instance.CurrentProfile.SetOfferUnlocked(offerIndex, false);

            HF_UIMapController.Instance.TurnOfferAiplanesOff(offerIndex);
            HF_ProfileController.Instance.Save();
        }

        transform.parent.parent.gameObject.SetActive(false);
    }
}
