/*
 * Streaming download handler for UnityWebRequest that collects each received chunk in a
 * MemoryStream. Unity calls ReceiveContentLength when the length is known, ReceiveData for each
 * chunk and CompleteContent at the end. The handler reports progress to OnProgress after every
 * chunk and raises OnDownloadCallBack on completion. GetData returns a copy of everything
 * buffered, and Dispose releases the stream and clears both callbacks.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using System.IO;

namespace ObdaZa                                                       
{  
    public class RunnerDownloadHandler:DownloadHandlerScript                                                        
    {
        /// <summary>
        /// Receives the value of GetProgress, which is the number of bytes buffered so far,
        /// together with the recorded content length.
        /// </summary>
        public Action<float, int> OnProgress;                                                              
        public Action OnDownloadCallBack;  

        /// <summary>
        /// Expected total size: set from ReceiveContentLength, or from the first chunk's length if
        /// data arrives before that call.
        /// </summary>
        int contentLength;                                                          
        MemoryStream buffer;                                                          

        public RunnerDownloadHandler() : base() { }                                                          

        protected override bool ReceiveData(byte[] data, int dataLength)                                                 
        {                                                                               
            // The buffer may already exist from ReceiveContentLength. Only when it does not is it
            // created here, sized to this first chunk, with contentLength taken from that chunk;
            // e.g. a first 4096-byte chunk with no earlier length call gives contentLength 4096.
            if (this.buffer == null)                                                    
            {                                                                               
                this.buffer = new MemoryStream(dataLength);
                contentLength = dataLength;
            }                                                                               

            // MemoryStream grows as needed, so its initial capacity is only a starting size and
            // larger downloads still fit.
            this.buffer.Write(data, 0, dataLength);                                    

            if (this.OnProgress != null)                                               
            {                                                                           
                this.OnProgress(this.GetProgress(), contentLength);                          
            }                                                                               
            return true;                                                                
        }                                                                               

        protected override float GetProgress()                                           
        {                                                                               
            // Returns the byte count written so far, or 0 before any data; e.g. after chunks of
            // 1000 and 500 bytes it returns 1500.
            return this.buffer == null ? 0 : this.buffer.Length;                                         
        }                                                                               

        protected override void ReceiveContentLength(System.Int32 contentLength)        
        {                                                                               
            Debug.Log("contentLength = " + contentLength);
            // If an earlier chunk already created the buffer, it is kept so that data is not lost;
            // the recorded length is still updated.
            if (this.buffer == null)                                                    
            {
                this.buffer = new MemoryStream(contentLength);  
            }
            this.contentLength = contentLength;
        }                                                                               

        protected override byte[] GetData()                                              
        {                                                                               
            // ToArray copies the buffered bytes, so callers get a snapshot; with no data they get
            // an empty array instead of null.
            return this.buffer == null ? new byte[0] : this.buffer.ToArray();                                               
        }                                                                               

        protected override void CompleteContent()                                        
        {                                                                               
            if (this.OnDownloadCallBack != null)
            {                                                                           
                this.OnDownloadCallBack();                                           
            }
        }                                                                               

        public void Dispose()                                                            
        {
            if (this.buffer != null)
            {
                this.buffer.Dispose();
            }
            // Clearing the callbacks means a handler that is still referenced elsewhere no longer
            // calls back into the runner's code.
            OnProgress = null;
            OnDownloadCallBack = null;
        }                                                                               
    }                                                                               

}                                                                                   
