/*
 * Keeps a neutral camp dormant until every other neutral camp has been removed, then wakes it by
 * showing its active object and, outside of Start, posting a log message, a minimap ping and a
 * sound. Each Update runs the activation check, then the banner, eye, sound and healing routines,
 * all of which read the shared camp reference. The eyes and their random animations appear only
 * while the awake camp has no defenders. The cave sound loops while the camera is near, and
 * defender health slowly refills while the camp is empty. OnRaze hands out rewards, spawns a squad
 * at the camp entrance and records an achievement.
 */
using System.Collections.Generic;
using UnityEngine;

public class MysteriousCave : MonoBehaviour
{
    public NeutralCamp camp;
    public GameObject activeObject;
    public Squad smellyKnightPrefab;
    public List<string> eyeAnimations = new List<string>();
    public GameObject eyes;
    public Animator eyeAnim;
    float eyeAnimTimer = 0;
    /// <summary>
    /// Each read of this property draws a new random delay, so the gap between eye animations
    /// changes every cycle, anywhere from 5 to 20 seconds.
    /// </summary>
    float eyeAnimDelay
    {
        get
        {
            return Random.Range(5f, 20f);
        }
    }
    public Animator eyelidAnim;
    float eyeBlinkTimer = 0;
    /// <summary>
    /// Like eyeAnimDelay, each read makes a fresh draw, so blinks come every 2 to 10 seconds.
    /// </summary>
    float eyeBlinkDelay
    {
        get
        {
            return Random.Range(2f, 10f);
        }
    }
    public LoopingSoundEffect loopingCaveSound;
    float soundCheckTimer = 0;
    public SoundEffect activateSound;
    public Color activateMessageColor;

    void Start()
    {
        // Passing false lets a cave whose rival camps are already gone at start wake silently,
        // without the log message, minimap ping or sound.
        CheckActive(false);
        eyeAnimTimer = eyeAnimDelay;
        eyeBlinkTimer = eyeBlinkDelay;
    }

    void Update()
    {
        CheckActive(true);
        BannerLogic();
        EyeLogic();
        Soundlogic();
        HealLogic();
    }

    void CheckActive(bool message = true)
    {
        if (camp != null)
        {
            if (camp.inactive == true)
            {
                // Works on a copy so that RemoveAll leaves EntityManager's list untouched. Null
                // entries and this cave's own camp are dropped, so the cave wakes only once no
                // other neutral camp remains.
                List<NeutralCamp> otherCamps = new List<NeutralCamp>();
                otherCamps.AddRange(EntityManager.instance.allNeutralCamps);
                otherCamps.RemoveAll(obj => obj == null || obj == camp);
                if (otherCamps.Count <= 0)
                {
                    ActivateCamp(message);
                }
            }
        }
    }

    void ActivateCamp(bool message = true)
    {
        if (activeObject)
        {
            activeObject.SetActive(true);
        }
        if (camp)
        {
            // Clearing inactive makes later CheckActive calls skip, so activation happens once.
            camp.inactive = false;
        }
        if (message)
        {
            GUIMessageLog.Message(LanguageManager.GetLocalization("NEUTRAL_CAMP_MYSTERIOUSCAVE_ACTIVATE"), this.transform.position, activateMessageColor);
            Minimap.instance.Ping(this.transform.position, activateMessageColor);
            if (activateSound)
            {
                activateSound.gameObject.SetActive(true);
            }
        }
    }

    void BannerLogic()
    {
        if (camp == null || camp.banner == null)
        {
            return;
        }
        if (camp.inactive == true)
        {
            camp.banner.gameObject.SetActive(false);
            return;
        }
        // Runs only while the banner is hidden, and refreshes the banner before showing it.
        if (!camp.banner.gameObject.activeInHierarchy)
        {
            camp.banner.Update();
            camp.banner.gameObject.SetActive(true);
        }
    }

