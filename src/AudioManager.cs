/*
 * Plays one of four sound effects through one AudioSource while the "Audio" preference is on (the
 * default), and shows the first child only when it is on.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField] AudioClip audioGetItem, audioSpeedUp, audioHit, audioBoom;
    [SerializeField] AudioSource source;

    void Awake()
    {
        transform.GetChild(0).gameObject.SetActive(PlayerPrefs.GetInt("Audio", 1) == 1);
    }

    void Update()
    {
        
    }
    public void PlayAudio(int type)
    {
        // The preference is read on every call, so a change takes effect at once; codes 0 to 3 map
        // to get-item, hit, speed-up and boom, and any other code plays nothing.
        if(PlayerPrefs.GetInt("Audio", 1) == 1){
            switch(type){
            case 0:
                source.PlayOneShot(audioGetItem);
                break;
            case 1:
                source.PlayOneShot(audioHit);
                break;
            case 2:
                source.PlayOneShot(audioSpeedUp);
                break;
            case 3:
                source.PlayOneShot(audioBoom);
                break;
            }
        }
    }
}
