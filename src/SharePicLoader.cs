/*
 * Loads nine sharing textures from Resources into static fields when the component wakes, so other
 * code can read them without holding a reference to this object. Every instance that wakes
 * reassigns the same fields.
 */
using UnityEngine;

public class SharePicLoader : MonoBehaviour {

    public static Texture2D ShareCrazyCliff;
    public static Texture2D ShareDangerousDojo;
    public static Texture2D ShareLadyLiberty;
    public static Texture2D SharePiranhaPond;
    public static Texture2D ShareMegaMountain;
    public static Texture2D ShareSmashingSumo;
    public static Texture2D ShareTreacherousTrain;
    public static Texture2D ShareVenomousVolcano;
    public static Texture2D ShareApp;
	
	void Awake() 
	{
		// Keeps this holder object alive across scene loads.
		DontDestroyOnLoad(gameObject);
        // The "as" cast yields null instead of throwing when the asset is absent or not a
        // Texture2D, so readers of these fields must handle null.
        ShareCrazyCliff = Resources.Load("ShareCrazyCliff") as Texture2D;
        ShareDangerousDojo = Resources.Load("ShareDangerousDojo") as Texture2D;
        ShareLadyLiberty = Resources.Load("ShareLadyLiberty") as Texture2D;
        SharePiranhaPond = Resources.Load("SharePiranhaPond") as Texture2D;
        ShareMegaMountain = Resources.Load("ShareMegaMountain") as Texture2D;
        ShareSmashingSumo = Resources.Load("ShareSmashingSumo") as Texture2D;
        ShareTreacherousTrain = Resources.Load("ShareTreacherousTrain") as Texture2D;
        ShareVenomousVolcano = Resources.Load("ShareVenomousVolcano") as Texture2D;
        ShareApp = Resources.Load("ShareApp") as Texture2D;

	}

    public static void init()
    {
    }
}
