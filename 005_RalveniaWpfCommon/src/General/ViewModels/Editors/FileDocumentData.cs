/*
 * Holds one file opened for editing: the connection and directory entry it came from, its full
 * path, and its editable text, which the setter passes to UpdateValue. FileName and Title both
 * return the entry's name.
 */
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.General.ViewModels.Editors {
  public class FileDocumentData : NotifierBase {
    #region Propertires
    public DirectoryEntry File { get; private set; }
    public IFileManagerConnection Connection { get; private set; }
    public string FullPath { get; private set; }

    private string text;
    public string Text {
      get { return text; }
      set { UpdateValue(value, ref text, nameof(Text)); }
    }

    public string FileName {
      get { return this.File.EntryName; }
    }

    public string Title {
      get { return FileName; }
    }

    #endregion

    public FileDocumentData(IFileManagerConnection connection, DirectoryEntry file, string fullPath, string text) {
      this.Connection = connection;
      this.File = file;
      this.FullPath = fullPath;
      // Assigned through the Text setter rather than the field.
      this.Text = text;
    }

  }
}
