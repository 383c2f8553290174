// Stands in for UnityEngine.WWW. A plain path or a file:// url is read from disk at once. An http(s)
// url is fetched on a background thread through EngineHost.Proxy (the http_proxy setting); with
// EngineHost.Reachability NotReachable it fails as a device without network does, and with no proxy
// it fails as a host that cannot be found. A coroutine can yield it (it resumes once isDone).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private readonly string mUrl;
        private readonly ManualResetEvent mDoneEvent = new ManualResetEvent(false);
        private volatile bool mIsDone;
        private byte[] mBytes;
        private string mError;
        private string mText;
        private HttpWebRequest mRequest;

        public WWW(string url)
        {
            mUrl = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                if (EngineHost.Reachability == NetworkReachability.NotReachable)
                {
                    Complete(null, "Cannot connect to destination host");
                    return;
                }
                // The addresses in the game's code are never called: without a proxy the request
                // fails as one to a host that cannot be found.
                if (EngineHost.Proxy == null)
                {
                    Complete(null, "Cannot resolve destination host");
                    return;
                }
                mRequest = (HttpWebRequest)WebRequest.Create(url);
                mRequest.Proxy = new WebProxy(EngineHost.Proxy.Contains("://") ? EngineHost.Proxy : "http://" + EngineHost.Proxy);
                mRequest.Timeout = 20000;
                // One connection a request, as the server closes each after its answer.
                mRequest.KeepAlive = false;
                Thread thread = new Thread(Fetch);
                thread.IsBackground = true;
                thread.Start();
                return;
            }
            // "file:///" + an absolute path (as the game builds it) names that path too.
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            if (File.Exists(path))
            {
                Complete(File.ReadAllBytes(path), null);
            }
            else
            {
                Complete(null, "Couldn't open file " + path);
            }
        }

        private void Fetch()
        {
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)mRequest.GetResponse())
                {
                    Complete(ReadAll(response), null);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                Complete(null, response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message);
            }
            catch (Exception e)
            {
                Complete(null, e.Message);
            }
        }

        private static byte[] ReadAll(WebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private void Complete(byte[] bytes, string error)
        {
            mBytes = bytes ?? new byte[0];
            mError = error;
            mIsDone = true;
            mDoneEvent.Set();
        }

        // For the frame loop: gives a running request up to 20 s of real time to finish.
        internal bool WaitDone()
        {
            mDoneEvent.WaitOne(20000);
            return mIsDone;
        }

        public string url
        {
            get { return mUrl; }
        }

        public bool isDone
        {
            get { return mIsDone; }
        }

        // null when the load succeeded.
        public string error
        {
            get { return mIsDone ? mError : null; }
        }

        // The bytes as UTF-8 (a byte order mark dropped).
        public string text
        {
            get
            {
                if (!mIsDone)
                {
                    return "";
                }
                if (mText == null)
                {
                    int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
                    mText = Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
                }
                return mText;
            }
        }

        // Stops a running request.
        public void Dispose()
        {
            if (mRequest != null && !mIsDone)
            {
                mRequest.Abort();
            }
        }
    }
}
