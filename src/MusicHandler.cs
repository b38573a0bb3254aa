/*
 * Keeps one music object alive across scene loads and plays the click sound through its first
 * child's AudioSource.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicHandler : MonoBehaviour
{
    public static MusicHandler Instance
    {
        get;
        set;
    }

    public void Awake()
    {

        DontDestroyOnLoad(this);

        // A copy made when a scene reloads finds the earlier object and removes itself.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
            Instance = this;
        }

    }
    public AudioClip click;
    public void Click()
    {
        transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(click);
    }
}
