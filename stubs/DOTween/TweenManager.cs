// Stand-in for DOTween's tween manager: keeps the live tweens and runs them once per frame on the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static readonly Action _update = () => Run(UpdateType.Normal);
        private static readonly Action _lateUpdate = () => Run(UpdateType.Late);
        private static int _lastFrame;

        /// <summary>Top-level tweens still alive (sequence content is driven by its sequence).</summary>
        internal static List<Tween> Tweens => _tweens;

        internal static void Add(Tween tween)
        {
            // EngineLoop.Reset (tests) clears its events and sets time back: hook again, drop the old tweens.
            if (Time.frameCount < _lastFrame)
            {
                _tweens.Clear();
            }
            _lastFrame = Time.frameCount;
            EngineLoop.Update -= _update;
            EngineLoop.Update += _update;
            EngineLoop.LateUpdate -= _lateUpdate;
            EngineLoop.LateUpdate += _lateUpdate;
            _tweens.Add(tween);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.active && tween.sequenceParent == null && ReferenceEquals(tween.target, target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        private static void Run(UpdateType updateType)
        {
            int count = _tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween tween = _tweens[i];
                if (!tween.active || !tween.playing || tween.sequenceParent != null || tween.updateType != updateType)
                {
                    continue;
                }
                try
                {
                    // Like the real library's safe mode: a tween whose target was destroyed is killed.
                    if (tween.target is UnityEngine.Object unityObject && unityObject == null)
                    {
                        tween.DoKill();
                        continue;
                    }
                    tween.Tick(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                    if (tween.active && tween.isComplete && tween.autoKill)
                    {
                        tween.DoKill();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.DoKill();
                }
            }
            _tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }
    }
}
