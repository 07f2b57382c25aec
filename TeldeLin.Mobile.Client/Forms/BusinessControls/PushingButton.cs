/*
 * Wraps a button control as a business control with a single Pressed subscriber. A click, or
 * SimulatePress, finds the owning ApplicationForm and covers it with a waiting window while the
 * handler runs. Any exception from the handler is shown to the user, and the form is then
 * re-rendered if it still exists. Enabled and Visible are mirrored onto Button, and Lock stores
 * the Button's enabled state so Unlock can restore it.
 */
using System;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
  /// <summary>
  /// Бизнес-контрол - кнопка, привязанная к анализатору состояния
  /// </summary>
  internal class PushingButton : BusinessControl
  {
    public PushingButton(string name)
      : base(name)
    {
    }

    /// <summary>
    /// Собственно, элемент управления кнопка
    /// </summary>
    public Control Button { get; set; }

    /// <summary>
    /// Горячая клавиша для эмулирования нажатия
    /// </summary>
    public Keys HotKey { get; set; }

    private EventHandler _onPressedDelegate;

    /// <summary>
    /// Событие, производимое пользователем на кнопке
    /// </summary>
    public event EventHandler Pressed
    {
      add
      {
        // Only one subscriber is allowed. Button must be set before subscribing, because the click
        // handler is attached to it here.
        if (_onPressedDelegate != null)
        {
          throw new InvalidOperationException("У события Pressed возможен только один подписчик!");
        }

        _onPressedDelegate = value;
        Button.Click += OnButtonClick;
      }

      remove
      {
        _onPressedDelegate = null;
        Button.Click -= OnButtonClick;
      }
    }

    private void OnButtonClick(object sender, EventArgs args)
    {
      // Найдем форму, в которой находится кнопка
      Control control = Button;
      // Walks up to the top-level parent; unless the button sits inside an ApplicationForm, the
      // click throws.
      while (control.Parent != null)
      {
        control = control.Parent;
      }

      ApplicationForm form = control as ApplicationForm;

      if (form == null)
      {
        throw new InvalidCastException("Форма обязательно должна наследоваться от BaseForm!");
      }

      // Заблокируем форму на время обработки
      WaitingWindow window = new WaitingWindow(form);

      // Выполним делегат
      try
      {
        _onPressedDelegate(this, args);
      }
      catch(Exception e)
      {
        Utils.ShowUnhandledExceptionMessage(e);
      }

      // И разблокируем форму
      window.Dispose();

      // If the handler disposed the form, Render is skipped.
      if (!form.IsDisposed)
      {
        form.Render();
      }
    }

    public void SimulatePress()
    {
      if (Button.Enabled && Button.Visible)
      {
        // Null is passed as the event args, so the handler receives null rather than click
        // EventArgs.
        OnButtonClick(this, null);
      }
    }

    public override bool Enabled
    {
      get { return base.Enabled; }
      set
      {
        Button.Enabled = value;
        base.Enabled = value;
      }
    }

    public override string ToString()
    {
      return string.Format("PushingButton");
    }

    public override void Lock()
    {
      base.Lock();
      _enabledBeforeLock = Button.Enabled;
      Enabled = false;
    }

    public override void Unlock()
    {
      base.Unlock();
      Enabled = _enabledBeforeLock;
    }

    public override bool Visible
    {
      get { return base.Visible; }
      set { Button.Visible = base.Visible = value; }
    }

    private bool _enabledBeforeLock;
  }
}
