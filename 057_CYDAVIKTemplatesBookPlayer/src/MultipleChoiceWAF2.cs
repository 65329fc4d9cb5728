/*
 * Serializable data for the multiple-choice WAF2 walkthrough: three audio clip references, the
 * page, label and text box ids, and a character range.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.TemplatesBookPlayer
{
    [Serializable]
    public class MultipleChoiceWAF2
    {
        public AssetReferenceT<AudioClip> AnswerLocationAudioClip;
        public AssetReferenceT<AudioClip> AnswerContextAudioClip;
        public AssetReferenceT<AudioClip> AnswerAudioClip;
        public int PageId;
        public int LabelId;
        public int TextBoxId;
        public int StartCharacterIndex;
        public int EndCharacterIndex;
    }
}
