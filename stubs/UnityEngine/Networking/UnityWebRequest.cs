// Stands in for the engine: web requests. No network is reachable from the player, so every request
// completes (on the next frame) with a connection error.
using System;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandler
    {
        public string text => "";
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        Action<AsyncOperation> m_Completed;

        /// <summary>Raised on the frame after the request was sent; at once if it is already done.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            isDone = true;
            m_Completed?.Invoke(this);
        }
    }

    public sealed class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError }

        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode => 0;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, string postData, string contentType) => new UnityWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            EngineHost.NextFrame(() =>
            {
                result = Result.ConnectionError;
                error = "Cannot resolve destination host";
                op.Complete();
            });
            return op;
        }

        public void Dispose() { }
    }
}
