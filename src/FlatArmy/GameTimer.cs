/*
 * Shows the round clock and the final countdown from the current room. UpdateTime carries a 0.1
 * timer attribute for the TimersManager that Awake builds and Update services. It copies the room
 * value into secondsLeft and picks a display: mm:ss, a countdown with tick sounds, or blank. Over
 * the last 10 seconds, Update animates a pulsing copy of the counter, lowers the global listener
 * volume and raises the win music. Update also rebuilds the mm:ss string only when the whole
 * second changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


namespace DalriVex.FlatArmy
{
    // extends the BaseBindableBehaviour class to
    // show the timer based on the photon room setting

    public class GameTimer : BaseBindableBehaviour
    {
        public const string endgameCounterState = "endgame_counter_state";
        public Text counter;
        public Text counter2;
        public Text timer;
        public AudioClip tickSound;
        public AudioClip winSound;

        private AudioSource audioSource;
        private bool isCounterEnabled = false;
        /// <summary>
        /// Starts at 10, so the first countdown value of 9 differs from it and plays a tick.
        /// </summary>
        private int currentCounterValue;
        /// <summary>
        /// Time of the last counter change; the pulse runs for effectDuration after it.
        /// </summary>
        private float counterChangeTime;
        private float effectDuration = 0.3f;
        private float secondsLeft;

        private int secondsInt;
        protected TimersManager manager;
        private string timeLeftString;

        private void Awake()
        {
            manager = new TimersManager(this);
            currentCounterValue = 10;

            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.rolloffMode = AudioRolloffMode.Custom;
            audioSource.minDistance = 1000;
            audioSource.maxDistance = 2000;
            audioSource.playOnAwake = false;
            // The win music starts silent; Update raises its volume during the countdown.
            audioSource.volume = 0;
            audioSource.clip = winSound;
            audioSource.ignoreListenerVolume = true;

            // The Model flag stays false until the countdown starts.
            Model.Set(endgameCounterState, false);

            counter.text = string.Empty;
            counter2.text = string.Empty;
            timer.text = string.Empty;
        }

        private void Update()
        {
            manager.Service();
            if (secondsLeft > 0 && secondsLeft <= 10)
            {
                // p goes from 0 to 1 over 0.3 seconds after each change, while the copy grows from
                // the counter's scale to 3× and its alpha eases out.
                float p = Mathf.Clamp01((Time.time - counterChangeTime) / effectDuration);

                counter2.transform.localScale = Vector3.Lerp(counter.transform.localScale, Vector3.one * 3f, p);
                counter2.color = new Color(1, 1, 1, Easings.CubicEaseIn(1 - p));

                // Example: at 10 seconds left, volume is 1, the listener gets 0.7 and the source
                // 0.4; at 2 seconds, volume is 0.2, the listener gets 0 and the source 1.04.
                var volume = Mathf.Clamp01(secondsLeft / 10.0f);

                AudioListener.volume = Mathf.Clamp01(volume - 0.3f);

                volume = 1.2f - volume * 0.8f;

                audioSource.volume = volume;
            }

            // Rebuilds the string only when the integer part changes; for example, 125.7 gives
            // "02:05".
            if (secondsInt != (int)secondsLeft)
            {
                secondsInt = (int)secondsLeft;

                var t = TimeSpan.FromSeconds(secondsInt);
                timeLeftString = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
            }


        }
        [TimersManager.Timer(0.1f, false)]
        public void UpdateTime()
        {
            var room = Main.Instance.PhotonClient.CurrentRoom;
            if (room == null)
            {
                timer.text = string.Empty;
                counter.text = string.Empty;
                counter2.text = string.Empty;

                secondsLeft = 0;

                return;
            }

            // From here on, the room's ElapsedTime is treated as the seconds left.
            secondsLeft = room.ElapsedTime;

            var seconds = Mathf.FloorToInt(secondsLeft);
            
            // Past LevelDuration the display is blanked, and zeroing secondsLeft stops Update's
            // countdown effects.
            if (secondsLeft > Options.LevelDuration)
            {
                timer.text = string.Empty;
                counter.text = string.Empty;
                counter2.text = string.Empty;

                secondsLeft = 0;
            }
            else if (secondsLeft < 0)
            {
                counter.text = string.Empty;
                counter2.text = string.Empty;
                timer.text = string.Empty;

                // A negative value restores full listener volume.
                AudioListener.volume = 1;
            }
            else if (secondsLeft < 10)
            {
                // Runs once: it starts the win music if music is on, sets the Model flag and hides
                // the mm:ss text.
                if (!isCounterEnabled)
                {
                    isCounterEnabled = true;
                    if (Options.SoundMusic)
                    {
                        audioSource.Play();
                    }

                    Model.Set(endgameCounterState, true);
                    timer.text = string.Empty;
                }

                // One tick plays per whole-second change, using the floored seconds.
                if (currentCounterValue != seconds)
                {
                    currentCounterValue = seconds;

                    if (Options.SoundEffects)
                    {
                        audioSource.PlayOneShot(tickSound);
                    }

                    counterChangeTime = Time.time;
                    counter2.transform.localScale = counter.transform.localScale;

                }

                counter.text = seconds.ToString();
                counter2.text = seconds.ToString();

            }
            else
            {
                // timeLeftString is built in Update.
                timer.text = timeLeftString;
            }
        }
    }
}
