/*
 * Pairs a user transition with an error flag for display, passing the language and log services
 * through to the notifier base class.
 */
#nullable disable
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
  public class UserTransitionItem : PropertyNotifierBase
  {
    public IUserTransition UserTransition { get; private set; }

    private bool isInErrror;
    /// <summary>
    /// Changes go through UpdateValue; nothing in this class sets the flag, so callers decide when
    /// it is in error.
    /// </summary>
    public bool IsInError { get { return isInErrror; } set { UpdateValue(value, ref isInErrror); } }

      public UserTransitionItem(ILanguageService languageService, ILogService logService, IUserTransition userTransition) : base(languageService, logService) 
    {
      this.UserTransition = userTransition;
    }
  }
}
