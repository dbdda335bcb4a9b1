using System.IO;
using System.Net;
using System.Net.Sockets;
using SkiaSharp;
using Xunit;

public class ZalrerelTests
{
    static string Scan(string folder, string name)
    {
        using SKBitmap bitmap = new SKBitmap(40, 20);
        bitmap.Erase(SKColors.Teal);
        using SKData data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    static (int, int) SizeOf(string path)
    {
        using SKBitmap bitmap = SKBitmap.Decode(path);
        return (bitmap.Width, bitmap.Height);
    }

    [Fact]
    public void MainTurnsTheScansInTheWorkingFolder()
    {
        string folder = Directory.CreateTempSubdirectory().FullName, before = Directory.GetCurrentDirectory();
        // Path.Combine returns a rooted second argument unchanged, so on Windows these scans land
        // at the given C: paths, while elsewhere the backslashes stay inside one file name in the
        // temporary folder.
        string[] scans = { Scan(folder, @"C:\dalrolix-saomiao\示例单位图像\HNSET0001\QSL0001.jpg"), Scan(folder, @"C:\dalrolix-saomiao\示例单位图像\HNSET0001\QSL0012.jpg") };
        // The working directory is shared by the whole test process, so the finally puts it back
        // even when the entry point throws.
        Directory.SetCurrentDirectory(folder);
        try { typeof(zalrerel.zalrerel).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }); }
        finally { Directory.SetCurrentDirectory(before); }
        foreach (string scan in scans) Assert.Equal((20, 40), SizeOf(scan));
    }

    [Fact]
    public void SavePicWritesToTheDestinationScalesAndSkipsABadAngle()
    {
        string folder = Directory.CreateTempSubdirectory().FullName, source = Scan(folder, "a.jpg"), target = Path.Combine(folder, "b.jpg");
        byte[] original = File.ReadAllBytes(source);
        zalrerel.zalrerel ts = new zalrerel.zalrerel();
        ts.SavePic(target, 1, source, "90");
        Assert.Equal((20, 40), SizeOf(target));
        Assert.Equal(original, File.ReadAllBytes(source));
        ts.SavePic(target, 2, source, "90");
        // A factor of 2 doubles both sides of the turned 20 by 40 picture.
        Assert.Equal((40, 80), SizeOf(target));
        File.Delete(target);
        ts.SavePic(target, 1, source, "ninety");
        Assert.False(File.Exists(target));
    }

    [Fact]
    public void Save2TurnsThePictureTheServiceSends()
    {
        string folder = Directory.CreateTempSubdirectory().FullName, target = Path.Combine(folder, "out.jpg");
        Scan(folder, "p.jpg");
        // Binding port 0 lets the system pick a free port, which is read and then released so the
        // server can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using DMRWebService.DmrServer server = new DMRWebService.DmrServer(url + "/", folder);
        zalrerel.zalrerel ts = new zalrerel.zalrerel();
        ts.save2("u", "127.0.0.1", "1", "1", "1", "2026-01-01", "p.jpg", target, url, 90);
        Assert.Equal((20, 40), SizeOf(target));
        File.Delete(target);
        // The server cannot read the missing file and answers with a SOAP fault, after which save2
        // must leave no file behind.
        ts.save2("u", "127.0.0.1", "1", "1", "1", "2026-01-01", "missing.jpg", target, url, 90);
        Assert.False(File.Exists(target));
    }
}
