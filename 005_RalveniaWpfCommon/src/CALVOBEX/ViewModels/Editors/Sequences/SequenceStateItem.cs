/*
 * Wraps a sequence state for an editor view: it mirrors the state's success and error transition
 * targets as other wrappers, and tracks running and paused flags that raise change notification.
 * Setting a transition property also rewrites the wrapped state's target. InitializeTransitions
 * instead fills the fields from targets the state already has, so it needs the full set of
 * wrappers for the sequence first.
 */
#nullable disable
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
  public class SequenceStateItem : NotifierBase
  {
    public ISequenceState Handle { get; private set; }

    private bool isActiveRunning;
    private bool isActivePaused;
    private SequenceStateItem successTransition;
    private SequenceStateItem errorTransition;

    public SequenceStateItem SuccessTransition
    {
      get { return successTransition; }
      set
      {
        // The wrapped state's target is written only when UpdateValue reports a change; assigning
        // null clears it to null.
        if (UpdateValue(value, ref successTransition))
        {
          Handle.SuccessTransition.Target = value?.Handle;
        }
      }
    }

    public SequenceStateItem ErrorTransition
    {
      get { return errorTransition; }
      set
      {
        if (UpdateValue(value, ref errorTransition))
        {
          Handle.ErrorTransition.Target = value?.Handle;
        }
      }
    }

    public bool IsActiveRunning 
    { 
      get { return isActiveRunning; }
      set { UpdateValue( value, ref isActiveRunning);}
    }

    public bool IsActivePaused
    {
      get { return isActivePaused; }
      set { UpdateValue(value, ref isActivePaused); }
    }

    public SequenceStateItem(ISequenceState state)
    {
      this.Handle = state;
    }


    /// <summary>
    /// Writes the backing fields directly, so no change notification is raised and Handle is not
    /// rewritten; a target with no matching wrapper leaves the field null.
    /// </summary>
    public void InitializeTransitions(System.Collections.Generic.IEnumerable<SequenceStateItem> availableStates)
    {
      //find the target transitions in the available states
      this.successTransition = availableStates.FirstOrDefault(s => s.Handle == this.Handle.SuccessTransition.Target);
      this.errorTransition = availableStates.FirstOrDefault(s => s.Handle == this.Handle.ErrorTransition.Target);

    }
  
  }
}
