// Stands in for App.Client.PinvokeWindowsNetworking, the maker's wrapper of the Windows network-share
// API, which can't be had: a share is a local folder.
using System.IO;

namespace App.Client
{
    public static class PinvokeWindowsNetworking
    {
        /// <summary>null (success) when the folder exists, else the error text.</summary>
        public static string connectToRemote(string remoteUNC) =>
            Directory.Exists(remoteUNC) ? null : "The network path was not found: " + remoteUNC;

        public static string disconnectRemote(string remoteUNC) => null;
    }
}
