/*
 * Position and reason of a detected sound, plus the look-around progress that SoundDetectedAction
 * writes on pause and reads back on resume.
 */
using System;
using static AiSoundDetect.AIHearing;
using CommonAbstractions;
using UnityEngine;

namespace EnemyScripts.Visionary.Actions.Contexts
{
    [Serializable]
    public class SoundDetectedActionContext : IVisionaryActionContext
    {
        public Vector3 SoundSourcePosition;
        public AiHearingReasonType DetectionReason;
        
        public bool LookAroundStarted;
        public float ElapsedLookAroundTime;
        public float ElapsedRotation;

        public VisionaryActionExecutor Executor { get; set; }
    }
}
