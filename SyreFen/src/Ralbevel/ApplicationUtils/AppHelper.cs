using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Ralbevel.Commandline;

namespace Ralbevel.ApplicationUtils
{
    /// <summary>
    /// Process-wide helpers of the running application: its trace source, its title, its help
    /// page, its command line and its registry key HKEY_CURRENT_USER\Software\&lt;ProductTitle&gt;.
    /// </summary>
    public class AppHelper
    {
        private static readonly AppHelper instance = new AppHelper();

        private AppHelper()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(entry, typeof(AssemblyTitleAttribute));
            ProductTitle = title != null && title.Title.Length > 0 ? title.Title : entry.GetName().Name;
            Tracer = new TraceSource(ProductTitle, SourceLevels.All);
        }

        public static AppHelper Instance
        {
            get { return instance; }
        }

        public TraceSource Tracer { get; }

        /// <summary>
        /// The title of the entry assembly, or its name when it has no title.
        /// </summary>
        public string ProductTitle { get; }

        /// <summary>
        /// The parameters of the program's own command line, less the program itself, as the
        /// command-line parser splits them. "name=value" parameters are options and left out.
        /// </summary>
        public IList<string> CommandLineArguments
        {
            get
            {
                return new CommandLineParser(Environment.CommandLine).GetParameters()
                    .Where(parameter => parameter.Index > 0 && parameter.Name == null)
                    .Select(parameter => parameter.Value).ToList();
            }
        }

        /// <summary>
        /// Opens the help page the program ships for the topic: Help\&lt;topic&gt;.html beside the
        /// program.
        /// </summary>
        public void CallHelp(object owner, string topic)
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", topic + ".html"));
        }

        public string GetRegistryString(string subKey, string name, string defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(subKey)))
            {
                return key?.GetValue(name) as string ?? defaultValue;
            }
        }

        public void SetRegistryString(string subKey, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(subKey)))
            {
                key.SetValue(name, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Whether the multi-string value holds the given string.
        /// </summary>
        public bool ExistsInRegistryMultiString(string subKey, string name, string value)
        {
            return GetRegistryMultiString(subKey, name).Contains(value);
        }

        /// <summary>
        /// Adds the string to the multi-string value, unless it is there already.
        /// </summary>
        public void AddRegistryMultiString(string subKey, string name, string value)
        {
            string[] values = GetRegistryMultiString(subKey, name);
            if (values.Contains(value))
                return;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(subKey)))
            {
                key.SetValue(name, values.Concat(new[] { value }).ToArray(), RegistryValueKind.MultiString);
            }
        }

        private string[] GetRegistryMultiString(string subKey, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(subKey)))
            {
                return key?.GetValue(name) as string[] ?? new string[0];
            }
        }

        private string KeyPath(string subKey)
        {
            string path = @"Software\" + ProductTitle;
            return string.IsNullOrEmpty(subKey) ? path : path + @"\" + subKey;
        }
    }
}
