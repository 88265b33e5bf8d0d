public class MusicSoundManager : UnityEngine.MonoBehaviour
{
	public static MusicSoundManager instance;

	public MusicTrack currentTrack;

	private float intervalTimer;

	private const float intervalDuration = 2.5f;

	public System.Collections.Generic.List<MusicTrack> trackList = new System.Collections.Generic.List<MusicTrack>();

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
		TargetTrackTypeLogic();
		MusicLogic();
	}

	private void MusicLogic()
	{
		if (currentTrack == null)
		{
			if (intervalTimer > 0f)
			{
				intervalTimer -= UnityEngine.Time.deltaTime;
			}
			else if (targetTrackType != MusicTrackType.Victory && targetTrackType != MusicTrackType.Defeat && targetTrackType != MusicTrackType.Retreat)
			{
				PlayRandomTrackOfType(targetTrackType);
				// Also set when no track of the type exists, so the lookup is retried every 2.5
				// seconds rather than every frame.
				intervalTimer = 2.5f;
			}
		}
		else
		{
			if (currentTrack.trackType != targetTrackType)
			{
				currentTrack.fadeOut = true;
				// The new track starts while the old one fades out, giving a cross-fade.
				PlayRandomTrackOfType(targetTrackType);
			}
			// While a track plays, the timer is held at 2.5 seconds, so a full pause always
			// follows the end of a track.
			intervalTimer = 2.5f;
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
			bool flag = false;
			Squad[] invasionSquads = EntityManager.instance.GetInvasionSquads(true, false);
			foreach (Squad squad in invasionSquads)
			{
				if (!(squad == null) && squad.tier == SquadTier.Boss)
				{
					flag = true;
					break;
				}
			}
			if (flag)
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
		if ((bool)trackOfType)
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
		MusicTrack audioSource = UnityEngine.Object.Instantiate(track);
		currentTrack = audioSource;
		if ((bool)SoundManager.instance.soundHolder)
		{
			audioSource.transform.SetParent(SoundManager.instance.soundHolder);
		}
		return audioSource;
	}

	private MusicTrack GetTrackOfType(MusicTrackType mType)
	{
		System.Collections.Generic.List<MusicTrack> list = trackList.FindAll((MusicTrack obj) => obj != null && obj.trackType == mType);
		if (list.Count > 0)
		{
			// The integer Range excludes its max, so a count of 3 gives 0 to 2.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return null;
	}
}
