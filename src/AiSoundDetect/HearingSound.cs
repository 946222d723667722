/*
 * An asset pairing a clip with a loudness, which is checked against the hearing curve, and a
 * chance of being heard at all.
 */
using UnityEngine;

namespace AiSoundDetect
{
    [CreateAssetMenu(fileName = "HearingSound", menuName = "Fetidity/HearingSound")]
    public class HearingSound : ScriptableObject
    {
        public AudioClip clip;

        [Min(0)]
        public float soundLevel = 5;
        
        [Range(0f, 1f)]
        public float hearChance = 1f;
    }
}
