/*
 * Alert target, plus a completion flag kept in the context so that an alert which has already
 * finished is not replayed when resumed.
 */
using System;
using CommonAbstractions;
using UnityEngine;

namespace EnemyScripts.Visionary.Actions.Contexts
{
    [Serializable]
    public class VisionaryAlertActionContext : IVisionaryActionContext
    {
        public GameObject Player;
        public VisionaryPlayerDetection VisionaryPlayerDetection;
        public bool IsDone { get; set; }
        
        public VisionaryActionExecutor Executor { get; set; }
    }
}
