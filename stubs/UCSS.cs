// Stand-in for UCSS's HTTP service (Ucss.UCSS.HTTP): each transaction is a WWW request of the engine stand-in, checked
// once a frame; it ends with the completion callback, the error callback, or the time-out callback after timeOut
// seconds (real time).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ucss
{
    public delegate void EventHandlerHTTPString(string text, string transactionId);
    public delegate void EventHandlerHTTPTexture(Texture texture, string transactionId);
    public delegate void EventHandlerServiceError(string error, string transactionId);
    public delegate void EventHandlerServiceTimeOut(string transactionId);

    public static class UCSS
    {
        public static class HTTP
        {
            class Transaction
            {
                public WWW www;
                public float deadline;
                public Action<WWW, string> completed;
                public EventHandlerServiceError onError;
                public EventHandlerServiceTimeOut onTimeOut;
            }

            static readonly Dictionary<string, Transaction> transactions = new Dictionary<string, Transaction>();

            static HTTP()
            {
                Engine.OnFrame += Poll;
                Engine.OnReset += () => transactions.Clear();
            }

            static string Start(string url, Action<WWW, string> completed, EventHandlerServiceError onError, EventHandlerServiceTimeOut onTimeOut, int timeOut)
            {
                string id = Guid.NewGuid().ToString();
                transactions[id] = new Transaction
                {
                    www = new WWW(url), completed = completed, onError = onError, onTimeOut = onTimeOut,
                    deadline = timeOut > 0 ? Time.unscaledTime + timeOut : float.MaxValue
                };
                return id;
            }

            static void Poll()
            {
                foreach (var pair in transactions.ToList())
                {
                    Transaction t = pair.Value;
                    try
                    {
                        if (t.www.isDone)
                        {
                            transactions.Remove(pair.Key);
                            if (t.www.error != null) t.onError?.Invoke(t.www.error, pair.Key);
                            else t.completed(t.www, pair.Key);
                        }
                        else if (Time.unscaledTime > t.deadline)
                        {
                            transactions.Remove(pair.Key);
                            t.onTimeOut?.Invoke(pair.Key);
                        }
                    }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            public static string GetString(string url, EventHandlerHTTPString onCompleteDelegate, EventHandlerServiceError onErrorDelegate,
                EventHandlerServiceTimeOut onTimeOutDelegate, int timeOut)
            {
                return Start(url, (www, id) => onCompleteDelegate?.Invoke(www.text, id), onErrorDelegate, onTimeOutDelegate, timeOut);
            }

            // A reply that is not an image is an error.
            public static string GetTexture(string url, EventHandlerHTTPTexture onCompleteDelegate, EventHandlerServiceError onErrorDelegate,
                EventHandlerServiceTimeOut onTimeOutDelegate, int timeOut)
            {
                return Start(url, (www, id) =>
                {
                    Texture2D texture = www.texture;
                    if (texture == null) onErrorDelegate?.Invoke("The downloaded data is not an image", id);
                    else onCompleteDelegate?.Invoke(texture, id);
                }, onErrorDelegate, onTimeOutDelegate, timeOut);
            }

            public static void RemoveTransaction(string transactionId)
            {
                if (transactionId != null) transactions.Remove(transactionId);
            }
        }
    }
}
