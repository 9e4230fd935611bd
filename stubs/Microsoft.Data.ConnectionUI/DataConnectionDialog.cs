// Stand-in for Microsoft.Data.ConnectionUI, the Visual Studio data connection dialog that the installer UI opens. The
// dialog is not rebuilt: Show answers Cancel, so the connection string stays as it was typed.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    public class DataProvider
    {
        public static readonly DataProvider SqlDataProvider = new DataProvider("System.Data.SqlClient", "SQL Server");

        public DataProvider(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }
        public string DisplayName { get; }
    }

    public class DataSource
    {
        public DataSource(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }
        public string DisplayName { get; }
        public Collection<DataProvider> Providers { get; } = new Collection<DataProvider>();
    }

    public class DataConnectionDialog : IDisposable
    {
        public Collection<DataSource> DataSources { get; } = new Collection<DataSource>();
        public DataSource SelectedDataSource { get; private set; }
        public DataProvider SelectedDataProvider { get; private set; }
        public string ConnectionString { get; set; }

        public void SetSelectedDataProvider(DataSource source, DataProvider provider)
        {
            SelectedDataSource = source;
            SelectedDataProvider = provider;
        }

        public static DialogResult Show(DataConnectionDialog dialog) => DialogResult.Cancel;

        /// <summary>
        /// Dispose releases nothing here. In the library the dialog is a Windows Forms form, and
        /// Dispose frees its window.
        /// </summary>
        public void Dispose() { }
    }
}
