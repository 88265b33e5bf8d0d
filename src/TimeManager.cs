using UnityEngine;

// Game time runs on its own scale; Unity's Time.timeScale is never touched, so UI code can keep
// using the unscaled Time.deltaTime.
public class TimeManager : MonoBehaviour
{
	public static TimeManager instance;

	public float timeScale = 1; // effective scale, only set here
	public float targetTimeScale = 1; // chosen by the speed buttons
	public bool togglePause;
	public bool devPause;
	public bool limitSpeed; // above 1x is not allowed during attacks and in action mode

	public static float deltaTime
	{
		get { return Time.deltaTime * (instance ? instance.timeScale : 1f); }
	}

	//-

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			Destroy(this);
		}
	}

	void Update()
	{
		GameManager game = GameManager.instance;
		bool actionMode = ControlManager.instance.controlMode == ControlMode.ActionMode;

		// The pause indicator is tactical only, so action mode never stays paused by toggle.
		if (actionMode)
		{
			togglePause = false;
		}
		else if (InputManager.KeyDown(InputFunction.TogglePause) && game.gameInProgress && !game.gameStopped)
		{
			togglePause = !togglePause;
		}

		limitSpeed = InvasionManager.instance.attackInProgress || actionMode;

		if (devPause || togglePause || game.gameStopped)
		{
			timeScale = 0;
		}
		else if (limitSpeed && !game.enableCheats)
		{
			// targetTimeScale is kept, so the chosen speed comes back after the attack.
			timeScale = Mathf.Min(targetTimeScale, 1f);
		}
		else
		{
			timeScale = targetTimeScale;
		}
	}

	public void Reset()
	{
		togglePause = false;
		devPause = false;
		limitSpeed = false;
		targetTimeScale = 1;
		timeScale = 1;
	}
}
