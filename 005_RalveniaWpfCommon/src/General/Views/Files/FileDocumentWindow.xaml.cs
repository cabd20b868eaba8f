/*
 * Docking document window showing one FileDocumentData, which becomes its DataContext and supplies
 * FileName and Title through one-way bindings; UpdateContents later refreshes just the text.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Extensions;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;

namespace Ralvenia.Wpf.Common.General.Views.Files {
   public partial class FileDocumentWindow : DocumentWindow {
      public FileDocumentWindow(FileDocumentData data)
         : this() {
         Data = data;
      }

      public FileDocumentWindow() {
         InitializeComponent();
      }

      private FileDocumentData Data {
         get {
            return (FileDocumentData)DataContext;
         }
         set {
            DataContext = value;
            this.BindToProperty(FileNameProperty, value, "FileName", System.Windows.Data.BindingMode.OneWay, null, null);
            this.BindToProperty(TitleProperty, value, "Title", System.Windows.Data.BindingMode.OneWay, null, null);
         }
      }

      /// <summary>
      /// Copies the text into the object that is already bound, so the DataContext and both
      /// bindings stay in place; every other field of updatedData is ignored.
      /// </summary>
      public void UpdateContents(FileDocumentData updatedData) {
         Data.Text = updatedData.Text;
      }
   }
}
