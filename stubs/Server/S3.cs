// Stand-in for Amazon S3, path-style (what the AWS SDK sends when AWS_ENDPOINT_URL_S3 points here):
// PUT/GET /{bucket}/{key} on the one bucket app-config names. The SDK's aws-chunked
// bodies are decoded (chunk signatures and trailing checksums are not checked); the bytes are kept in
// memory, so the image URLs the app builds ({s3_host}/{bucket}/{folder}/{name}) serve them back.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace ValleRo.Server;

public static class S3
{
    sealed record Item(byte[] Bytes, string ContentType, string ETag);

    static readonly ConcurrentDictionary<string, Item> Objects = new();

    public static void Map(WebApplication app)
    {
        var route = "/" + BackendAuth.Bucket + "/{**key}";

        app.MapPut(route, async (HttpContext http, string key) =>
        {
            var q = http.Request;
            if (!Signed(q)) return Error(403, "InvalidAccessKeyId", "The AWS Access Key Id you provided does not exist in our records.");
            using var buffer = new MemoryStream();
            await q.Body.CopyToAsync(buffer);
            var bytes = buffer.ToArray();
            var chunked = q.Headers.ContentEncoding.ToString().Contains("aws-chunked")
                || q.Headers["x-amz-content-sha256"].ToString().StartsWith("STREAMING-");
            if (chunked)
            {
                if (Dechunk(bytes) is not byte[] decoded)
                    return Error(400, "IncompleteBody", "The aws-chunked body could not be decoded.");
                bytes = decoded;
            }
            if (long.TryParse(q.Headers["x-amz-decoded-content-length"], out var expected) && expected != bytes.Length)
                return Error(400, "IncompleteBody", "You did not provide the number of bytes specified by the Content-Length HTTP header.");
            var etag = "\"" + Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() + "\"";
            Objects[key] = new Item(bytes, string.IsNullOrEmpty(q.ContentType) ? "application/octet-stream" : q.ContentType, etag);
            http.Response.Headers.ETag = etag;
            return Results.Ok();
        });

        app.MapGet(route, (HttpContext http, string key) =>
        {
            if (!Objects.TryGetValue(key, out var item))
                return Error(404, "NoSuchKey", "The specified key does not exist.");
            http.Response.Headers.ETag = item.ETag;
            return Results.Bytes(item.Bytes, item.ContentType);
        });
    }

    /// <summary>Signed with app-config's access key (the signature itself is not checked).</summary>
    static bool Signed(HttpRequest q) => q.Headers.Authorization.ToString().Contains("Credential=" + BackendAuth.AccessKey + "/");

    /// <summary>"hex-size[;chunk-signature=...]\r\n data \r\n" ... "0...\r\n" [trailers]; null when malformed.</summary>
    static byte[]? Dechunk(byte[] body)
    {
        var output = new MemoryStream();
        var pos = 0;
        while (true)
        {
            var end = IndexOfCrLf(body, pos);
            if (end < 0) return null;
            var header = Encoding.ASCII.GetString(body, pos, end - pos);
            var sizeText = header.Split(';')[0].Trim();
            if (!int.TryParse(sizeText, System.Globalization.NumberStyles.HexNumber, null, out var size) || size < 0) return null;
            pos = end + 2;
            if (size == 0) return output.ToArray();
            if (pos + size > body.Length) return null;
            output.Write(body, pos, size);
            pos += size;
            if (pos + 2 > body.Length || body[pos] != '\r' || body[pos + 1] != '\n') return null;
            pos += 2;
        }
    }

    static int IndexOfCrLf(byte[] b, int from)
    {
        for (var i = from; i + 1 < b.Length; i++)
            if (b[i] == '\r' && b[i + 1] == '\n') return i;
        return -1;
    }

    /// <summary>
    /// Amazon S3 error bodies also carry RequestId and HostId elements, which this stub leaves out.
    /// </summary>
    static IResult Error(int status, string code, string message) =>
        Results.Content($"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>{code}</Code><Message>{message}</Message></Error>",
            "application/xml", Encoding.UTF8, status);
}
