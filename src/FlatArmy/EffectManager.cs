/*
 * Static helpers for hit effects and one-shot sounds. The hit spawners load a default prefab from
 * Resources when none is given, then take an instance from EffectPool, which activates it and
 * schedules its auto-disable. Every sound helper ends in PlaySoundClipFullOptions, which plays a
 * one-shot on the target object's AudioSource. UI variants play on the main camera and world
 * variants are spatial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class EffectManager
    {
        private static Dictionary<string, UnityEngine.Object[]> resources;
        private static Material invulnerableMaterial;



        public static void SpawnFleshHit(Vector2 position, Vector2 normal, GameObject prefab = null)
        {
            // With blood turned off, the no_blood prefab replaces even a prefab the caller
            // supplied.
            if (Options.IsBloodEnabled)
            {
                if (prefab == null)
                {
                    prefab = Resources.Load("Effects/_default_hit/meat") as GameObject;
                }
            }
            else
            {
                prefab = Resources.Load("Effects/_default_hit/no_blood") as GameObject;
            }

            // A zero normal gives LookRotation no direction, so straight up is used instead.
            if (normal == Vector2.zero)
            {
                normal = Vector2.up;
            }

            var instance = EffectPool.Instance.GetFreeInstance(prefab);

            // Hit effects are placed at z = 1 whatever the caller's depth.
            instance.transform.position = new Vector3(position.x, position.y, 1);
            instance.transform.rotation = Quaternion.LookRotation(normal);
            instance.SetActive(true);
        }

        public static void SpawnWallHit(Vector2 position, Vector3 normal, GameObject prefab = null)
        {
            if (prefab == null)
            {
                prefab = Resources.Load("Effects/_default_hit/level") as GameObject;
            }

            var instance = EffectPool.Instance.GetFreeInstance(prefab);

            instance.transform.position = new Vector3(position.x, position.y, 1);
            instance.transform.rotation = Quaternion.LookRotation(normal);

        }

        public static void SpawnRicochet(Vector3 position, GameObject prefab = null)
        {
            if (prefab == null)
            {
                prefab = Resources.Load("Effects/_default_hit/ricochet") as GameObject;
            }

            var instance = EffectPool.Instance.GetFreeInstance(prefab);

            instance.transform.position = position;
            instance.transform.rotation = Quaternion.identity;

        }



        public static void PlayUISoundByName(string clipName, float volume, float pitch)
        {
            // This is the only overload that passes pitch through unchanged.
            PlaySoundClipFullOptions(Camera.main.gameObject, Loader.GetSound(clipName), false, volume, pitch);
        }
        public static void PlayUISoundByName(string clipName, float volume = 1)
        {
            PlaySoundClip(Camera.main.gameObject, Loader.GetSound(clipName), false, volume);
        }

        public static void PlayUISoundClip(AudioClip clip, float volume = 1)
        {
            PlaySoundClip(Camera.main.gameObject, clip, false, volume);
        }

        public static void PlayWorldSoundByName(GameObject obj, string clipName, float volume = 1)
        {
            PlaySoundClip(obj, Loader.GetSound(clipName), true, volume);
        }

        public static void PlayWorldSoundClip(GameObject obj, AudioClip clip, float volume = 1, bool randomPitch = false)
        {
            PlaySoundClip(obj, clip, true, volume, randomPitch);
        }

        public static void PlaySoundClip(GameObject obj, AudioClip clip, bool is3D, float volume = 1, bool randomPitch = false)
        {
            // With randomPitch set, the pitch is drawn from 0.9 to 1.2; otherwise it is 1.
            PlaySoundClipFullOptions(obj, clip, is3D, volume, randomPitch ? UnityEngine.Random.Range(0.9f, 1.2f) : 1);
        }

        private static void PlaySoundClipFullOptions(GameObject obj, AudioClip clip, bool is3D, float volume, float pitch)
        {
            // Nothing plays while sound effects are off or the object is inactive in the
            // hierarchy.
            if (!Options.SoundEffects || !obj.activeInHierarchy)
            {
                return;
            }

            // An AudioSource already on the object is reused with its own rolloff settings; only a
            // newly added source gets linear rolloff between 5 and 20 units.
            var audioSource = obj.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = obj.AddComponent<AudioSource>();
                audioSource.rolloffMode = AudioRolloffMode.Linear;
                audioSource.minDistance = 5;
                audioSource.maxDistance = 20;
            }

            // World sounds use a spatial blend of 0.95, almost fully 3D; UI sounds use 0, which is
            // flat 2D.
            audioSource.spatialBlend = (is3D) ? 0.95f : 0;

            // Pitch and volume are written onto the object's source and stay there until the next
            // call changes them.
            audioSource.pitch = pitch;
            audioSource.volume = volume;
            audioSource.enabled = true;
            audioSource.PlayOneShot(clip);

        }

    }
}
