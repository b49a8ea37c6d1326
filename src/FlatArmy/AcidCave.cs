/*
 * Runs an acid-rain hazard level driven by a floor button. OnButtonPushed, hooked to the button's
 * collision event in Awake, keeps the list of players standing on the button. Each Service call
 * prunes that list, then charges buttonDuration while anyone stands on the button and drains it
 * otherwise, clamped to 0–3 seconds. When the charge reaches 3, rain, alarms and a looping sound
 * start, and while the rain is active players inside the damage zone lose health about once a
 * second. When the charge drains back to 0, all of it stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class AcidCave : Level
    {
        public ButtonBehaviour button;
        public Animation[] alarms;
        public Voidzone damageZone;
        public ParticleSystem[] rain;
        public Renderer greenBG;
        public Renderer greenProgress;
        public AudioClip buzzer;
        private AudioClip pushSound;
        private AudioSource rainSound;
        private AudioSource progressSound;
        //число игроков на кнопке
        private List<BasePlayer> playersOnButton = new List<BasePlayer>();
        private bool isButtonPressed
        {
            get { return playersOnButton.Count > 0; }
        }

        /// <summary>
        /// Last pressed state Service has seen, so the push or pull animation plays only when that
        /// state changes.
        /// </summary>
        private bool prewStatus = false;
        /// <summary>
        /// Starts at 0 so the first damage tick lands on the first rain frame; each tick then
        /// subtracts 1, which spaces later ticks one second apart.
        /// </summary>
        private float damageTime = 0;

        /// <summary>
        /// Charge in seconds, kept between 0 and 3 by Service; a value of 3 starts the rain.
        /// </summary>
        private float buttonDuration = 0;

        private bool buttonPushed = false;
        /// <summary>
        /// Set when the charge reaches 3 and cleared only when it drains back to 0, so the buzzer
        /// and alarms fire once per cycle.
        /// </summary>
        private bool activeRain;

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position + damageZone.center, damageZone.size);
        }

        public override void Awake()
        {
            base.Awake();
            button.onCollision += OnButtonPushed;

            // The alpha reset goes through sharedMaterial, so it reaches every renderer that
            // shares this material.
            var c = greenBG.sharedMaterial.GetColor("_color");
            c.a = 0;
            greenBG.sharedMaterial.SetColor("_color", c);

            foreach (var item in rain)
            {
                var em = item.emission;
                em.enabled = false;
            }

            pushSound = Loader.GetSound("pushbutton");

            // Two looping sources sit on the level object, one for rain and one for the pump;
            // Service starts them only when Options.SoundEffects is on.
            rainSound = gameObject.AddComponent<AudioSource>();
            rainSound.clip = Loader.GetSound("acidrain");
            rainSound.volume = 0.8f;

            progressSound = gameObject.AddComponent<AudioSource>();
            progressSound.clip = Loader.GetSound("acid_pump");
            progressSound.volume = 0.5f;

            rainSound.loop = progressSound.loop = true;
        }


        public override void Service()
        {

            base.Service();

            // Drops destroyed or dead players, so a player who dies on the button no longer holds
            // it down.
            playersOnButton = playersOnButton.Where(o => o != null && o.Alive).ToList();

            if (prewStatus != isButtonPressed)
            {
                prewStatus = isButtonPressed;
                button.animaButton.Play(prewStatus ? "push" : "pull");

                // The push sound plays only when the local player is among those on the button.
                if (playersOnButton.Contains(Main.Instance.PhotonClient.LocalPlayer))
                {
                    EffectManager.PlayWorldSoundClip(button.gameObject, pushSound, 0.7f);
                }
            }

            if (isButtonPressed)
            {
                buttonDuration += Time.deltaTime;
                // The pump sound plays only while charging; once the charge is full it is stopped
                // below.
                if(buttonDuration < 3.0f)
                {
                    if(!progressSound.isPlaying && Options.SoundEffects)
                    {
                        progressSound.Play();
                    }
                }
            }
            else
            {
                buttonDuration -= Time.deltaTime;
                if (progressSound.isPlaying)
                {
                    progressSound.Stop();
                }
            }

            // At either end Clamp returns exactly 0 or 3, which the equality checks below rely on.
            buttonDuration = Mathf.Clamp(buttonDuration, 0, 3);

            // The bar phase falls from 1 to 0 as the charge rises; for example, 1.5 seconds gives
            // 1 - 1.5 / 3 = 0.5.
            greenProgress.sharedMaterial.SetFloat("_phase", 1 - buttonDuration / 3);

            if (buttonDuration == 3)
            {

                if (progressSound.isPlaying)
                {
                    progressSound.Stop();
                }

                // Only the first full-charge frame of a cycle plays the buzzer and the alarm
                // animations.
                if (!activeRain)
                {
                    activeRain = true;
                    EffectManager.PlayWorldSoundClip(button.gameObject, buzzer, 0.5f);

                    foreach (var alarm in alarms)
                    {
                        alarm.Play("push");
                    }

                }

                // Emission is re-enabled on every full-charge frame, not only on the first one.
                foreach (var item in rain)
                {
                    var em = item.emission;
                    em.enabled = true;
                }

                if (!rainSound.isPlaying && Options.SoundEffects)
                {
                    rainSound.Play();
                }
            }

            // Rain keeps falling while the charge drains from 3 and stops only when it reaches 0.
            if (buttonDuration == 0 && activeRain)
            {
                activeRain = false;

                foreach (var item in rain)
                {
                    var em = item.emission;
                    em.enabled = false;
                }

                foreach (var alarm in alarms)
                {
                    alarm.Play("pull");
                }
                if (rainSound.isPlaying)
                {
                    rainSound.Stop();
                }
            }

            if (activeRain)
            {

                damageTime += Time.deltaTime;
                // Example: on the first rain frame 0 + 0.016 > 0, so a tick fires and leaves about
                // -0.98; the next tick comes roughly one second later.
                if (damageTime > 0)
                {
                    damageTime -= 1;

                    foreach (var player in Main.Instance.PhotonClient.Players)
                    {
                        if (IsInVoidzone(player.Position))
                        {
                            // Each tick deals 0.1 Accident damage, credited to the first player on
                            // the button, or to null if nobody is on it.
                            player.TakeDamage(playersOnButton.FirstOrDefault(), Vector3.zero, 0.1f, DamageTypeEnum.Accident);
                        }
                    }
                }

            }

            {
                var c = greenBG.sharedMaterial.GetColor("_color");
                // Eases the tint alpha toward 0.3 during rain and toward 0 otherwise, closing
                // about 3 × deltaTime of the gap per call.
                c.a = Mathf.Lerp(c.a, activeRain ? 0.3f : 0, Time.deltaTime * 3);
                greenBG.sharedMaterial.SetColor("_color", c);
            }
        }

        /// <summary>
        /// Axis-aligned check on x and y only, around the zone's center placed from the level's
        /// position as the gizmo draws it; z is ignored and edges count as inside.
        /// </summary>
        public bool IsInVoidzone(Vector3 position)
        {
            var diff = position - (transform.position + damageZone.center);
            return Mathf.Abs(diff.x) <= damageZone.size.x * 0.5f && Mathf.Abs(diff.y) <= damageZone.size.y * 0.5f;
        }

        /// <summary>
        /// A true status adds the avatar's player through Helper.AddNewOnly and a false status
        /// removes it; objects off the Player layer or without an AvatarBase are ignored.
        /// </summary>
        private void OnButtonPushed(bool status, GameObject obj)
        {

            if (Helper.IsOnLayer(obj, LayerEnum.Player))
            {
                var avatar = obj.GetComponent<AvatarBase>();
                if(avatar == null)
                {
                    return;
                }

                if (status)
                {
                    Helper.AddNewOnly(playersOnButton, avatar.Player);
                }
                else
                {
                    playersOnButton.Remove(avatar.Player);
                }
            }
        }
    }


}