    void HealLogic()
    {
        if (camp.defenders.Count > 0)
        {
            return;
        }
        // While no defenders are present, health rises by 0.01 per unit of TimeManager.deltaTime,
        // so 0.5 reaches 1 after 50 units. The clamp stops it at 1.
        if (camp.stats.defenderHealthPercent < 1f)
        {
            camp.stats.defenderHealthPercent = Mathf.Clamp(camp.stats.defenderHealthPercent + 0.01f * TimeManager.deltaTime, 0f, 1f);
        }
        // Catches a value that is already above 1, which the branch above skips.
        if (camp.stats.defenderHealthPercent > 1f)
        {
            camp.stats.defenderHealthPercent = 1f;
        }
    }

    void EyeLogic()
    {
        if (camp == null || camp.inactive == true || eyes == null)
        {
            return;
        }
        if (eyeAnim)
        {
            // Animator speed follows the game time scale, so the eyes pause and speed up with
            // gameplay.
            eyeAnim.speed = TimeManager.instance.timeScale;
        }
        if (eyelidAnim)
        {
            eyelidAnim.speed = TimeManager.instance.timeScale;
        }
        if (eyes && camp)
        {
            bool showEyes = true;
            // The eyes show only while the camp has no defenders.
            if (camp.defenders.Count > 0)
            {
                showEyes = false;
            }
            eyes.SetActive(showEyes);
        }
        if (eyes.activeInHierarchy)
        {
            if (eyeAnim && eyeAnimations.Count > 0)
            {
                if (eyeAnimTimer > 0)
                {
                    eyeAnimTimer -= TimeManager.deltaTime;
                }
                else
                {
                    // The integer overload of Random.Range excludes the max, so the index stays
                    // within 0 to Count - 1.
                    eyeAnim.SetTrigger(eyeAnimations[Random.Range(0, eyeAnimations.Count)]);
                    eyeAnimTimer = eyeAnimDelay;
                }
            }
            if (eyelidAnim)
            {
                if (eyeBlinkTimer > 0)
                {
                    eyeBlinkTimer -= TimeManager.deltaTime;
                }
                else
                {
                    eyelidAnim.SetTrigger("Blink");
                    eyeBlinkTimer = eyeBlinkDelay;
                }
            }
        }
    }

    void Soundlogic()
    {
        if (loopingCaveSound == null || camp == null)
        {
            return;
        }
        if (activeObject == null || !activeObject.activeInHierarchy)
        {
            return;
        }
        // The distance check runs at most once per second. Within 100 units of the camera the loop
        // starts, and farther away it stops.
        if (soundCheckTimer > 0)
        {
            soundCheckTimer -= Time.deltaTime;
        }
        else
        {
            if (Vector3.Distance(camp.myTransform.position, CameraControl.instance.myTransform.position) <= 100f)
            {
                if (!loopingCaveSound.isPlaying)
                {
                    loopingCaveSound.Play();
                }
            }
            else
            {
                if (loopingCaveSound.isPlaying)
                {
                    loopingCaveSound.Stop();
                }
            }
            soundCheckTimer = 1f;
        }
    }

    public void OnRaze()
    {
        // Razing grants 15 generated reward items and flashes the reward indicator.
        TownManager.instance.rewardList.AddRange(LordItem.GenerateRewardItems(15));
        GUIMapOptionsPanel.instance.PlayRewardFlashAnim(false);
        GUIMessageLog.Message(LanguageManager.GetLocalization("NEUTRAL_CAMP_MYSTERIOUSCAVE_REWARD"), this.transform.position, default(Color));
        if (smellyKnightPrefab && camp && camp.entransPos != null)
        {
            Squad newSquad = Instantiate(smellyKnightPrefab, camp.entransPos.position, camp.entransPos.rotation);
            // The spawned squad is placed on the Defender team.
            newSquad.team = Team.Defender;
        }
        if (PlayerManager.instance)
        {
            PlayerManager.instance.playerStats.mysteriousCaveDestroyed = true;
        }
        SteamManager.UnlockAchievement("DESTROY_MYSTERIOUSCAVE");
    }
}
