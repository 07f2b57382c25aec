/*
 * Polls the battery charge every 15 seconds on a timer thread and warns when a falling level is
 * below 15 percent.
 */
using System;
using System.Threading;
using BraroLin.Common.Translation;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.Terminal.Hardware;

namespace BraroLin.TeldeLin.Mobile.Client.Services
{
  class LowBatteryAlert : IApplicationService
  {
    private class Consts
    {
      internal static readonly int LowBatteryThreshold = 15;
      internal static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(15);
    }

    private Timer _timer;
    private byte _previousLevel;

    public void Start()
    {
      _previousLevel = new PowerStatus().BatteryLifePercent;
      _timer = new Timer(TimerProc, this, Consts.CheckInterval, Consts.CheckInterval);
    }

    public void Stop()
    {
      if (_timer != null)
      {
        _timer.Dispose();
      }
    }

    private void TimerProc(object state)
    {
      try
      {
        // The lock keeps overlapping timer callbacks from reading and writing _previousLevel at
        // the same time.
        lock (this)
        {
          var currentLevel = new PowerStatus().BatteryLifePercent;
          // Going from 16 to 14 warns. Staying at 14, or rising from 12 to 13, does not, so each
          // drop is reported once.
          if (currentLevel < _previousLevel && currentLevel < Consts.LowBatteryThreshold)
          {
            Utils.ShowWarningMessage(string.Format(TranslationTools.Translate("Низкий заряд батареи: {0}!"), currentLevel));
          }
          _previousLevel = currentLevel;
        }
      }
      catch
      {}
    }
  }
}
