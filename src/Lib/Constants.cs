/*
 * Holds the fixed database and preference names, image size and free-space thresholds, and builds
 * the service and image-upload endpoints. When an environment variable names another server, both
 * endpoints are formed from it instead of the fixed addresses.
 */
namespace Lib
{
    /// <summary>
    /// Constants.
    /// </summary>
    public static class Constants
    {
        #region Constants
        internal const string Url = "https://www.marketplace.example/app/service-secure.php";

        internal const string ImageUploadUrl = "https://www.marketplace.example/app/imageupload-secure.php";

        public const string DBName = "123MCDB";

        public const string ImageDBName = "PRITATIAImageDB";

        public const string PreferenceName = "AppPreference";

        /// <summary>
        /// The three space thresholds are static readonly doubles, not constants, so callers read
        /// them at run time.
        /// </summary>
        public readonly static double MinSpaceWanted = 30;
        public readonly static double MinSpaceRequired = 10;
        public readonly static double MinSpaceRequiredForForcedInternalStorage = 30;

        public const int ImageMinProfileSize = 250;
        public const int ImageMinSize = 800;
        public const int ImageSizeForUpload = 1400;
        #endregion

        #region Properties
        /// <summary>
        /// With the variable unset, Server is null and the fixed address is used. Otherwise a
        /// trailing slash is trimmed first, so a base ending in "/" still gets exactly one slash
        /// before the path.
        /// </summary>
        internal static string GetUrl { get { return string.Format(Server == null ? Url : Server + "/app/service-secure.php"); } }
        internal static string GetUploadUrl { get { return string.Format(Server == null ? ImageUploadUrl : Server + "/app/imageupload-secure.php"); } }
        /// <summary>
        /// The setting CYNOVIA_SERVER (e.g. http://127.0.0.1:8087) points the app at another backend.
        /// </summary>
        static string Server { get { return System.Environment.GetEnvironmentVariable("CYNOVIA_SERVER")?.TrimEnd('/'); } }
        #endregion
    }
}
