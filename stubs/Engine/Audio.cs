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
                sampleRate = Math.Max(1, frequency)
            };
        }

        /// <summary>The length in seconds.</summary>
        public float length => (float)sampleCount / sampleRate;
    }

    /// <summary>Plays clips: Play for its clip, PlayOneShot for extra sounds on top.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip sourceClip;

        [SerializeField]
        private float sourcePitch = 1f;

        [SerializeField]
        private bool sourcePlayOnAwake = true;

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

        /// <summary>Kept only: the stand-in does not start sources by itself.</summary>
        public bool playOnAwake
        {
            get => sourcePlayOnAwake;
            set => sourcePlayOnAwake = value;
        }

        /// <summary>True from Play or PlayOneShot until the clip's length has passed (not while paused).</summary>
        public bool isPlaying => isActiveAndEnabled && ((playing && !paused) || oneShotsLeft.Count > 0);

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

        /// <summary>Stops the clip and the one-shots.</summary>
        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
            oneShotsLeft.Clear();
        }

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
                    playing = false;
                    position = 0f;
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
