// Stand-in for the Azure blob storage the app signs out against: PUT/DELETE
// /vnmpushuserimages/{blob} (the SAS query string is accepted as is). Deleting answers 202, or 404
// BlobNotFound when there is no such blob (the app takes both as done).
using System.Collections.Concurrent;

namespace ValleRo.Server;

public static class BlobStorage
{
    static readonly ConcurrentDictionary<string, byte[]> Blobs = new();

    public static void Map(WebApplication app)
    {
        app.MapPut("/vnmpushuserimages/{**blob}", async (HttpRequest q, string blob) =>
        {
            using var buffer = new MemoryStream();
            await q.Body.CopyToAsync(buffer);
            Blobs[blob] = buffer.ToArray();
            return Results.StatusCode(201);
        });

        app.MapDelete("/vnmpushuserimages/{**blob}", (string blob) =>
            Blobs.TryRemove(blob, out _)
                ? Results.StatusCode(202)
                : Results.Content("<?xml version=\"1.0\" encoding=\"utf-8\"?><Error><Code>BlobNotFound</Code><Message>The specified blob does not exist.</Message></Error>",
                    "application/xml", null, 404));
    }
}
