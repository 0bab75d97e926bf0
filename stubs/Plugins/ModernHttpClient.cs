// Stand-in for ModernHttpClient (modernhttpclient NuGet): not the real library; a plain HttpClientHandler.
namespace ModernHttpClient
{
    public class NativeMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}
