namespace dordanix.Tools
{
    /// <summary>
    /// Platform hook for permissions, badges and downloads.
    /// </summary>
    public interface IPermissions
    {
        void askPermissions();

        void askPermissionsCamera();

        bool hasCameraPermissions();

        void resetBadges(); // set na badge number to 0

        string getDownloadFolder();

        void nativeDownload(string uri, string fname);
    }
}
