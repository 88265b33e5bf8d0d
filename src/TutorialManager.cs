/*
 * Singleton that survives scene loads; each Awake replaces the instance with the newest object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour {
    public static TutorialManager instance;

    private void Awake() {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update () {
		
	}
}

[System.Serializable]
public class TutorialData {
    public bool introduction;
    public bool actionMode;
}
