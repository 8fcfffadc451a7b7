/*
 * Talks to HTTP endpoints for updates. GetLatestVersion reads the whole response body as text and
 * returns it, or returns null after logging if the request or status check fails. DownloadUpdate
 * streams a file in 8 KB chunks into the user data folder and prints percentage progress when the
 * length is known. Unlike GetLatestVersion, DownloadUpdate lets its exceptions reach the caller.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Godot;
using HttpClient = System.Net.Http.HttpClient;

public class UpdateChecker
{
    public static string versionUrl = "https://dl.studio.example/me-stock/version.txt";

    public static async Task<string?> GetLatestVersion()
    {
        using var client = new HttpClient();
        try
        {
            var response = await client.GetAsync(versionUrl);
            // A non-success status throws here, is caught below and becomes a null result.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception ex)
        {
            GD.PrintErr("Error looking for updates: " + ex.Message);
            return null;
        }
    }

    public async Task DownloadUpdate()
    {
        string url = "https://api.developer.example/updates/me-stock/version.txt";
        string savePath = ProjectSettings.GlobalizePath("user://update.exe");


        if (OS.GetName() == "Windows")
        {
           savePath = ProjectSettings.GlobalizePath("user://update.exe");
        }

        using var client = new HttpClient();
        // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
        // rather than buffered in full.
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();

        long? totalBytes = response.Content.Headers.ContentLength;

        using var stream = await response.Content.ReadAsStreamAsync();
        using var file = File.Create(savePath);

        var buffer = new byte[8192];
        long downloaded = 0;
        int read;

        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
        {
            await file.WriteAsync(buffer, 0, read);
            downloaded += read;

            // If ContentLength is null, this comparison is false and nothing prints. For example,
            // 4096 of 8192 bytes prints "50.0%".
            if (totalBytes > 0)
            {
                var percent = (double)downloaded / totalBytes.Value * 100;
                Console.WriteLine($"{percent:F1}%");
            }
        }
    }
}
