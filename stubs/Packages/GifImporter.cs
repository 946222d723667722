// Stand-in for the GifImporter package: a GIF player component that holds its frames and the one it
// shows. It plays nothing by itself.
using System.Collections.Generic;
using UnityEngine;

namespace GifImporter
{
    /// <summary>
    /// Plays a GIF's frames while enabled.
    /// </summary>
    public class GifPlayer : MonoBehaviour
    {
        /// <summary>
        /// The GIF's frames, in order.
        /// </summary>
        public List<Sprite> frames = new List<Sprite>();

        /// <summary>
        /// The index in frames of the frame shown.
        /// </summary>
        public int currentFrame;

        /// <summary>
        /// Shows a frame picked at random; with no frames, nothing changes.
        /// </summary>
        public void ApplyRandomFrame()
        {
            if (frames != null && frames.Count > 0)
            {
                currentFrame = Random.Range(0, frames.Count);
            }
        }
    }
}
