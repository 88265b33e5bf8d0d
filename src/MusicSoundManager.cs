/*
 * Chooses and plays background music. Each frame TargetTrackTypeLogic maps game state to a wanted
 * MusicTrackType, then MusicLogic compares it with currentTrack. On a mismatch it flags the old
 * instance to fade and spawns a random matching prefab from trackList. When currentTrack is null
 * (never set, or its object destroyed), a 2.5 second gap passes before the next track, and
 * Victory, Defeat and Retreat are not started from silence.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicSoundManager : MonoBehaviour
{
	public static MusicSoundManager instance;

	public MusicTrack currentTrack;

	private float intervalTimer;

	private const float intervalDuration = 2.5f;

	public List<MusicTrack> trackList = new List<MusicTrack>();

	public MusicTrackType targetTrackType;

	public static float baseVolume => 0.3f;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		PlayRandomTrackOfType(MusicTrackType.MainMenu);
	}

	private void Update()
	{
		// The target is computed first so MusicLogic reacts to this frame's state.
		TargetTrackTypeLogic();
		MusicLogic();
	}

	private void MusicLogic()
	{
		if (currentTrack == null)
		{
			if (intervalTimer > 0f)
			{
				intervalTimer -= Time.deltaTime;
			}
			else if (targetTrackType != MusicTrackType.Victory && targetTrackType != MusicTrackType.Defeat && targetTrackType != MusicTrackType.Retreat)
			{
				PlayRandomTrackOfType(targetTrackType);
				intervalTimer = intervalDuration;
			}
		}
		else
		{
			if (currentTrack.trackType != targetTrackType)
			{
				currentTrack.fadeOut = true;
				// If trackList holds no prefab of that type, currentTrack is left unchanged, so
				// this branch runs again next frame.
				PlayRandomTrackOfType(targetTrackType);
			}
			// Reset while music plays so the gap is measured from when the track stops.
			intervalTimer = intervalDuration;
		}
	}

	private void TargetTrackTypeLogic()
	{
		if (!GameManager.instance.gameInProgress)
		{
			targetTrackType = MusicTrackType.MainMenu;
		}
		else if (GameManager.instance.gameEnded || (GUIDebriefScreen.instance.gameObject.activeInHierarchy && GUIDebriefScreen.instance.isDefeat))
		{
			targetTrackType = MusicTrackType.Defeat;
		}
		else if (GameManager.instance.victoryInProgress || (GUIDebriefScreen.instance.gameObject.activeInHierarchy && !GUIDebriefScreen.instance.isDefeat))
		{
			targetTrackType = MusicTrackType.Victory;
		}
		else if (InvasionManager.instance.attackInProgress)
		{
			bool bossInvading = false;
			// Any boss-tier squad turns the whole attack into Boss music.
			Squad[] invasionSquads = EntityManager.instance.GetInvasionSquads(true, false);
			foreach (Squad squad in invasionSquads)
			{
				if (squad != null && squad.tier == SquadTier.Boss)
				{
					bossInvading = true;
					break;
				}
			}
			if (bossInvading)
			{
				targetTrackType = MusicTrackType.Boss;
			}
			else
			{
				targetTrackType = MusicTrackType.Attack;
			}
		}
		else
		{
			targetTrackType = MusicTrackType.Calm;
		}
	}

	public MusicTrack PlayRandomTrackOfType(MusicTrackType mType)
	{
		MusicTrack trackOfType = GetTrackOfType(mType);
		if (trackOfType)
		{
			MusicTrack result = PlayTrack(trackOfType);
			currentTrack = result;
			return result;
		}
		return null;
	}

	private MusicTrack PlayTrack(MusicTrack track)
	{
		if (track == null)
		{
			return null;
		}
		// Plays a clone of the prefab, never the prefab itself, parented under soundHolder when
		// one exists.
		MusicTrack trackInstance = Instantiate(track);
		currentTrack = trackInstance;
		if (SoundManager.instance.soundHolder)
		{
			trackInstance.transform.SetParent(SoundManager.instance.soundHolder);
		}
		return trackInstance;
	}

	private MusicTrack GetTrackOfType(MusicTrackType mType)
	{
		List<MusicTrack> list = trackList.FindAll(obj => obj != null && obj.trackType == mType);
		if (list.Count > 0)
		{
			// The integer Random.Range excludes its upper bound, so a count of 3 yields indices 0
			// to 2.
			return list[Random.Range(0, list.Count)];
		}
		return null;
	}
}
