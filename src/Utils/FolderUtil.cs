namespace Utils {
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Resolves the folders the data layer keeps its files in.
    /// </summary>
    public static class FolderUtil {
        /// <summary>
        /// Gets the application's data folder: LocalApplicationData joined with the name of the
        /// running application's entry assembly.
        /// </summary>
        /// <param name="create">if set to <c>true</c> the folder, and LocalApplicationData itself, are created when absent.</param>
        /// <returns>Returns the full path of the application's data folder.</returns>
        public static string GetApplicationFolderPath(bool create) {
            // Without Create, .NET on Linux returns "" for a LocalApplicationData that does not
            // exist yet, which would put the folder in the current directory.
            string localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                create ? Environment.SpecialFolderOption.Create : Environment.SpecialFolderOption.DoNotVerify);
            string applicationFolderPath = Path.Combine(localApplicationData, Assembly.GetEntryAssembly().GetName().Name);

            if (create) {
                Directory.CreateDirectory(applicationFolderPath);
            }

            return applicationFolderPath;
        }
    }
}
