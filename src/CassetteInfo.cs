/*
 * Asset that holds a cassette's recording and subtitle text as read-only properties; the TV plays
 * RecordingClip when this cassette is inserted.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Cassette", menuName = "Pickups/Cassette")]
public class CassetteInfo : ScriptableObject
{
    [SerializeField] private AudioClip recordingClip;
    [SerializeField] private string subtitleText;
    
    public AudioClip RecordingClip => recordingClip;
    public string SubtitleText => subtitleText;
}
