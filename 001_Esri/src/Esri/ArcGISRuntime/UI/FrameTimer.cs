using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Esri.ArcGISRuntime.UI
{
  // Tracks the time per-frame and calculates average FPS and time per draw.
  internal class FrameTimer
  {
    private Stopwatch _frameTimer;
    private TimeSpan _lastPulse;

    private MovingAverage _pulseAverage;
    private MovingAverage _drawAverage;

    /// <summary>
    /// True between Pulse and FrameComplete; a second Pulse while still set means the frame ran on
    /// into the next pulse.
    /// </summary>
    private bool _drawStarted;

    // Gets the average time taken to perform a render in milliseconds.
    internal double DrawTime => _drawAverage.Average;

    // Gets the current Frames-Per-Second for drawing.
    internal double FPS => 1000.0 / _pulseAverage.Average;

    // Gets the last value that was used for time per draw.
    internal double LastDrawTime => _drawAverage.LastValue;

    // Gets the last value that was used for time per frame.
    internal double LastFrameTime => _pulseAverage.LastValue;

    /// <summary>
    /// Each average keeps the last windowSize samples; the default of 60 covers about one second at
    /// 60 FPS.
    /// </summary>
    internal FrameTimer(int windowSize = 60)
    {
      _pulseAverage = new MovingAverage(windowSize);
      _drawAverage = new MovingAverage(windowSize);
    }

    internal void FrameComplete()
    {
      if (_frameTimer == null)
      {
        return;
      }

      // Draw time runs from the last pulse to now, e.g. a pulse at 100 ms and completion at 108 ms
      // add 8 ms.
      _drawAverage.AddSample((_frameTimer.Elapsed - _lastPulse).TotalMilliseconds);
      _drawStarted = false;
    }

    internal void Pulse()
    {
      if (_frameTimer == null)
      {
        return;
      }

      if (_drawStarted)
      {
        // Counts the unfinished frame once more with the previous draw time so the average still
        // moves.
        _drawAverage.AddSample(_drawAverage.LastValue); // This frame took an extra time. Add the last frame again.
      }
      _drawStarted = true;

      // The first pulse after starting measures from zero, so its delta is the time since
      // StartFrameTiming.
      TimeSpan currentPulse = _frameTimer.Elapsed;
      var deltaPulse = currentPulse - _lastPulse;
      _lastPulse = currentPulse;

      _pulseAverage.AddSample(deltaPulse.TotalMilliseconds);
    }

    /// <summary>
    /// Calling this again while running keeps the same stopwatch and its elapsed time.
    /// </summary>
    internal void StartFrameTiming()
    {
      if (_frameTimer == null)
      {
        _frameTimer = new Stopwatch();
        _frameTimer.Start();
        _lastPulse = TimeSpan.Zero;
      }
    }

    internal void StopFrameTiming()
    {
      if (_frameTimer != null)
      {
        _frameTimer.Stop();
        _frameTimer = null;
      }
    }

    /// <summary>
    /// Average of the most recent samples, updated from a running sum in constant time.
    /// </summary>
    private class MovingAverage
    {
      // Queue of most recent samples.
      private Queue<double> _samples;

      private int _windowSize;
      private double _sum;

      public double LastValue { get; private set; }

      public double Average
      {
        get
        {
          int count = _samples.Count;
          // An empty window gives NaN rather than dividing by zero.
          return count == 0 ? double.NaN : _sum / count;
        }
      }

      public MovingAverage(int windowSize)
      {
        _windowSize = windowSize;
        _samples = new Queue<double>(windowSize);
      }

      public void AddSample(double newSample)
      {
        // NaN samples are dropped, since one would make the running sum NaN for good.
        if (!double.IsNaN(newSample))
        {
          // If the data set is currently maximum size, remove the oldest sample.
          if (_samples.Count == _windowSize)
          {
            // Window is full: drop the oldest, e.g. window 3 holding 10,20,30 with 40 added gives
            // 20,30,40 and sum 90.
            _sum -= _samples.Dequeue();
          }

          _samples.Enqueue(newSample); // Add the new sample. 
          _sum += newSample;

          LastValue = newSample;
        }
      }
    }
  }
}
