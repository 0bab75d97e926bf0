// Stand-in for Plugin.Share (Plugin.Share NuGet): not the real library; prints what is shared to stdout.
using System;
using System.Threading.Tasks;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    using Plugin.Share.Abstractions;

    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareStandIn();

        class ShareStandIn : IShare
        {
            public Task<bool> Share(ShareMessage message, ShareOptions options = null)
            {
                Console.WriteLine($"SHARE [{options?.ChooserTitle}] {message?.Title}: {message?.Text}");
                return Task.FromResult(true);
            }
        }
    }
}
