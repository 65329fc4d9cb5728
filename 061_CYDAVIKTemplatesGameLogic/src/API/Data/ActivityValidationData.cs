using System.Collections.Generic;

namespace CYDAVIK.TemplatesGameLogic.API.Data
{
    /// <summary>
    /// Asset keys a round or widget needs, collected so they can be checked before play.
    /// </summary>
    public class ActivityValidationData
    {
        public List<string> AudioClips { get; } = new List<string>();
        public List<string> Textures { get; } = new List<string>();

        public void AddAudioClip(string addressableKey) => AudioClips.Add(addressableKey);

        public void AddTexture(string addressableKey) => Textures.Add(addressableKey);
    }
}
