// Stand-in for DOTween's Tween, Tweener and callback delegates: the timing core shared by tweeners and sequences.

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        public float timeScale = 1f;
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public TweenCallback onUpdate;
        internal TweenCallback<int> onWaypointChange;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal UnityEngine.AnimationCurve easeCurve;
        internal bool isRelative;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal UpdateType updateType;
        internal object target;
        internal Sequence sequenceParent;

        internal bool active = true;
        internal bool playing = true;
        internal bool startupDone;
        internal bool isComplete;
        internal float elapsedDelay;
        internal float elapsed;

        /// <summary>Raised once, when the tween completes all its loops or is killed (awaiters hook here).</summary>
        internal event TweenCallback Finished;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        /// <summary>Time position with loops included, delay excluded.</summary>
        public float fullPosition => elapsed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Captures start values (tweeners) or locks the content (sequences) when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Applies the state at the given position inside the given loop.</summary>
        internal abstract void ApplyAt(int loop, float position);

        /// <summary>Called between loops of a Restart loop (sequences rewind their content).</summary>
        internal virtual void OnLoopRestart()
        {
        }

        /// <summary>Puts the tween back to its start without callbacks.</summary>
        internal virtual void ResetToStart()
        {
            if (startupDone)
            {
                ApplyAt(0, 0f);
            }
            elapsed = 0f;
            isComplete = false;
        }

        /// <summary>One frame for a top-level tween.</summary>
        internal void Tick(float deltaTime)
        {
            deltaTime *= timeScale;
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
            }
            EnsureStartup();
            Goto(elapsed + deltaTime);
        }

        internal void EnsureStartup()
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
        }

        /// <summary>Moves to a position (loops included), applying values and raising the callbacks crossed.</summary>
        internal void Goto(float position)
        {
            float full = FullDuration;
            if (position > full)
            {
                position = full;
            }
            if (position < 0f)
            {
                position = 0f;
            }
            if (duration <= 0f)
            {
                elapsed = 0f;
                ApplyAt(0, 0f);
                onUpdate?.Invoke();
                Finish();
                return;
            }
            int previousLoop = LoopOf(elapsed);
            int loop = LoopOf(position);
            elapsed = position;
            for (int l = previousLoop; l < loop; l++)
            {
                ApplyAt(l, duration);
                if (loopType == LoopType.Restart)
                {
                    OnLoopRestart();
                }
            }
            if (position < full)
            {
                isComplete = false;
            }
            ApplyAt(loop, position - loop * duration);
            onUpdate?.Invoke();
            if (position >= full)
            {
                Finish();
            }
        }

        private int LoopOf(float position)
        {
            int loop = (int)(position / duration);
            return loops > 0 && loop >= loops ? loops - 1 : loop;
        }

        private void Finish()
        {
            if (isComplete)
            {
                return;
            }
            isComplete = true;
            if (sequenceParent == null)
            {
                playing = false;
            }
            onComplete?.Invoke();
            RaiseFinished();
        }

        internal void RaiseFinished()
        {
            TweenCallback finished = Finished;
            Finished = null;
            finished?.Invoke();
        }

        internal void DoComplete()
        {
            if (!active || sequenceParent != null || loops < 0)
            {
                return;
            }
            elapsedDelay = delay;
            EnsureStartup();
            Goto(FullDuration);
            if (autoKill)
            {
                DoKill();
            }
        }

        internal virtual void DoKill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            playing = false;
            onKill?.Invoke();
            RaiseFinished();
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            ResetToStart();
            if (includeDelay)
            {
                elapsedDelay = 0f;
            }
            playing = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void Evaluate(float easedTime);

        internal abstract void ApplyFrom(bool relative);

        internal override void ApplyAt(int loop, float position)
        {
            float time = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                time = 1f - time;
            }
            Evaluate(Easing.Evaluate(this, time));
        }
    }
}
