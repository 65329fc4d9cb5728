/*
 * Serializable data with three addressable audio clip references, integer page, label and text box
 * ids, and a start and end character index; it has no behaviour.
 */
using CYDAVIK.AddressableLoadingFramework;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.TemplatesBookPlayer
{
    [System.Serializable]
    public class DetailWAF
    {
        public AssetReferenceT<UnityEngine.AudioClip> WAFAudioClip;
        public AssetReferenceT<UnityEngine.AudioClip> AnswerContextAudioClip;
        public AssetReferenceT<UnityEngine.AudioClip> AnswerAudioClip;
        public int PageId;
        public int LabelId;
        public int TextBoxId;
        public int StartCharacterIndex;
        public int EndCharacterIndex;
    }
}
