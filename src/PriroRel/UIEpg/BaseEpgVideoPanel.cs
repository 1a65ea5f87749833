/*
 * A base for EPG panels that need a once-a-second tick and notice of scheduler changes.
 * BaseEpgOnCreate starts the timer when asked and subscribes to the scheduler list event.
 * BaseEpgOnDestroy undoes both, and subclasses override the two virtual handlers. Each create call
 * must be paired with a destroy call, because the static event keeps the panel referenced until it
 * unsubscribes.
 */
using System;

using UIC.AppWindows;

namespace PriroRel.UIEpg
{
  abstract class BaseEpgVideoPanel : RightSideForms.BaseRightSideUiFragmentForms
  {
    public BaseEpgVideoPanel(AppWindow wnd)
      : base(wnd)
    {
    }

    #region  парка и таймер

    // делаем OnCreate
    // по таймеру будем обновлять информацию о каналах
    System.Timers.Timer _Timer;

    protected void BaseEpgOnCreate(bool needTimer)
    {
      // A repeated call keeps the existing timer rather than starting a second one.
      if (needTimer)
        if (_Timer == null)
        {
          _Timer = new System.Timers.Timer();
          _Timer.Interval = 1000; // таймер 1 сек.
          // System.Timers.Timer raises Elapsed on a thread-pool thread, so overrides of OnTimer
          // are not on the UI thread.
          _Timer.Elapsed += OnTimer;
          _Timer.Start();
        }

      // кто-то что-то поменял в расписании
      TALSALIA.Scheduler.SchedulerProcessor.OnUpdateSchedulerList += UpdateSchedulerList;

    }


    protected void BaseEpgOnDestroy()
    {
      TALSALIA.Scheduler.SchedulerProcessor.OnUpdateSchedulerList -= UpdateSchedulerList;
      // The timer is set to null after disposal, so a second destroy call skips it.
      lock (this)
      {
        if (_Timer != null)
        {
          _Timer.Stop();
          _Timer.Dispose();
          _Timer = null;
        }
      }
    }

    protected virtual void OnTimer(object source, EventArgs e)
    {
    }

    protected virtual void UpdateSchedulerList(object sender, EventArgs ar)
    {
    }

    #endregion

  }
}
