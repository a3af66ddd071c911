// Stand-in for FairyGUI: Transition (an animation of a component; it plays for its duration in the frame loop).
using System;

namespace FairyGUI
{
    public class Transition
    {
        internal const float DefaultDuration = 0.25f;

        private bool _playing;
        private float _timeScale = 1;
        private Action _onComplete;

        public string name;
        internal GComponent owner;
        // Unscaled seconds one play lasts (view attribute duration=, else 0.25).
        internal float duration = DefaultDuration;
        // From the view: play when built (times <= 0: until stopped).
        internal bool _autoPlay;
        internal int _autoPlayTimes = 1;
        internal float _autoPlayDelay;

        internal Transition(string name)
        {
            this.name = name;
        }

        public bool playing => _playing;

        public float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        public void Play()
        {
            Play(1, 0, null);
        }

        // times <= 0 plays until stopped.
        internal void Play(int times, float delay, Action onComplete)
        {
            Timers.inst.Remove(OnTimer);
            _playing = true;
            _onComplete = onComplete;
            if (times > 0)
            {
                float scale = _timeScale > 0 ? _timeScale : 1;
                Timers.inst.Add(Math.Max(0, delay) + duration * times / scale, 1, OnTimer);
            }
        }

        public void Stop()
        {
            Timers.inst.Remove(OnTimer);
            _playing = false;
            _onComplete = null;
        }

        public void SetAutoPlay(bool autoPlay, int times, float delay)
        {
            if (autoPlay) Play(times, delay, null);
            else Stop();
        }

        private void OnTimer(object param)
        {
            _playing = false;
            var cb = _onComplete;
            _onComplete = null;
            cb?.Invoke();
        }
    }
}
