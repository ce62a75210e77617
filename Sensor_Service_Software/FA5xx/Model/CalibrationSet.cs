/*
 * Tracks the timing of one calibration point. Start records the wait and sample seconds and the
 * start time, and each UpdateTime call maps the time elapsed since then to a phase. Nothing here
 * calls UpdateTime by itself, so the phase moves only when the caller polls. Before any Start the
 * phase is END.
 */
using System;
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software.FA5xx.Model
{
    // Timing of one manual calibration point: wait (seconds) for the reference to settle, then
    // sample (seconds), then end; State tells the user how the point is going.
    public class CalibrationSet : ObservableObject
    {
        public enum eState { IDLE, RUNNING, SAMPLING, OK, NOK }
        public enum TimState { WAIT, SAMPLE, END }

        private eState _State = eState.IDLE;
        private TimState _TimingState = TimState.END;
        private DateTime _start;
        private int _waitTime;
        private int _sampleTime;

        public eState State
        {
            get { return _State; }
            set
            {
                _State = value;
                RaisePropertyChanged("State");
            }
        }

        public TimState TimingState
        {
            get { return _TimingState; }
            private set
            {
                _TimingState = value;
                RaisePropertyChanged("TimingState");
            }
        }

        /// <summary>
        /// Restarting overwrites both durations and the start time, and sets the phase at once.
        /// </summary>
        public void Start(int waitTime, int sampleTime)
        {
            _waitTime = waitTime;
            _sampleTime = sampleTime;
            _start = DateTime.Now;
            UpdateTime();
        }

        public void UpdateTime()
        {
            double elapsed = (DateTime.Now - _start).TotalSeconds;
            // With wait 60 and sample 30: 45 s gives WAIT, 75 s gives SAMPLE, and 90 s or more
            // gives END.
            TimingState = elapsed < _waitTime ? TimState.WAIT : elapsed < _waitTime + _sampleTime ? TimState.SAMPLE : TimState.END;
        }
    }
}
