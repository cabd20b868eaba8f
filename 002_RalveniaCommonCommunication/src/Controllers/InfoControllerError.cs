namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Controller codes that the program reports itself, as information to the user. Each value is
    /// the matching <see cref="ControllerError"/> code, so a cast gives its language text.
    /// </summary>
    public enum InfoControllerError
    {
        CartRejectOutOfWork = (int)ControllerError.CartRejectOutOfWork,
    }
}
