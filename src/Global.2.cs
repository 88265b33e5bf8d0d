using UnityEngine;

/// <summary>
/// Particle prefabs for ground hits, grouped by size so the caller can pick one per impact.
/// </summary>
[System.Serializable]
public class GroundHitEffectPrefabs {
	public ParticleSystem small;
	public ParticleSystem large;
	public ParticleSystem veryLarge;
}

[System.Serializable]
public class BlockEffectPrefabs {
	/// <summary>
	/// Only metal blocks have an effect here; other materials get none.
	/// </summary>
	public ParticleSystem metal;
}
