// Stand-in for Xamarin.Essentials (not served by the registry). The cache folder is a real folder under the
// user's folders; the share sheet and the mail app are the device's, so a request goes to a handler that the
// host sets, and with none the feature is not supported here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class ExperimentalFeatures
    {
        private static readonly HashSet<string> _enabled = new HashSet<string>();

        public static void Enable(params string[] features) => _enabled.UnionWith(features);

        public static void VerifyEnabled(string feature)
        {
            if (!_enabled.Contains(feature))
                throw new InvalidOperationException($"{feature} is experimental: enable it first with ExperimentalFeatures.Enable");
        }
    }

    public static class FileSystem
    {
        public static string CacheDirectory
            => Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "STAmina", "cache")).FullName;
    }

    public class ShareFile
    {
        public string FullPath { get; }

        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Func<ShareFileRequest, Task> Handler { get; set; }

        public static Task RequestAsync(ShareFileRequest request)
        {
            ExperimentalFeatures.VerifyEnabled("ShareFileRequest_Experimental");
            return (Handler ?? throw new FeatureNotSupportedException())(request);
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Func<EmailMessage, Task> Handler { get; set; }

        public static Task ComposeAsync(EmailMessage message) => (Handler ?? throw new FeatureNotSupportedException())(message);
    }
}
