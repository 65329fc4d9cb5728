/*
 * Serializable data for one sub-question: a flag, question text and audio, its
 * TopicAndRetellOption answers and the Image they are dropped on; TopicSubQuestion adds two clip
 * references.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    [Serializable]
    public class SubQuestion
    {
        public bool IsTopic;
        public string QuestionText;
        public AssetReferenceT<AudioClip> QuestionAudioClip;
        public List<TopicAndRetellOption> AnswerOptions;
        public Image AnswerDropZone;
    }
    
    [Serializable]
    public class TopicSubQuestion : SubQuestion
    {
        public AssetReferenceT<AudioClip> WAF2MostlyAboutAudioClip;
        public AssetReferenceT<AudioClip> WAF2AnswerAudioClip;
    }
}
