/*
 * Holds one AudioSource and four clips. Each Play method sets its clip on the source and starts
 * it, so a new sound cuts off the one already playing.
 */
using UnityEngine;

/// <summary>
/// Plays the round's and the shop's sounds through one source.
/// </summary>
public class AudioController : MonoBehaviour
{
    [SerializeField] AudioSource source;
    [SerializeField] AudioClip gotOrder;
    [SerializeField] AudioClip confirmOrder;
    [SerializeField] AudioClip buyCar;
    [SerializeField] AudioClip notEnoughMoney;

    private static AudioController instance;

    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                // Found once and then cached. While no AudioController exists, each call searches
                // again and gives null.
                instance = FindObjectOfType<AudioController>();
            }
            return instance;
        }
    }

    public void PlayGotOrder() { Play(gotOrder); }
    public void PlayConfirmOrder() { Play(confirmOrder); }
    public void PlayBuyCar() { Play(buyCar); }
    public void PlayNotEnougthMoney() { Play(notEnoughMoney); }

    void Play(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }
}
