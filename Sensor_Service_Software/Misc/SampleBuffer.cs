using System.Collections.Generic;
using System.Linq;

namespace Sensor_Service_Software.Misc
{
    // Keeps the last samples (at most size) of a measured value; their average is valid once at
    // least minSamples were added, NaN before.
    public class SampleBuffer
    {
        private readonly Queue<double> _samples = new Queue<double>();
        private readonly int _size;
        private readonly int _minSamples;

        public SampleBuffer(int size, int minSamples)
        {
            _size = size;
            _minSamples = minSamples;
        }

        public double Average => _samples.Count >= _minSamples ? _samples.Average() : double.NaN;

        public void Add(double sample)
        {
            _samples.Enqueue(sample);
            if (_samples.Count > _size)
                _samples.Dequeue();
        }

        public void Init()
        {
            _samples.Clear();
        }
    }
}
