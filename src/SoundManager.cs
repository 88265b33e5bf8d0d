/*
 * Keeps one persistent instance that turns game events into MasterAudio sound-group names, built
 * as a prefix plus an enum member's name, and plays them flat or at a world position. Every play
 * path ends in Play2DSound or Play3DSound, which drop null or empty names and scale the volume by
 * the effects setting through EffectsVolume. volumeData is clamped every frame by UpdateVolumes
 * and, when reset, is rebuilt from a clone so the defaults are never edited. Footsteps are culled
 * by camera distance per footstep type, except for the player's character.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

// Plays the game's sound groups by name (`<Kind><EnumName>`, as the scene's groups are named) and
// holds the volume settings.
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; the static play methods still work while it is null,
    /// using full volume and the literal click name.
    /// </summary>
    public static SoundManager instance;

    public SoundVolumeData volumeData = new SoundVolumeData();
    public SoundVolumeData defaultVolumeData;

    public Transform soundHolder; // Parent that keeps music tracks alive between scenes
    public string buttonClickSound = "ButtonClick";

    // CharacterAction plays hit and block sounds only within this camera distance.
    public static float combatSoundDistance => 60f;

    //-

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // Destroys the whole duplicate object, not just this component.
            Destroy(gameObject);
        }
    }

    // The volume sliders write volumeData directly and never call UpdateVolumes.
    private void Update()
    {
        UpdateVolumes();
    }

    //-

    public void DefaultVolumeSettings()
    {
        // A clone, so later slider edits to volumeData never change defaultVolumeData.
        volumeData = defaultVolumeData != null ? defaultVolumeData.Clone() : new SoundVolumeData();
        UpdateVolumes();
    }

    public void UpdateVolumes()
    {
        // Settings saved before volumes existed load as null.
        if (volumeData == null)
        {
            volumeData = defaultVolumeData != null ? defaultVolumeData.Clone() : new SoundVolumeData();
        }
        // Clamping every frame keeps both values in 0..1: a slider value of 1.4 becomes 1 and -0.2
        // becomes 0.
        volumeData.effects = Mathf.Clamp01(volumeData.effects);
        volumeData.music = Mathf.Clamp01(volumeData.music);
    }

    // Sounds played here carry the effects volume themselves (the audio stand-in has no master level).
    static float EffectsVolume(float volume = 1f)
    {
        // With no instance the requested volume passes through unscaled; otherwise a volume of 0.5
        // with effects at 0.8 gives 0.4.
        return instance != null ? volume * instance.volumeData.effects : volume;
    }

    static void Play3DSound(string sound, Vector3 position, bool randomPitch, float volume = 1f)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        // Stays null unless randomPitch is set, so a pitch is only passed for random-pitch sounds.
        float? pitch = null;
        if (randomPitch)
        {
            // A random pitch within 10% either side of normal.
            pitch = Random.Range(0.9f, 1.1f);
        }
        MasterAudio.PlaySound3DAtVector3AndForget(sound, position, EffectsVolume(volume), pitch);
    }

    //-

    public static void Play2DSound(string sound)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        MasterAudio.PlaySoundAndForget(sound, EffectsVolume());
    }

    public static void PlayButtonClickSound()
    {
        Play2DSound(instance != null ? instance.buttonClickSound : "ButtonClick");
    }

    public static string GetWeaponSwingSound(WeaponSwingSoundType swingType)
    {
        // A renamed WeaponSwingSoundType member needs a sound group renamed to match, or the sound
        // will not be found.
        return "WeaponSwing" + swingType;
    }

    public static void PlayWeaponSwingSound(Vector3 position, WeaponSwingSoundType swingType, bool randomPitch)
    {
        Play3DSound(GetWeaponSwingSound(swingType), position, randomPitch);
    }

    static float GetFootstepDistance(FootstepSoundType footstepType)
    {
        switch (footstepType)
        {
            case FootstepSoundType.Small: return 20f;
            case FootstepSoundType.Large: return 30f;
            case FootstepSoundType.Huge: return 60f;
            case FootstepSoundType.Horse: return 30f;
        }
        // Any type not listed, None included, gets distance 0, so without a custom sound only the
        // player hears it.
        return 0f;
    }

    public static void PlayFootstepSound(FootstepSoundType footstepType, Character character, bool randomPitch)
    {
        string sound = "Footstep" + footstepType;
        float maxDistance = GetFootstepDistance(footstepType);
        // A custom footstep replaces the type's sound and its hearing distance.
        PlaySoundData custom = character.charSound.customFootstepSoundData;
        // The custom branch runs before the None check, so a character with a custom footstep is
        // heard even when its footstep type is None.
        if (custom != null && !string.IsNullOrEmpty(custom.sound))
        {
            sound = custom.sound;
            maxDistance = custom.cameraDistance;
        }
        else if (footstepType == FootstepSoundType.None)
        {
            return;
        }

        // The player's own steps are always heard.
        if (!character.isPlayer && character.distanceFromCamera > maxDistance)
        {
            // Culled when the character is farther from the camera than the chosen distance: a
            // Large step at 35 units is dropped, while a Huge step at that distance plays.
            return;
        }
        Play3DSound(sound, character.myTransform.position, randomPitch);
    }

    public static float GetArmorMovementDistance(ArmorMovementSoundType armorType)
    {
        if (armorType == ArmorMovementSoundType.Plate || armorType == ArmorMovementSoundType.PlateLarge)
        {
            // Only the two plate types give a hearing distance of 30; every other type gives 0.
            return 30f;
        }
        return 0f;
    }

    public static void PlayArmorMovementSound(ArmorMovementSoundType armorType, Vector3 position)
    {
        if (armorType == ArmorMovementSoundType.None)
        {
            return;
        }
        // Every type except None is played with a fixed pitch.
        Play3DSound("ArmorMovement" + armorType, position, false);
    }

    public static void PlayWeaponDropSound(WeaponDropSoundType dropType, Vector3 position)
    {
        Play3DSound("WeaponDrop" + dropType, position, false);
    }

    public static void PlayGroundHitSound(GroundHitEffectType hitType, Vector3 position)
    {
        Play3DSound("GroundHit" + hitType, position, false);
    }

    public void PlayHitSound(Vector3 position, WeaponHitSoundType weaponType, ArmorMovementSoundType armorType, string customArmorHitSound, float volume)
    {
        // The weapon layer always plays, at the caller's volume.
        Play3DSound("Hit" + weaponType, position, false, volume);

        // Armour adds a second layer: a custom sound (chainmail) or the plate sound.
        string armorSound = customArmorHitSound;
        // A custom armour sound wins; failing that, any armour type but None yields a "HitArmor"
        // name, while None with no custom sound leaves the name empty.
        if (string.IsNullOrEmpty(armorSound) && armorType != ArmorMovementSoundType.None)
        {
            armorSound = "HitArmor" + armorType;
        }
        // An empty armour name is dropped by Play3DSound, so unarmoured targets get the weapon
        // layer only.
        Play3DSound(armorSound, position, false, volume);
    }

    public void PlayConfirmation(ConfirmationSoundType confirmationType, Character leader)
    {
        // Missing leader or sound data means no confirmation sound, rather than an error.
        if (leader == null || leader.charSound == null || leader.charSound.confirmationData == null)
        {
            return;
        }
        Play2DSound(leader.charSound.confirmationData.GetSound(confirmationType));
    }
}
