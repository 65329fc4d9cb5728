using UnityEngine;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="PointerWebFormLinkerData"/> class holds data about the Pointer Features, including key, position, and rotation.
    /// </summary>
    public class PointerWebFormLinkerData : WebFormLinkerData
    {
        /// <summary>
        /// The <see cref="Rotation"/> property represents the Pointer Feature's rotation.
        /// </summary>
        [JsonProperty("Rotation")]
        public float Rotation { get; private set; }

        /// <summary>
        /// The <see cref="Position"/> property represents the Pointer Feature's position.
        /// </summary>
        [JsonProperty("Position")]
        public Vector2 Position { get; private set; } = Vector2.zero;
    }
}
