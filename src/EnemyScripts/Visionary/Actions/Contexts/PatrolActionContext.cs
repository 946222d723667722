/*
 * Patrol route and progress: the waypoints, plus the index and walk-or-wait flag that PatrolAction
 * advances, and the saved position it walks back to on resume.
 */
using System;
using CommonAbstractions;
using UnityEngine;

namespace EnemyScripts.Visionary.Actions.Contexts
{
    [Serializable]
    public class PatrolActionContext : IVisionaryActionContext
    {
        public Transform[] Positions;

        [HideInInspector] public int CurrentPointIndex;
        [HideInInspector] public bool IsOnTheWay;

        public Vector3? WorldLocation; 
        
        public VisionaryActionExecutor Executor { get; set; }
    }
}
