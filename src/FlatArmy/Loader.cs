using UnityEngine;

namespace DalriVex.FlatArmy
{
    public static class Loader
    {
        public static AudioClip GetSound(string name)
        {
            return Resources.Load<AudioClip>("Sounds/" + name);
        }
    }

    /// <summary>
    /// A decal that stays for its lifetime in seconds.
    /// </summary>
    public class ProjectorBehaviour : MonoBehaviour
    {
        public float lifetime = 3f;
    }
}
