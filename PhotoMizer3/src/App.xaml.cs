using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using PhotoMizer3.ViewModel;

namespace PhotoMizer3
{
    /// <summary>
    /// Starts the program: the main window and its view model.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The program's copyright line.
        /// </summary>
        public static string Copyright
        {
            get { return ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright; }
        }

        /// <summary>
        /// The view models hook the main window and reach its views, so the window is built
        /// first.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = new MainWindow();
            MainWindow = window;
            window.DataContext = new MainViewModel();
            window.Show();
        }

        /// <summary>
        /// The major and minor parts of a version as a number: "3.12.0.5" gives 3.12.
        /// </summary>
        public static double ConvertVersionNumber(string version)
        {
            string[] parts = version.Split('.');
            return double.Parse(parts[0] + "." + (parts.Length > 1 ? parts[1] : "0"), CultureInfo.InvariantCulture);
        }
    }
}
