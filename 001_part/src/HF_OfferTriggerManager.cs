/*
 * Decides when a purchase offer should appear and shows it. Start loads a newline-separated list
 * of trigger keys from streaming assets and restores two per-profile counters. CanBeTriggered only
 * reports whether an offer would fire now. TryTurnTrigger counts down a level delay, applies
 * gating checks and starts TurnTrigger. TurnTrigger picks one trigger kind: all four base packs
 * finished, then pack 4 or 5 finished after that, or a config line matching the current level. It
 * records that kind in the profile's TriggerList so it fires only once, and hands it to Trigger,
 * which sets the buy and no-thanks keys, resets the delay and asks HF_UIController to show offer 0
 * or 1.
 */
using System;
using System.Collections;
using UnityEngine;

public class HF_OfferTriggerManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start. CanBeTriggered and TurnTrigger split its text again on every call rather
    /// than caching the lines.
    /// </summary>
    private WWW triggersConfig;
    /// <summary>
    /// Per-profile count of standard triggers for offer index 0. It is saved under
    /// "triggerCounterAfrica", Trigger only raises it while it is below 3, and its incremented
    /// value becomes the key suffix, e.g. BUY_AFRICA_2.
    /// </summary>
    public int triggerCounterAfrica;
    /// <summary>
    /// Same as triggerCounterAfrica but for offer index 1, saved under "triggerCounterAustralia"
    /// and also capped at 3 by Trigger.
    /// </summary>
    public int triggerCounterAustralia;

    private string pathToTriggerConfig;

    /// <summary>
    /// Kind passed to Trigger: CountEvent for a matched config line, EndGameEvent when packs 0–3
    /// are all finished, and EndGame2Event when pack 4 or 5 is finished after EndGameEvent was
    /// recorded.
    /// </summary>
    private enum FlurryEventTypes
    {
        CountEvent,
        EndGameEvent,
        EndGame2Event
    }

    /// <summary>
    /// Set in Awake and never cleared here, so it keeps pointing at the last instance that woke.
    /// </summary>
    public static HF_OfferTriggerManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Waits for the config load. On error it stops early and leaves both counters unread, but
    /// Trigger reloads them from save before every use anyway.
    /// </summary>
    private IEnumerator Start()
    {
        pathToTriggerConfig = HF_StreamingAssets.GetPath("Config", "offertrigers", "conf");
        triggersConfig = new WWW(pathToTriggerConfig);
        yield return triggersConfig;
        if (triggersConfig.error != null)
        {
            yield break;
        }

        // Counters are scoped to the current profile's index in the Profiles container, and a
        // missing key reads as 0.
        triggerCounterAfrica = HF_SaveWrapper.Instance.GetInt("triggerCounterAfrica", 0, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
        triggerCounterAustralia = HF_SaveWrapper.Instance.GetInt("triggerCounterAustralia", 0, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Previews the TryTurnTrigger and TurnTrigger decision without side effects: it never
    /// decrements the delay or adds to TriggerList. Checks run roughly in the same order as those
    /// methods, and the first check that decides returns the result.
    /// </summary>
    public bool CanBeTriggered()
    {
        if (HF_ProfileController.Instance.CurrentProfile.PackSaveDatas
            [4].Unlocked && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[5].Unlocked)
        {
            return false;
        }

        // Only TryTurnTrigger counts the delay down, so repeated calls here never shorten it.
        if (HF_ProfileController.Instance.CurrentProfile.OfferShowLevelDelay > 0)
        {
            return false;
        }

        // An offer that is unlocked but whose pack is not yet bought blocks any further trigger
        // until that pack is bought.
        if (HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(0)
            && !HF_UIMapController.Instance.packs[4].isBought)
        {
            return false;
        }

        if (HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(1)
            && !HF_UIMapController.Instance.packs[5].isBought)
        {
            return false;
        }

        // Mirrors TurnTrigger's first branch: all four base packs finished and the first end-game
        // key not yet recorded.
        if (HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[0].Finished 
            && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[1].Finished 
            && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[2].Finished
            && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[3].Finished
        && !HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains("onallfinished"))
        {
            return true;
        }

        // As in TurnTrigger, the second end-game trigger needs "onallfinished" first.
        if (HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains("onallfinished") && !HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains("onallfinished+"))
        {
            if (HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[4].Finished
                || HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[5].Finished)
            {
                return true;    
            }
        }
        
        // Splits only on Environment.NewLine. Trimming each line strips a leftover '\r' when the
        // file uses CRLF and the platform newline is LF.
        string[] config = triggersConfig.text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        // Key format is pack-location-level, e.g. pack 1, location 2, level 5 gives "1-2-5". A
        // config line must equal it after trimming, and the key must not already be in
        // TriggerList.
        string curtrigger = string.Format("{0}-{1}-{2}", HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, HF_UIMapController.Instance.CurrentLevel);
        for (int i = 0; i < config.Length; i++)
        {
            if (config[i].Trim().Equals(curtrigger.Trim()) && !HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains(curtrigger))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing while buying is off. A positive delay is decremented once and the call returns
    /// without triggering, so after ResetDelay's 15 the next 15 calls are skipped and the 16th
    /// proceeds. It then gives up while an unlocked offer's pack is unbought or both offers are
    /// unlocked.
    /// </summary>
    public void TryTurnTrigger()
    {
        if (!HF_Constants.IsBuyingOn)
        {
            return;
        }

        if (HF_ProfileController.Instance.CurrentProfile.OfferShowLevelDelay > 0)
        {
            HF_ProfileController.Instance.CurrentProfile.OfferShowLevelDelay--;
            return;
        }

        if (HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(0) && !HF_UIMapController.Instance.packs[4].isBought)
        {
            return;
        }

        if (HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(1) && !HF_UIMapController.Instance.packs[5].isBought)
        {
            return;
        }

        if (HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(0) && HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(1))
        {
            return;
        }

        // Unity cannot start a coroutine on an inactive object, so while inactive this call's
        // trigger check is skipped entirely.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(TurnTrigger());
        }
    }

    /// <summary>
    /// Fires at most one trigger per call. The first matching branch adds its key to TriggerList
    /// before calling Trigger, so each key fires once per profile. All the work happens
    /// synchronously inside StartCoroutine; the final yield only ends the iterator.
    /// </summary>
    private IEnumerator TurnTrigger()
    {
        if (HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[0].Finished
            && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[1].Finished
            && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[2].Finished
            && HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[3].Finished
            && !HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains("onallfinished"))
        {
            HF_ProfileController.Instance.CurrentProfile.TriggerList.Add("onallfinished");
            Trigger(FlurryEventTypes.EndGameEvent);
        }
        else if (HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains("onallfinished") && !HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains("onallfinished+")
            && (HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[4].Finished
                 || HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[5].Finished))
        {
            HF_ProfileController.Instance.CurrentProfile.TriggerList.Add("onallfinished+");
            Trigger(FlurryEventTypes.EndGame2Event);
        }
        else
        {
            string[] config = triggersConfig.text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            string curtrigger = string.Format("{0}-{1}-{2}", HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, HF_UIMapController.Instance.CurrentLevel);
            for (int i = 0; i < config.Length; i++)
            {
                if (config[i].Trim().Equals(curtrigger.Trim()) && !HF_ProfileController.Instance.CurrentProfile.TriggerList.Contains(curtrigger))
                {
                    HF_ProfileController.Instance.CurrentProfile.TriggerList.Add(curtrigger);
                    Trigger();
                    // Stops at the first matching line, so duplicate lines in the config cannot
                    // call Trigger twice.
                    break;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Reloads both counters from save first, so the fields reflect the current profile. If neither
    /// offer is unlocked, exactly one offer is shown, chosen by japanFasterStart. If at least one
    /// offer is already unlocked, each still-locked offer is handled on its own.
    /// </summary>
    private void Trigger(FlurryEventTypes type = FlurryEventTypes.CountEvent)
    {
        if (!HF_Constants.IsBuyingOn)
        {
            return;
        }

        triggerCounterAfrica = HF_SaveWrapper.Instance.GetInt("triggerCounterAfrica", 0, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
        triggerCounterAustralia = HF_SaveWrapper.Instance.GetInt("triggerCounterAustralia", 0, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
        if (!HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(0) && !HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(1))
        {
            // This is 1 when the Australia start date is earlier than the Africa one, and 0
            // otherwise. Example: Australia started 10 days ago and Africa 3 days ago gives 10 >
            // 3, so 1; equal dates give 0.
            var japanFasterStart = (DateTime.Now - HF_ProfileController.Instance.CurrentProfile.AustraliaOfferStartDate) > (DateTime.Now - HF_ProfileController.Instance.CurrentProfile.AfricaOfferStartDate) ? 1 : 0;
            if (type == FlurryEventTypes.CountEvent) // Standard Trigger
            {
                if (japanFasterStart == 0)
                {
                    // At 3 the counter is left alone and no keys are set here, but ResetDelay and
                    // StartOfferEvent below still run.
                    if (triggerCounterAfrica < 3)
                    {
                        triggerCounterAfrica++;

                        HF_SaveWrapper.Instance.SetInt("triggerCounterAfrica", triggerCounterAfrica, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
                        HF_ProfileController.Instance.Save();

                        // The suffix uses the incremented value, so the first standard trigger
                        // reports _1 and the third _3.
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AFRICA_" + Instance.triggerCounterAfrica;
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AFRICA_" + Instance.triggerCounterAfrica;
                    }
                }
                else
                {
                    if (triggerCounterAustralia < 3)
                    {
                        triggerCounterAustralia++;
                        HF_SaveWrapper.Instance.SetInt("triggerCounterAustralia", triggerCounterAustralia, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
                        HF_ProfileController.Instance.Save();

                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AUSTRALIA_" + Instance.triggerCounterAustralia;
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AUSTRALIA_" + Instance.triggerCounterAustralia;
                    }
                }
            }
            else // EndGame Trigger
            {
                if (japanFasterStart == 0)
                {
                    if (type == FlurryEventTypes.EndGameEvent)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AFRICA_ENDGAME";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AFRICA_ENDGAME";
                    }

                    if (type == FlurryEventTypes.EndGame2Event)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AFRICA_ENDGAME2";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AFRICA_ENDGAME2";
                    }
                }
                else
                {
                    if (type == FlurryEventTypes.EndGameEvent)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AUSTRALIA_ENDGAME";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AUSTRALIA_ENDGAME";
                    }

                    if (type == FlurryEventTypes.EndGame2Event)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AUSTRALIA_ENDGAME2";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AUSTRALIA_ENDGAME2";
                    }
                }
            }
            // Reached for every trigger type when neither offer is unlocked, even when the counter
            // was already at its cap.
            ResetDelay();
            HF_UIController.Instance.StartOfferEvent(japanFasterStart);
        }
        else
        {
            // At least one offer is unlocked on this path, so at most one of the two blocks below
            // can run.
            if (type == FlurryEventTypes.CountEvent)
            {
                if (!HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(0) && triggerCounterAfrica < 3)
                {
                    triggerCounterAfrica++;
                    HF_SaveWrapper.Instance.SetInt("triggerCounterAfrica", triggerCounterAfrica, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
                    HF_ProfileController.Instance.Save();

                    HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AFRICA_" + Instance.triggerCounterAfrica;
                    HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AFRICA_" + Instance.triggerCounterAfrica;
                    ResetDelay();
                    HF_UIController.Instance.StartOfferEvent(0);
                }
                if (!HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(1) && triggerCounterAustralia < 3)
                {
                    triggerCounterAustralia++;
                    HF_SaveWrapper.Instance.SetInt("triggerCounterAustralia", triggerCounterAustralia, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
                    HF_ProfileController.Instance.Save();

                    HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AUSTRALIA_" + Instance.triggerCounterAustralia;
                    HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AUSTRALIA_" + Instance.triggerCounterAustralia;
                    ResetDelay();
                    HF_UIController.Instance.StartOfferEvent(1);
                }
            }
            else //EndGameEvent
            {
                // As with CountEvent, at most one of these two blocks runs. End-game triggers are
                // not limited by the counters.
                if (!HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(0))
                {
                    if (type == FlurryEventTypes.EndGameEvent)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AFRICA_ENDGAME";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AFRICA_ENDGAME";
                    }

                    if (type == FlurryEventTypes.EndGame2Event)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AFRICA_ENDGAME2";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AFRICA_ENDGAME2";
                    }
                    ResetDelay();
                    HF_UIController.Instance.StartOfferEvent(0);
                }

                if (!HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(1))
                {
                    if (type == FlurryEventTypes.EndGameEvent)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AUSTRALIA_ENDGAME";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AUSTRALIA_ENDGAME";
                    }

                    if (type == FlurryEventTypes.EndGame2Event)
                    {
                        HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AUSTRALIA_ENDGAME2";
                        HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AUSTRALIA_ENDGAME2";
                    }
                    ResetDelay();
                    HF_UIController.Instance.StartOfferEvent(1);
                }
            }
        }
    }

    /// <summary>
    /// Number of TryTurnTrigger calls to skip after an offer is shown. CanBeTriggered also reports
    /// false until it reaches 0.
    /// </summary>
    private void ResetDelay()
    {
        HF_ProfileController.Instance.CurrentProfile.OfferShowLevelDelay = 15;
    }
}
