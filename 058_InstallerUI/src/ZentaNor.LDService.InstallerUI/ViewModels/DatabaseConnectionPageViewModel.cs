/*
 * Page model for choosing and checking the database connection string. OnEnter fills in a starting
 * string (the kept value, a decrypted previous one, or a default) and may add a pool size; two
 * commands let the user edit the string through dialogs. On validation the pool size is checked
 * first. IsValidDatabaseConnection then tests the connection, saves the string, creates the
 * database if the user agrees, migrates the main and Hangfire schemas and grants the service user
 * rights, prompting at each step. Only a fully passing run copies the string into
 * Model.ServiceConnectionString.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Windows.Input;
using Microsoft.Data.ConnectionUI;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.InstallerUI.Dialogs;
using ZentaNor.LDService.InstallerUI.Helpers;
using ZentaNor.LDService.InstallerUI.Properties;
using System.Windows.Forms;
using ZentaNor.LDService.Persistence;

namespace ZentaNor.LDService.InstallerUI.ViewModels {
    public class DatabaseConnectionPageViewModel : BaseViewModel {
        /// <summary>
        /// Computed once per process from the maximum worker count and shared by every instance;
        /// OnEnter and the pool size check both compare against it.
        /// </summary>
        private static readonly int recommendedMaxPoolSize =
            EnvironmentHelper.GetRecommendedDatabaseConnectionMaxPoolSize(
                EnvironmentHelper.MaxAllowedWorkersCount);
        private string connectionString;

        public DatabaseConnectionPageViewModel(Model model, IUiInteractionService uiInteractionService)
            : base(model, uiInteractionService) {
            SelectDatabaseConnection = new RelayCommand(_ => OnSelectDatabaseConnection());
            AdvancedDatabaseConnection = new RelayCommand(_ => OnAdvancedDatabaseConnection());
            Enter = new RelayCommand(_ => OnEnter());
        }

        public string ConnectionString {
            get => connectionString;
            set => RaiseAndSetIfChanged(ref connectionString, value);
        }

        public ICommand SelectDatabaseConnection { get; }

        public ICommand AdvancedDatabaseConnection { get; }

        #region Commands

        public ICommand Enter { get; }

        /// <summary>
        /// Runs each time the page is entered; a non-empty string is kept, so returning to the page
        /// does not overwrite the user's edits.
        /// </summary>
        private void OnEnter() {
            if (!string.IsNullOrEmpty(ConnectionString)) {
                return;
            }

            DbConnectionStringBuilder csb;

            try {
                // then check encrypted connection string from previous installation
                if (!string.IsNullOrEmpty(Model.ServiceConnectionStringEncrypted)) {
                    var connectionString = Model.Encryptor.Decrypt(Model.ServiceConnectionStringEncrypted);
                    csb = new DbConnectionStringBuilder {ConnectionString = connectionString};
                    // The decrypted text is only taken if it parses into a non-empty connection
                    // string.
                    if (!string.IsNullOrEmpty(csb.ConnectionString)) {
                        ConnectionString = connectionString;
                    }
                }
            }
            catch (Exception ex) {
                // Decryption or parse failures only leave the string empty, so the default below
                // still applies.
                LogVerbose($"Unable to decrypt connection string:\n{ex}");
                // do nothing
            }

            if (string.IsNullOrEmpty(ConnectionString)) {
                // finally set default connection string
                ConnectionString =
                    "Data Source=.;Initial Catalog=valsaLia;Integrated Security=SSPI;MultipleActiveResultSets=True;App=valsaLia";
            }

            csb = new DbConnectionStringBuilder {ConnectionString = ConnectionString};
            // 100 is SqlClient's default pool limit, so the keyword is only added when the
            // recommendation exceeds it. With a recommendation of 150 and no keyword, a Max Pool
            // Size of 150 is added; 80 leaves the string unchanged. An explicit value is never
            // overridden here.
            if (!csb.ContainsKey(MaxPoolSizeKeyword) && 100 < recommendedMaxPoolSize) {
                csb.Add(MaxPoolSizeKeyword, recommendedMaxPoolSize);
                ConnectionString = csb.ConnectionString;
            }
        }

        #region Validations

        private void OnSelectDatabaseConnection() {
            try {
                // The dialog is limited to the SQL Server data source and starts from the current
                // string. The string changes only when the user confirms with OK, and any failure
                // to show the dialog is reported rather than thrown.
                using (var dcd = new DataConnectionDialog()) {
                    dcd.DataSources.Add(DatabaseHelper.SqlDataProviderDataSource);
                    dcd.SetSelectedDataProvider(DatabaseHelper.SqlDataProviderDataSource, DataProvider.SqlDataProvider);
                    dcd.ConnectionString = ConnectionString;

                    if (DataConnectionDialog.Show(dcd) == DialogResult.OK) {
                        ConnectionString = dcd.ConnectionString;
                    }
                }
            }
            catch (Exception ex) {
                ShowAndLogError(ex, Resources.SelectDatabaseConnectionDialogNotShown);
            }
        }

        private void OnAdvancedDatabaseConnection() {
            // The dialog instance is created here so its ConnectionString can be read after it
            // closes; the current string is its data context.
            var dialog = new DatabaseConnectionAdvancedDialog();
            if (ShowDialog<DatabaseConnectionAdvancedDialog>(ConnectionString, dialog) == true) {
                ConnectionString = dialog.ConnectionString;
            }
        }

        /// <summary>
        /// Returns true only when the user agrees and the database is created. Declining offers to
        /// exit the installer instead; in all other cases false is returned and the page stays
        /// invalid.
        /// </summary>
        private bool TryCreateDatabase(DbContext context) {
            var databaseName = context.Database.Connection.Database;

            if (ShowDialog<DatabaseConnectionConfirmDbCreationDialog>(databaseName) == true) {
                if (PersistenceHelper.CreateDatabaseIfNotExists(context)) {
                    return true;
                }

                ShowError(Resources.CannotCreateDatabaseMessage, ConnectionString);
            } else {
                if (ShowDialog<DatabaseConnectionConfirmExitDialog>(null) == true) {
                    UiInteractionService.CloseUiAndExit();
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the database name and login for confirmation, and declining returns false. A
        /// failing grant throws to the caller, whose catch reports it with the grant-error message.
        /// </summary>
        private bool TryGrantAccess(DbContext context, string login, string dbUser) {
            var args = new {context.Database.Connection.Database, Login = login};
            if (ShowDialog<DatabaseConnectionGrantAccessDialog>(args) != true) {
                return false;
            }

            DatabaseHelper.GrantAccess(context, login, dbUser);

            return true;
        }

        private string GetValsaLiaDbUser() {
            // Let user explicitly say what db user to use via the connection string.
            // If not set, use service logon user
            string ValsaLiaDbUser;
            var csb = new DbConnectionStringBuilder {ConnectionString = ConnectionString};
            // Keys in DbConnectionStringBuilder match case-insensitively, so "User ID=app" yields
            // "app". A string without that key falls back to the service account, or to NT
            // AUTHORITY\SYSTEM for the local system account.
            if (csb.ContainsKey(@"user id")) {
                ValsaLiaDbUser = (string) csb[@"user id"];
            } else {
                ValsaLiaDbUser = Model.IsLocalSystemServiceLogonUser
                    ? @"NT AUTHORITY\SYSTEM"
                    : Model.ServiceLogonUser;
            }

            return ValsaLiaDbUser;
        }

        private static bool IsSaSpecialPrincipal(string dbUser) {
            return string.Equals(dbUser, "sa", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Masks any password so the string can be logged; an unparsable string yields an empty
        /// text instead of an exception.
        /// </summary>
        private string GetConnectionStringForLog() {
            try {
                var csb = new SqlConnectionStringBuilder(ConnectionString);
                if (!string.IsNullOrEmpty(csb.Password)) {
                    csb.Password = "*****";
                }

                return csb.ConnectionString;
            }
            catch (Exception) {
                return string.Empty;
            }
        }

        private bool IsValidDatabaseConnection() {
            // Holds the message for the step now running, so the final catch reports which stage
            // failed.
            string errorFormat;
            try {
                DatabaseHelper.TestConnection(ConnectionString);
            }
            catch (Exception ex) {
                // Only non-recoverable errors stop here; other connection failures are logged and
                // the steps below still run.
                var sqlException = DatabaseHelper.GetSqlException(ex);
                if (DatabaseHelper.IsNonRecoverableSqlError(sqlException)) {
                    ShowAndLogError(ex, Resources.NonRecoverableSqlErrorMessage, sqlException.Message);
                    return false;
                }

                LogVerbose($"Unable to connect to database {GetConnectionStringForLog()}:\n{ex}");
            }

            errorFormat = Resources.DatabaseConnectionNotValid;
            try {
                // save connection string to detect errors in connection string and other configs before db checks                 
                DatabaseHelper.UpdateConnectionStrings(ConnectionString);

                // check Azure edition
                var sqlAzureEdition = DatabaseHelper.SqlAzureEdition(ConnectionString);


                // we create a context each time because of changing connection strings
                using (var context = new InstallerLdServiceStorageDbContext(ConnectionString)) {

                    if (!context.Database.Exists()) {
                        // DB creation for SQL azure is not supported. Database must be created before installing valsaLia.
                        if (sqlAzureEdition) {
                            ShowError("You are using SQL Azure. Database must be created before installing valsaLia.");
                            return false;
                        }

                        // errorFormat is switched first so a failure thrown during creation is
                        // reported with the creation message.
                        errorFormat = Resources.CannotCreateDatabaseMessage;
                        if (!TryCreateDatabase(context)) {
                            return false;
                        }
                    }

                    var dbCollation = DatabaseHelper.GetDatabaseCollation(ConnectionString);
                    LogVerbose("Database collation: " + dbCollation);

                    errorFormat = Resources.CannotMigrateDatabaseMessage;
                    LogVerbose("Initializing database");
                    PersistenceHelper.InitializeDatabase(true);

                    LogVerbose("Initializing HangFire database");
                    // The storage object is discarded; it is built with heavy migrations enabled
                    // only so its schema is prepared in the database.
                    new Hangfire.SqlServer.SqlServerStorage(
                        ConnectionString,
                        new Hangfire.SqlServer.SqlServerStorageOptions {
                            EnableHeavyMigrations = true
                        });

                    LogVerbose("Database initialized");

                    if (sqlAzureEdition) {
                        // Permissions for SQL azure are different. Appropriate rights  must be set before installing valsaLia.
                        LogVerbose("Check and grant access rights skipped due Azure db.");
                        return true;
                    }

                    errorFormat = Resources.CannotGrantAccessAndRightsSqlErrorMessage;

                    var dbUser = GetValsaLiaDbUser();

                    if (IsSaSpecialPrincipal(dbUser)) {
                        // It's impossible to grant to sa, skip check rights and grants.
                        LogVerbose("Check and grant access rights skipped due to special principal.");
                        return true;
                    }

                    // A login with no database user, or one lacking permissions, leads to the
                    // grant prompt; with no user, the login name is passed as the user name too.
                    var user = DatabaseHelper.GetUserForLogin(context, dbUser);
                    if (user == null || !DatabaseHelper.HasPermissions(context, user)) {
                        return TryGrantAccess(context, dbUser, user ?? dbUser);
                    }
                }

                return true;
            }
            catch (Exception ex) {
                // GetSqlException can give null, in which case the outer exception's message fills
                // the format.
                var errorEx = DatabaseHelper.GetSqlException(ex);
                ShowAndLogError(ex, errorFormat, errorEx?.Message ?? ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns true when the pool limits need no change or the user confirms the dialog, and
        /// false when the dialog is dismissed. With a recommendation of 150: Max 100 shows the
        /// dialog, Max 200 passes, and Min 200 passes since a maximum of 150 would fall below the
        /// minimum.
        /// </summary>
        private bool CheckConnectionMaxPoolSize() {
            var csb = new SqlConnectionStringBuilder(ConnectionString);
            if (csb.MinPoolSize > recommendedMaxPoolSize) {
                return true;
            }

            if (csb.MaxPoolSize >= recommendedMaxPoolSize) {
                return true;
            }

            // The dialog gets this object as its data context. ApplyRecommendedMaxPoolSize is read
            // back after the dialog closes; when it is left false, the string stays as it is.
            var args = new ConfirmDatabaseMaxPoolSizeViewModel {
                RecommendedMaxPoolSize = recommendedMaxPoolSize,
                CurrentMaxPoolSize = csb.MaxPoolSize,
                ApplyRecommendedMaxPoolSize = false
            };

            if (ShowDialog<DatabaseConnectionConfirmMaxPoolSize>(args) != true) {
                return false;
            }

            if (args.ApplyRecommendedMaxPoolSize) {
                csb.MaxPoolSize = recommendedMaxPoolSize;
                ConnectionString = csb.ConnectionString;
            }


            return true;
        }

        /// <summary>
        /// The pool check runs first so a raised limit is already in the string that is tested,
        /// saved and copied to the model; the model changes only when both checks pass. This runs
        /// on the pool thread started by Validate.
        /// </summary>
        protected override bool ValidateViewmodel() {
            if (!CheckConnectionMaxPoolSize()) {
                return false;
            }
            if (IsValidDatabaseConnection()) {
                Model.ServiceConnectionString = ConnectionString;
                return true;
            }

            return false;
        }

        #endregion

        #endregion

        #region Private

        /// <summary>
        /// Built from the page's current string, so each validation run talks to the database the
        /// user chose.
        /// </summary>
        private class InstallerLdServiceStorageDbContext : Persistence.LdServiceStorageContext.LdServiceStorageDbContext {
            public InstallerLdServiceStorageDbContext(string connectionString) : base(connectionString) {
            }
        }
        
        private const string MaxPoolSizeKeyword = "Max Pool Size";

        public class ConfirmDatabaseMaxPoolSizeViewModel {
            public int RecommendedMaxPoolSize { get; set; }
            public int CurrentMaxPoolSize { get; set; }
            public bool ApplyRecommendedMaxPoolSize { get; set; }
        }

        #endregion
    }
}
