// Stand-in for the engine's audio (UnityEngine): clips of a set length and sources that "play" them.
// There is no speaker: each play prints one line to Engine.Output, and a source counts as playing until
// its clips' lengths have passed in game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sound asset: only its length matters (samples over frequency).</summary>
    public sealed class AudioClip : Object
    {
        private int sampleCount;
        private int channelCount = 1;
        private int sampleRate = 44100;

        private AudioClip()
        {
        }

        /// <summary>A silent clip of lengthSamples samples at the frequency (length = lengthSamples / frequency seconds).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                sampleCount = Math.Max(0, lengthSamples),
                channelCount = Math.Max(1, channels),
                sampleRate = Math.Max(1, frequency)
            };
        }

        /// <summary>The length in seconds.</summary>
        public float length => (float)sampleCount / sampleRate;

        /// <summary>The length in samples.</summary>
        public int samples => sampleCount;

        /// <summary>The number of channels.</summary>
        public int channels => channelCount;

        /// <summary>The sample rate in Hz.</summary>
        public int frequency => sampleRate;
    }

    /// <summary>Plays clips: Play for its clip, PlayOneShot for extra sounds on top.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip sourceClip;

        [SerializeField]
        private float sourceVolume = 1f;

        [SerializeField]
        private float sourcePitch = 1f;

        [SerializeField]
        private bool sourceLoop;

        [SerializeField]
        private float sourceSpatialBlend;

        [SerializeField]
        private bool sourcePlayOnAwake = true;

        [SerializeField]
        private bool sourceMute;

        [NonSerialized]
        private bool playing;

        [NonSerialized]
        private bool paused;

        [NonSerialized]
        private float position;

        [NonSerialized]
        private List<float> oneShotsLeft = new List<float>();

        [NonSerialized]
        private int lastTickFrame;

        /// <summary>The clip that Play plays.</summary>
        public AudioClip clip
        {
            get => sourceClip;
            set => sourceClip = value;
        }

        /// <summary>Volume, 0..1.</summary>
        public float volume
        {
            get => sourceVolume;
            set => sourceVolume = Mathf.Clamp01(value);
        }

        /// <summary>Playback speed; time runs this much faster.</summary>
        public float pitch
        {
            get => sourcePitch;
            set => sourcePitch = value;
        }

        /// <summary>Whether the clip starts over when it ends.</summary>
        public bool loop
        {
            get => sourceLoop;
            set => sourceLoop = value;
        }

        /// <summary>0 for 2D sound, 1 for 3D.</summary>
        public float spatialBlend
        {
            get => sourceSpatialBlend;
            set => sourceSpatialBlend = Mathf.Clamp01(value);
        }

        /// <summary>Kept only: the stand-in does not start sources by itself.</summary>
        public bool playOnAwake
        {
            get => sourcePlayOnAwake;
            set => sourcePlayOnAwake = value;
        }

        /// <summary>Whether the sound is muted (it still counts as playing).</summary>
        public bool mute
        {
            get => sourceMute;
            set => sourceMute = value;
        }

        /// <summary>True from Play or PlayOneShot until the clip's length has passed (not while paused).</summary>
        public bool isPlaying => isActiveAndEnabled && ((playing && !paused) || oneShotsLeft.Count > 0);

        /// <summary>The playback position in the clip, in seconds.</summary>
        public float time
        {
            get => position;
            set => position = sourceClip == null ? 0f : Mathf.Clamp(value, 0f, sourceClip.length);
        }

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            if (!CanPlay()) return;
            if (sourceClip == null) return;
            playing = true;
            paused = false;
            position = 0f;
            Announce(sourceClip);
        }

        /// <summary>Plays the clip after the delay (the delay is ignored: it plays at once).</summary>
        public void Play(ulong delay) => Play();

        /// <summary>Stops the clip and the one-shots.</summary>
        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
            oneShotsLeft.Clear();
        }

        /// <summary>Pauses the clip.</summary>
        public void Pause()
        {
            if (playing) paused = true;
        }

        /// <summary>Resumes a paused clip.</summary>
        public void UnPause() => paused = false;

        /// <summary>Plays the clip once on top of anything playing.</summary>
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>Plays the clip once on top of anything playing, at a volume scale.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            oneShotsLeft.Add(clip.length);
            Announce(clip);
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private void Announce(AudioClip played)
        {
            lastTickFrame = Engine.FrameCount;
            Engine.Output.WriteLine($"[audio] {gameObject.name} plays {played.name}");
        }

        /// <summary>Advances the clip and the one-shots by the frame's time; a source that missed frames (disabled) has stopped.</summary>
        internal override void EngineTick(float deltaTime)
        {
            if (lastTickFrame < Engine.FrameCount - 1) Stop();
            lastTickFrame = Engine.FrameCount;
            var step = deltaTime * Mathf.Abs(sourcePitch);
            if (playing && !paused)
            {
                var length = sourceClip == null ? 0f : sourceClip.length;
                position += step;
                if (position >= length - 1e-5f)
                {
                    if (sourceLoop && length > 0f)
                    {
                        position %= length;
                    }
                    else
                    {
                        playing = false;
                        position = 0f;
                    }
                }
            }
            for (var i = oneShotsLeft.Count - 1; i >= 0; i--)
            {
                oneShotsLeft[i] -= step;
                if (oneShotsLeft[i] <= 1e-5f) oneShotsLeft.RemoveAt(i);
            }
        }
    }
}
