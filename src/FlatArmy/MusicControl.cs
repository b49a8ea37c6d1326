/*
 * Plays one clip as flat 2D music and follows the music option by polling it each FixedUpdate,
 * starting or stopping playback.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class MusicControl : MonoBehaviour
    {
        [SerializeField]
        private AudioClip audioClip;
        [SerializeField]
        private float volume = 1;
    
        int currentIndex = 0;
        AudioSource source;
    
        void Awake()
        {
            // Without a clip the component disables itself, so FixedUpdate never uses the unset
            // source.
            if (audioClip == null)
            {
                Debug.LogError("[MusicControl] clip is empty");
                enabled = false;
                return;
            }
    
            source = gameObject.AddComponent<AudioSource>();
            source.spatialBlend = 0;
            source.volume = volume;
            source.enabled = true;
            source.clip = audioClip;
    
    
        }
    
        void FixedUpdate()
        {
            // The source's loop flag is not set here, but while music is on, a clip that ends is
            // played again on the next fixed step.
            if (Options.SoundMusic && !source.isPlaying)
            {
                source.Play();
            }
            else if (!Options.SoundMusic && source.isPlaying)
            {
                source.Stop();
            }
        }
    }
}
