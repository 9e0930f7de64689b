/*
 * Times frames by pairing Pulse with FrameComplete and checks the FPS and DrawTime averages.
 * Nothing is counted outside Start and Stop, an unfinished frame repeats the last draw time, and a
 * bounded window drops its oldest sample.
 */
using System.Threading;
using Esri.ArcGISRuntime.UI;
using Xunit;

public class FrameTimerTests
{
  /// <summary>
  /// A frame spans Pulse to FrameComplete, so the sleep sets its draw time.
  /// </summary>
  private static void Frame(FrameTimer timer, int drawMilliseconds)
  {
    timer.Pulse();
    Thread.Sleep(drawMilliseconds);
    timer.FrameComplete();
  }

  [Fact]
  public void MeasuresFpsAndDrawTime()
  {
    var timer = new FrameTimer();
    timer.StartFrameTiming();
    for (int i = 0; i < 4; i++)
    {
      Frame(timer, 5);
      Thread.Sleep(5);
    }
    // Four pulses at least 10 ms apart after the first: at most 1000 / 7.5 frames a second.
    Assert.InRange(timer.FPS, 0.01, 1000 / 7.5);
    Assert.True(timer.DrawTime >= 4.5, $"draw time {timer.DrawTime}");
  }

  [Fact]
  public void CountsNothingBeforeStartOrAfterStop()
  {
    var timer = new FrameTimer();
    Frame(timer, 1);
    // Without StartFrameTiming nothing is recorded, and both averages stay NaN.
    Assert.True(double.IsNaN(timer.FPS));
    Assert.True(double.IsNaN(timer.DrawTime));

    timer.StartFrameTiming();
    Frame(timer, 1);
    timer.StopFrameTiming();
    double fps = timer.FPS, drawTime = timer.DrawTime;
    // After StopFrameTiming, even a 20 ms frame changes neither value.
    Frame(timer, 20);
    Assert.Equal(fps, timer.FPS);
    Assert.Equal(drawTime, timer.DrawTime);
  }

  [Fact]
  public void PulseDuringAnUnfinishedFrameRepeatsTheLastDrawTime()
  {
    var timer = new FrameTimer();
    timer.StartFrameTiming();
    Frame(timer, 10);
    double first = timer.LastDrawTime;
    Frame(timer, 0);
    double second = timer.LastDrawTime;
    timer.Pulse();
    // Pulsing again before FrameComplete records the last draw time once more, so the average is
    // taken over first, second and second.
    timer.Pulse();
    Assert.Equal((first + 2 * second) / 3, timer.DrawTime, 9);
  }

  [Fact]
  public void FullWindowDropsItsOldestSample()
  {
    // With a window of two, the third frame pushes out the 20 ms sample, so the average covers
    // only the last two frames.
    var timer = new FrameTimer(2);
    timer.StartFrameTiming();
    Frame(timer, 20);
    Frame(timer, 1);
    double second = timer.LastDrawTime;
    Frame(timer, 2);
    Assert.Equal((second + timer.LastDrawTime) / 2, timer.DrawTime, 9);
  }
}
