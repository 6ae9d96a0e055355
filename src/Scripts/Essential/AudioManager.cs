using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	//Essential variables as public static to be accessable from any where
    public static AudioManager Instance;

    private AudioSource audioSource;

	//Public clips that will appear in the inspector as a list
    public AudioClip[] Clips;

	//Private variables
    //Clips ides obtainde from the sound manager
    private Dictionary<string, int> clipIds;

	//Android object
    AndroidJavaClass UnityActivityClass;
    AndroidJavaObject ActivityObj;
	//Custom sound manager
    AndroidJavaObject SoundObj;

    #region Callbacks
    void Awake() //Callback executed when the instance is created
    {
        Instance = this;

        clipIds = new Dictionary<string, int>();

        UnityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        ActivityObj = UnityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
        // The AudioCenter is built with the current Unity activity through the Java bridge, so
        // this only runs on Android.
        SoundObj = new AndroidJavaObject("com.catsknead.androidsoundfix.AudioCenter", 5, ActivityObj);
        //loop through the audio clips array and pass it to soundmanager which will load it to the sound pool
        //store the returned key and with the audio clip name in the dictionary
        for (int i = 0; i < Clips.Length; i++)
        {
            // The asset path comes from the clip name, so each clip needs a matching .wav under
            // Resources/Audio. The returned id is the key later passed to playSound.
            int id = SoundObj.Call<int>("loadSound", "Resources/Audio/" + Clips[i].name + ".wav");
            // Dictionary.Add throws on a duplicate key, so two clips with the same name stop
            // Awake.
            clipIds.Add(Clips[i].name, id);
        }
    }
    #endregion
    #region Public Voids
    /// <summary>
    /// Play the audio clip by name
    /// </summary>
    /// <param name="name"></param>
    public void Play(string name)
    {
        Play(name, 1);
    }
    /// <summary>
    /// Play the audio clip by name with custom volume
    /// </summary>
    /// <param name="name"></param>
    /// <param name="volume"></param>
    public void Play(string name, float volume)
    {
        // Unknown names are ignored without any error.
        if (clipIds.ContainsKey(name))
            SoundObj.Call("playSound", clipIds[name], volume);
    }
    #endregion
}
