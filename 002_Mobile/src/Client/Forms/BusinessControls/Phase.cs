using System;
using System.Collections.Generic;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
  public sealed class PhaseCollection
  {
    public void Add(Phase phase)
    {
      Add(phase, null);
    }

    public void Add(Phase phase, Func<bool> extraCondition)
    {
      if (string.IsNullOrEmpty(phase.Name))
      {
        throw new ArgumentException("Поле Name этапа пусто!", "phase");
      }

      _phases.Add(phase.Name, new PhaseWithExtraCondition {Phase = phase, ExtraCondition = extraCondition});
    }

    public PhaseWithExtraCondition this[string name]
    {
      get { return _phases[name]; }
    }

    public bool Contains(Phase phase)
    {
      return _phases.ContainsKey(phase.Name);
    }

    private readonly Dictionary<string, PhaseWithExtraCondition> _phases = new Dictionary<string, PhaseWithExtraCondition>();
  }

  public sealed class PhaseWithExtraCondition
  {
    public Phase Phase { get; set; }
    public Func<bool> ExtraCondition { get; set; }
  }
}
