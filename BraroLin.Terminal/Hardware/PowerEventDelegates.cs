namespace BraroLin.Terminal.Hardware
{
  /// <summary>
  /// Обработчик включения питания после приостановки.
  /// </summary>
  public delegate void PowerOnEventDelegate();

  /// <summary>
  /// Обработчик перехода терминала в состояние POWER_STATE_UNATTENDED.
  /// </summary>
  public delegate void SuspendEventDelegate();

  /// <summary>
  /// Обработчик смены состояния активности пользователя.
  /// </summary>
  public delegate void PowerEventDelegate();
}
