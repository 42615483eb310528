/*
 * Runs FileIxdatec against an UploadSiteStub, with the UploadSite setting pointed at the stub's
 * fixed Prefix. Each test gets a new site and temp file. Dispose stops the site so the next test
 * can listen on the same prefix again.
 */
using System;
using System.IO;
using System.Net;
using Stubs;
using TrayApp;
using TrayApp.Properties;
using Xunit;

public class UploadTests : IDisposable
{
    UploadSiteStub site = new UploadSiteStub();
    String file = Path.GetTempFileName();

    public UploadTests()
    {
        site.Start(UploadSiteStub.Prefix);
        Settings.Default["UploadSite"] = UploadSiteStub.Prefix;
    }

    public void Dispose()
    {
        site.Stop();
        File.Delete(file);
    }

    [Fact]
    public void CopiedFileIsUploadedAndServedAtItsLink()
    {
        // The 0, 255 and CR LF bytes must come back unchanged through the stub's multipart
        // handling.
        File.WriteAllBytes(file, new byte[] { 1, 2, 0, 255, 13, 10 });
        var upload = new FileIxdatec(new FileInfo(file));
        Assert.True(upload.UploadChunk());
        // The link as IxdatecStatus builds it.
        var url = string.Format("{0}file/{1}/view", Settings.Default.UploadSite, upload.keyFile);
        Assert.Equal(new byte[] { 1, 2, 0, 255, 13, 10 }, new WebClient().DownloadData(url));
    }

    [Fact]
    public void UploadRefusedWhenTheFileChangedSize()
    {
        File.WriteAllText(file, "abc");
        var upload = new FileIxdatec(new FileInfo(file));
        // The file grows after the upload object is made from it, and UploadChunk must report
        // false.
        File.WriteAllText(file, "abcd");
        Assert.False(upload.UploadChunk());
    }
}
