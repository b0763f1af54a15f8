using PaintDotNet;
using System;
using System.Reflection;

namespace PDNScript
{
    /// <summary>
    /// Tells the host who made the plugin, read from the assembly's own attributes.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        private static readonly Assembly assembly = typeof(PluginSupportInfo).Assembly;

        public string Author
        {
            get { return assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company; }
        }

        public string Copyright
        {
            get { return assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright; }
        }

        public string DisplayName
        {
            get { return assembly.GetCustomAttribute<AssemblyProductAttribute>().Product; }
        }

        public Version Version
        {
            get { return assembly.GetName().Version; }
        }

        /// <summary>
        /// The plugin has no website, so this is null.
        /// </summary>
        public Uri WebsiteUri
        {
            get { return null; }
        }
    }
}
