/*
 * Binds a ComboBox and its Label into one business control that raises Inputted to a single
 * subscriber. Input arrives in two ways: Enter pressed in the combo box while keyboard input is
 * allowed, or RaiseInputted called with text from another source. Both paths find the top-level
 * ApplicationForm, optionally cover it with a waiting window, and run the handler. They then show
 * any exception the handler threw and re-render the form. Enabled and Visible are pushed to both
 * ComboBox and Label, and Lock saves the ComboBox's enabled state for Unlock.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
  /// <summary>
  /// Бизнес-контрол - выбор из списка
  /// </summary>
  internal class SelectionField : BusinessControl
  {
    private EventHandler<InputtedEventArgs> _onInputtedDelegate;
    private bool _enabledBeforeLock;
    private bool _selectBarcodeInField = true;
    private bool _lockFormWhileInputHandling = true;

    public SelectionField(string name)
      : base(name)
    {
    }

    /// <summary>
    /// Элемент управления
    /// </summary>
    public ComboBox ComboBox { get; set; }

    /// <summary>
    /// Выбирать ли баркод в поле
    /// </summary>
    public bool SelectBarcodeInField
    {
      get { return _selectBarcodeInField; }
      set { _selectBarcodeInField = value; }
    }

    /// <summary>
    /// Производить блокировку формы при обработке ввода
    /// </summary>
    public bool LockFormWhileInputHandling
    {
      get { return _lockFormWhileInputHandling; }
      set { _lockFormWhileInputHandling = value; }
    }

    /// <summary>
    /// Подпись элемента управления
    /// </summary>
    public Label Label { get; set; }

    /// <summary>
    /// Источники, из которых можно производить ввод
    /// </summary>
    public InputSources InputSource { get; set; }

    /// <summary>
    /// Событие, производимое пользователем на поле
    /// </summary>
    public event EventHandler<InputtedEventArgs> Inputted
    {
      add
      {
        // Label and ComboBox must both be assigned before subscribing, because the key handlers
        // attach to ComboBox here. Enabled, Visible and ToString also use both controls.
        if (Label == null || ComboBox == null)
        {
          throw new NullReferenceException("При подписке на событие Inputted свойства Label и ComboBox должны быть заполнены!");
        }

        if (_onInputtedDelegate != null)
        {
          throw new InvalidOperationException("У события Inputted возможен только один подписчик!");
        }

        _onInputtedDelegate = value;

        // KeyDown raises the event on Enter; KeyPress only swallows characters when keyboard input
        // is not allowed.
        ComboBox.KeyDown += OnComboBoxKeyDown;
        ComboBox.KeyPress += OnComboBoxKeyPress;
      }

      remove
      {
        _onInputtedDelegate = null;
        ComboBox.KeyDown -= OnComboBoxKeyDown;
      }
    }

    private void OnComboBoxKeyPress(object sender, KeyPressEventArgs e)
    {
      // Отклоним ввод с клавиатуры, если это запрещено
      if ((InputSource & InputSources.Keyboard) == 0)
      {
        // Marking the key press handled blocks typing whenever the Keyboard flag is absent from
        // InputSource.
        e.Handled = true;
      }
    }

    private void OnComboBoxKeyDown(object sender, KeyEventArgs e)
    {
      // Without the Keyboard flag even Enter is ignored, so only RaiseInputted can produce input.
      if ((InputSource & InputSources.Keyboard) == 0)
      {
        return;
      }

      if (e.KeyCode == Keys.Enter)
      {
        ApplicationForm form = FindForm();
        WaitingWindow window = null;
        if (_lockFormWhileInputHandling)
        {
          window = new WaitingWindow(form);
        }
        try
        {
          // The handler receives the typed ComboBox text, not the selected item, tagged as
          // keyboard input.
          _onInputtedDelegate(this, new InputtedEventArgs{Text = ComboBox.Text, Source = InputSources.Keyboard});
        }
        catch(Exception exc)
        {
          Utils.ShowUnhandledExceptionMessage(exc);
        }
        if (window != null)
        {
          window.Dispose();
        }
        form.Render();

        // Enter is marked handled only after the handler has run and the form has been rendered.
        e.Handled = true;
      }
    }

    private ApplicationForm FindForm()
    {
      Control control = ComboBox;
      // Climbs to the root parent; anything other than an ApplicationForm at the root throws
      // InvalidCastException.
      while (control.Parent != null)
      {
        control = control.Parent;
      }

      ApplicationForm form = control as ApplicationForm;

      if (form == null)
      {
        throw new InvalidCastException("Форма обязательно должна наследоваться от ApplicationForm!");
      }
      return form;
    }

    public override bool Enabled
    {
      get { return base.Enabled; }
      set
      {
        ComboBox.Enabled = value;
        Label.Enabled = value;

        base.Enabled = value;
      }
    }

    public override bool Visible
    {
      get { return base.Visible; }
      set
      {
        ComboBox.Visible = value;
        Label.Visible = value;

        base.Visible = value;
      }
    }

    public override void Reset()
    {
      base.Reset();
      // An index of -1 clears the selection.
      ComboBox.SelectedIndex = -1;
    }

    public override string ToString()
    {
      return string.Format("ComboBoxField (label: {0}, selection: {1})", Label.Text, ComboBox.Text);
    }

    public override void Lock()
    {
      base.Lock();
      _enabledBeforeLock = ComboBox.Enabled;
      Enabled = false;
    }

    public override void Unlock()
    {
      base.Unlock();
      Enabled = _enabledBeforeLock;
    }

    public void RaiseInputted(InputtedEventArgs args)
    {
      // Выбор в списке может быть не задан как первый элемент, поэтому запросто может случиться так, что на переданный из сканера код поле не отреагирует
      // Тут мы это исправим
      if (_selectBarcodeInField)
      {
        // Selects the item equal to the passed text. For example, with items "A" and "B" and text
        // "B", "B" is selected; with no match, null is assigned. Cast<string> requires every item
        // to be a string.
        ComboBox.SelectedItem =
          ComboBox.Items.Cast<string>().FirstOrDefault(i => i == args.Text);
      }

      // Найдем форму, в которой находится поле
      Control control = ComboBox;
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
      WaitingWindow window = null;
      // When LockFormWhileInputHandling is false, no waiting window is created.
      if (_lockFormWhileInputHandling)
      {
        window = new WaitingWindow(form);
      }

      // Выполним делегат
      try
      {
        _onInputtedDelegate(this, args);
      }
      catch (Exception e)
      {
        Utils.ShowUnhandledExceptionMessage(e);
      }

      // И разблокируем форму
      if (window != null)
      {
        window.Dispose();
      }

      // The form is rendered after every handler call, whether or not the handler threw.
      form.Render();
    }
  }
}
