using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Serializable data for an embedded multiple choice answer: its audio asset references
    /// and the range of text to highlight.
    /// </summary>
    [System.Serializable]
    public class EmbeddedMultipleChoiceWAF2
    {
        public AssetReferenceT<AudioClip> AnswerLocationAudioPath;
        public AssetReferenceT<AudioClip> AnswerContextAudioPath;
        public AssetReferenceT<AudioClip> AnswerAudioClip;

        public int LabelId;
        
        public int TextBoxId;
        
        /// <summary>
        /// First character to highlight.
        /// </summary>
        public int StartCharacterIndex;
        
        /// <summary>
        /// Last character to highlight.
        /// </summary>
        public int EndCharacterIndex;

    }
}
