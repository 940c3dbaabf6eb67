/*
 * Persistent singleton holding the platform type and the player's name and ID, which other scripts
 * read through instance.
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour {
    public static PlatformManager instance;
    public enum PlatformType
    {
        Steam,
        Oculus,
        PS4,
    }
    public PlatformType platformType;

    public string playerName;
    public string playerID;

    [Header("DEBUG")]
    public bool enableDebug;

    void Awake()
    {
        // A second copy destroys its own GameObject, so the first instance is the one kept across
        // scene loads.
        if(instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

	void Start () {
		// Debug mode overwrites the name with the machine name and sets a fixed ID.
		if(enableDebug)
        {
            playerName = System.Environment.MachineName;
            playerID = "1234567890";
        }
	}
}
