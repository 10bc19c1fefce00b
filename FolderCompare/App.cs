/*
 * Starts the application: it applies the saved theme, registers the services and view models as
 * singletons in a dependency-injection container, then shows the main window bound to the
 * container's MainViewModel. The container is kept in a static property so other code can resolve
 * from it after startup.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows;
using FolderCompare.Services;
using FolderCompare.ViewModels;
using FolderCompare.Views;

namespace FolderCompare
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Assigned once in OnStartup; reading it before that runs yields null despite the
        /// null-forgiving initializer.
        /// </summary>
        public static IServiceProvider Services { get; private set; } = null!;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Infrastructure.ThemeManager.LoadSaved();

            var services = new ServiceCollection();

            // Services
            services.AddSingleton<IFileHashService, FileHashService>();
            services.AddSingleton<IFolderScanService, FolderScanService>();
            services.AddSingleton<ICompareEngine, CompareEngine>();
            services.AddSingleton<IExportService, ExportService>();

            // ViewModels
            services.AddSingleton<FolderPanelViewModel>();
            services.AddSingleton<GridViewModel>();
            services.AddSingleton<LogViewModel>();
            services.AddSingleton<MainViewModel>();

            Services = services.BuildServiceProvider();

            var mainWindow = new MainWindow
            {
                DataContext = Services.GetRequiredService<MainViewModel>()
            };
            mainWindow.Show();
        }
    }

}
