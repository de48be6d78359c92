// Stand-in for DOTween's core (DG.Tweening): tweens, sequences and their runner, ticked once a frame by the engine stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    /// <summary>
    /// Only four eases exist here, while DOTween has a much longer list; the OutQuad default given
    /// to tweens matches DOTween's default ease.
    /// </summary>
    public enum Ease { Linear, InSine, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }

    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public class Tween
    {
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, playing = true, active = true, fresh = true, started, completed;
        internal int lastLoop;
        internal UnityEngine.Object target;
        internal Sequence parent;
        internal float start; // place inside the parent sequence
        internal TweenCallback onComplete, onUpdate, onKill, onStepComplete;

        internal Tween() { TweenRunner.tweens.Add(this); }

        internal float Full { get { return delay + (loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1)); } }
        internal bool TargetGone { get { return target is object && target == null; } }

        internal virtual void Startup() { }
        internal virtual void Render(float pos, bool callbacks) { }

        // Puts the tween at time t (delay included); true when it reaches its end just now.
        internal bool Goto(float t, bool callbacks)
        {
            elapsed = t;
            if (TargetGone) return false;
            if (t < delay)
            {
                if (started) { lastLoop = 0; RenderLoop(0, 0, false); }
                completed = false;
                return false;
            }
            if (!started) { started = true; Startup(); }
            float tt = t - delay;
            int n = loops < 0 ? int.MaxValue : Math.Max(loops, 1);
            bool done = loops >= 0 && tt >= duration * n;
            int loop = done ? n - 1 : duration > 0 ? (int)(tt / duration) : 0;
            float pos = done ? duration : tt - loop * duration;
            if (loop > lastLoop)
            {
                RenderLoop(lastLoop, duration, callbacks);
                if (loopType == LoopType.Restart) RenderLoop(loop, 0, false);
            }
            if (callbacks && onStepComplete != null) for (int i = lastLoop; i < loop; i++) onStepComplete();
            lastLoop = loop;
            RenderLoop(loop, pos, callbacks);
            if (!done) { completed = false; return false; }
            if (completed) return false;
            if (callbacks && onStepComplete != null) onStepComplete();
            return completed = true;
        }

        void RenderLoop(int loop, float pos, bool callbacks)
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(back ? duration - pos : pos, callbacks && !back);
        }

        internal void Advance(float dt)
        {
            bool done = Goto(elapsed + dt, true);
            if (onUpdate != null) onUpdate();
            if (done) Finish();
        }

        /// <summary>
        /// Every tween that completes is killed here, because the stub has no SetAutoKill; DOTween
        /// kills a completed tween only while auto-kill is on, which is its default.
        /// </summary>
        internal void Finish()
        {
            if (onComplete != null) onComplete();
            DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active || parent != null) return;
            if (complete) { Goto(delay + duration * Math.Max(loops, 1), true); completed = true; if (onComplete != null) onComplete(); }
            active = false;
            if (this is Sequence s) foreach (var c in s.children) c.active = false;
            if (onKill != null) onKill();
        }

        internal static float Eval(Ease ease, float f)
        {
            switch (ease)
            {
                case Ease.Linear: return f;
                case Ease.InSine: return 1f - (float)Math.Cos(f * Math.PI / 2);
                case Ease.InOutQuad: return f < 0.5f ? 2f * f * f : -1f + (4f - 2f * f) * f;
                default: return f * (2f - f);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> startup;
        Action<float> apply;

        internal Tweener(float duration, UnityEngine.Object target, Func<Action<float>> startup)
        {
            this.duration = duration;
            this.target = target;
            this.startup = startup;
        }

        internal override void Startup() { apply = startup(); }
        internal override void Render(float pos, bool callbacks) { apply(Eval(ease, duration > 0 ? pos / duration : 1f)); }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        float lastStart, lastPos;

        internal Sequence() { ease = Ease.Linear; }

        Sequence Add(Tween t, float at)
        {
            if (t == null) return this;
            t.parent = this;
            t.start = lastStart = at;
            if (t.loops < 0) t.loops = 1;
            children.Add(t);
            duration = Math.Max(duration, at + t.Full);
            return this;
        }

        public Sequence Append(Tween t) { return Add(t, duration); }
        public Sequence Join(Tween t) { return Add(t, lastStart); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        internal override void Render(float pos, bool callbacks)
        {
            bool fwd = pos >= lastPos;
            lastPos = pos;
            for (int k = 0; k < children.Count; k++)
            {
                var c = children[fwd ? k : children.Count - 1 - k];
                if (!c.active) continue;
                float local = pos - c.start, full = c.Full;
                if (local < 0) { if (c.started && c.elapsed > 0) c.Goto(0, false); continue; }
                if (local >= full && c.completed) continue;
                if (c.Goto(Math.Min(local, full), callbacks && fwd) && callbacks && fwd && c.onComplete != null) c.onComplete();
            }
        }
    }

    internal static class TweenRunner
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.TargetGone && t.parent == null) t.active = false;
                if (!t.active || t.parent != null) { tweens.Remove(t); continue; }
                if (t.fresh) { t.fresh = false; continue; }
                if (!t.playing) continue;
                try { t.Advance(t.unscaled ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { Debug.LogError(e); t.active = false; }
            }
        }

        internal static void Clear() { foreach (var t in tweens) t.active = false; tweens.Clear(); }
    }
}
