/*
 * Keeps a set of cloud instances inside a rectangle centred on the world origin. Start fills it
 * with maxClouds clouds at random positions. About once every cloudCheckCooldown seconds of
 * TimeManager time, any cloud whose x or z is outside ±worldBounds is destroyed and a new one is
 * spawned at the -x edge. Spawning, checking and clearing all share the clouds list, and destroyed
 * entries are pruned from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudSystem : MonoBehaviour
{
	/// <summary>
	/// x is the half-width along world x and y the half-depth along world z; (50, 30) keeps clouds
	/// within x -50..50 and z -30..30.
	/// </summary>
	public Vector2 worldBounds;

	/// <summary>
	/// x and y are the lowest and highest spawn heights.
	/// </summary>
	public Vector2 cloudHeight;

	public List<CloudModel> cloudPrefabs = new List<CloudModel>();

	public List<CloudModel> clouds = new List<CloudModel>();

	public int maxClouds = 15;

	private float cloudCheckCooldown = 1f;

	private float cloudCheckTimer;

	private void Start()
	{
		RefreshClouds();
	}

	private void Update()
	{
		CheckCloudsLogic();
	}

	public void SpawnCloud(bool randomPos = false)
	{
		CloudModel cloudModel = null;
		if (cloudPrefabs.Count > 0)
		{
			cloudModel = cloudPrefabs[Random.Range(0, cloudPrefabs.Count)];
		}
		if (cloudModel == null)
		{
			return;
		}
		// Without randomPos, new clouds start on the -x edge, which is where replacements for
		// departed clouds appear.
		float x = -worldBounds.x;
		float z = Random.Range(worldBounds.y, -worldBounds.y);
		if (randomPos)
		{
			x = Random.Range(worldBounds.x, -worldBounds.x);
		}
		float height = Random.Range(cloudHeight.x, cloudHeight.y);
		Vector3 position = new Vector3(x, height, z);
		CloudModel cloudInstance = Instantiate(cloudModel, position, transform.rotation);
		// The instance is added to clouds so CheckClouds and ClearClouds can act on it.
		clouds.Add(cloudInstance);
		cloudInstance.transform.parent = transform;
	}

	public void RefreshClouds()
	{
		ClearClouds();
		for (int i = 0; i < maxClouds; i++)
		{
			SpawnCloud(randomPos: true);
		}
	}

	private void CheckCloudsLogic()
	{
		if (cloudCheckTimer > 0f)
		{
			cloudCheckTimer -= TimeManager.deltaTime;
			return;
		}
		CheckClouds();
		cloudCheckTimer = cloudCheckCooldown;
	}

	private void CheckClouds()
	{
		CleanCloudsList();
		// Iterates over a copy because SpawnCloud adds to clouds inside this loop.
		foreach (CloudModel cloud in clouds.ToArray())
		{
			if (cloud == null)
			{
				continue;
			}
			bool insideBounds = true;
			Transform cloudTransform = cloud.transform;
			if (cloudTransform.position.x > worldBounds.x || cloudTransform.position.x < -worldBounds.x || cloudTransform.position.z > worldBounds.y || cloudTransform.position.z < -worldBounds.y)
			{
				insideBounds = false;
			}
			if (!insideBounds)
			{
				Destroy(cloud.gameObject);
				SpawnCloud();
			}
		}
		CleanCloudsList();
	}

	private void CloudIsValid(CloudModel cloud)
	{
	}

	private void ClearClouds()
	{
		foreach (CloudModel cloud in clouds)
		{
			if (cloud)
			{
				Destroy(cloud.gameObject);
			}
		}
	}

	private void CleanCloudsList()
	{
		// Unity's == treats destroyed objects as null, so this drops clouds that have already been
		// destroyed.
		clouds.RemoveAll(obj => obj == null);
	}
}
