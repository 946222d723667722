using UnityEngine;

namespace Host
{
    /// <summary>
    /// The TV's and the locker's assets: the screen materials, the tape by the TV with its
    /// recording and subtitle, and the dial sounds.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>The TV body's material (slot 0 of the TV's renderer).</summary>
        public static readonly Material TvBodyMaterial = MakeMaterial("TvBody");

        /// <summary>The screen while nothing plays.</summary>
        public static readonly Material TvScreenOffMaterial = MakeMaterial("TvScreenOff");

        /// <summary>The screen while a tape plays.</summary>
        public static readonly Material TvScreenOnMaterial = MakeMaterial("TvScreenOn");

        /// <summary>The recording on the tape by the TV: five seconds.</summary>
        public static readonly AudioClip TvTapeRecording = Art.Clip("TvTapeRecording", 5f);

        /// <summary>What the recording says.</summary>
        public const string TvTapeSubtitle = "Если вы это слышите, код от шкафчика записан на двери.";

        /// <summary>The cassette of the tape by the TV.</summary>
        public static readonly CassetteInfo TvTapeCassette = MakeCassette("TvTapeCassette", TvTapeRecording, TvTapeSubtitle);

        /// <summary>The tape lying by the TV.</summary>
        public static readonly PickupInfo TvTapeInfo = Make.PickupInfo("TvTape", PickupType.Tape, cassette: TvTapeCassette);

        /// <summary>A dial turning one stand.</summary>
        public static readonly AudioClip DialTurnClip = Art.Clip("DialTurn", 0.3f);

        /// <summary>A dial landing on the code's digit.</summary>
        public static readonly AudioClip DialGoodClip = Art.Clip("DialGood", 0.5f);

        private static Material MakeMaterial(string name)
        {
            return new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = name };
        }

        private static CassetteInfo MakeCassette(string name, AudioClip recording, string subtitle)
        {
            var cassette = ScriptableObject.CreateInstance<CassetteInfo>();
            cassette.name = name;
            Level.Set(cassette, "recordingClip", recording);
            Level.Set(cassette, "subtitleText", subtitle);
            return cassette;
        }
    }
}
