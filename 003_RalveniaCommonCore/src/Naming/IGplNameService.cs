/*
 * Declares name checks and parsing: invalid characters, reserved names and project names.
 */
namespace Ralvenia.Common.Core.Naming
{
    public interface IGplNameService
    {
        bool AnyInvalidCharacters(string text);
        string ParseName(string name);
        string ParseProjectName(string name);
        bool IsReservedName(string name);
    }
}
