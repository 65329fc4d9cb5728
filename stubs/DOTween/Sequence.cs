// Stand-in for DOTween's Sequence: a timeline of nested tweens and callbacks played as one tween.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastPosition = -1f;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        /// <summary>Content can only be added before the sequence first plays.</summary>
        private bool Locked => startupDone || !active || sequenceParent != null;

        internal void AddTween(float at, Tween tween)
        {
            // Refused tweens are dropped silently in this stub, while DOTween also logs a warning
            // when a tween cannot be added to a Sequence.
            if (Locked || tween == null || !tween.active || tween.sequenceParent != null || tween.startupDone)
            {
                return;
            }
            tween.sequenceParent = this;
            tween.autoKill = false;
            tween.playing = true;
            if (tween.loops < 0)
            {
                tween.loops = 1;
            }
            at += tween.delay;
            tween.delay = 0f;
            _items.Add(new Item { At = at, Tween = tween });
            if (at + tween.FullDuration > duration)
            {
                duration = at + tween.FullDuration;
            }
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            if (!Locked)
            {
                _items.Add(new Item { At = at, Callback = callback });
            }
        }

        internal void AddInterval(float interval)
        {
            if (!Locked)
            {
                duration += interval;
            }
        }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(int loop, float position)
        {
            float p = duration > 0f ? Easing.Evaluate(this, position / duration) * duration : 0f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = duration - p;
            }
            float last = _lastPosition;
            _lastPosition = p;
            bool forward = p >= last;
            for (int n = 0; n < _items.Count && active; n++)
            {
                Item item = _items[forward ? n : _items.Count - 1 - n];
                if (item.Callback != null)
                {
                    if (forward && last < item.At && item.At <= p)
                    {
                        item.Callback();
                    }
                    continue;
                }
                Tween tween = item.Tween;
                if (p < item.At && !tween.startupDone)
                {
                    continue;
                }
                float local = System.Math.Min(System.Math.Max(p - item.At, 0f), tween.FullDuration);
                if (!tween.startupDone || local != tween.elapsed)
                {
                    tween.EnsureStartup();
                    tween.Goto(local);
                }
            }
        }

        internal override void OnLoopRestart()
        {
            for (int n = _items.Count - 1; n >= 0; n--)
            {
                Tween tween = _items[n].Tween;
                if (tween != null && tween.startupDone)
                {
                    tween.ResetToStart();
                }
            }
            _lastPosition = -1f;
        }

        internal override void ResetToStart()
        {
            OnLoopRestart();
            elapsed = 0f;
            isComplete = false;
        }

        internal override void DoKill()
        {
            if (!active)
            {
                return;
            }
            base.DoKill();
            foreach (Item item in _items)
            {
                item.Tween?.DoKill();
            }
        }
    }
}
