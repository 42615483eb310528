/*
 * Uploads one local file to the configured site in two requests. The constructor sends the file's
 * name and size and keeps the keys from the reply. UploadChunk then sends the file's contents
 * under those keys and reports whether the site accepted it.
 */
using System;
using System.Text;

namespace TrayApp
{
    class FileIxdatec
    {
        System.IO.FileInfo file;
        public string keyUpload;
        public string keyFile;
        public int position;

        public FileIxdatec(System.IO.FileInfo _file)
        {
            file = _file;

            using (var client = new System.Net.WebClient())
            {
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                string result = client.UploadString(Properties.Settings.Default.UploadSite + "prep-upload", Newtonsoft.Json.JsonConvert.SerializeObject(new { fileSize =file.Length, fileName = file.Name }));
                // Copies the JSON reply's values onto this object's public fields whose names
                // match, such as keyUpload and keyFile.
                Newtonsoft.Json.JsonConvert.PopulateObject(result, this);
            }
        }

        public bool UploadChunk()
        {
            using (var client = new System.Net.WebClient())
            {
                string url = string.Format("{3}data-upload?position={0}&keyUpload={1}&keyFile={2}&", 0, keyUpload, keyFile, Properties.Settings.Default.UploadSite);
                byte[] response = client.UploadFile(url, file.FullName);

                // Only a reply that begins with exactly this text counts as success.
                return System.Text.Encoding.UTF8.GetString(response).StartsWith("{\"ok\":true,");
            }
        }
    }
}
