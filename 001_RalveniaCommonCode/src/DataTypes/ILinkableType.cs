using System.ComponentModel;

namespace Ralvenia.Common.Code.DataTypes
{
    /// <summary>
    /// A named item of the project (location, profile, variable, vision tool, ...) that a statement
    /// argument links to by name.
    /// </summary>
    public interface ILinkableType : INotifyPropertyChanged
    {
        string Name { get; set; }
    }
}
