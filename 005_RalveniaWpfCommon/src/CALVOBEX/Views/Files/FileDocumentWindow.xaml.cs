using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Extensions;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Files
{
    /// <summary>
    /// Interaction logic for FileDocumentWindow.xaml
    /// </summary>
    public partial class FileDocumentWindow : DocumentWindow
    {
        /// <summary>
        /// Gets or sets the view model as a properly typed data object
        /// </summary>
        private FileDocumentData Data
        {
            set
            {
                // Setting DataContext before the bindings keeps the element's bindings and the
                // FileName and Title bindings on the same object. The bindings are one-way, so the
                // window never writes FileName or Title back to the data.
                this.DataContext = value;
                this.BindToProperty(DocumentWindow.FileNameProperty, value, "FileName", BindingMode.OneWay);
                this.BindToProperty(DocumentWindow.TitleProperty, value, "Title", BindingMode.OneWay);
            }
            // Data are initial data used to populate the element
            get { return (FileDocumentData)DataContext; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDocumentWindow" /> class.
        /// </summary>
        public FileDocumentWindow(FileDocumentData data)
            : this()
        {
            // Chaining to the parameterless constructor runs InitializeComponent before Data is
            // assigned, so named elements exist when bindings are made.
            this.Data = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDocumentWindow" /> class.
        /// </summary>
        public FileDocumentWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Updates the content of the document, replacing existing data by new ones
        /// </summary>
        public void UpdateContents(FileDocumentData updatedData)
        {
            // Only Text is copied into the existing data object, so the bindings set up for
            // FileName and Title stay attached to the original instance.
            this.Data.Text = updatedData.Text;
        }
    }
}
