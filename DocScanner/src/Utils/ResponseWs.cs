/*
 * Generic service response envelope in which Status defaults to "KO" and Message to empty.
 */
using System;

namespace DocScanner.Utils
{
    public class ResponseWs<T>
    {
        public int Code { get; set; }
        public T Data { get; set; }
        public string Status { get; set; } = "KO";
        public string Message { get; set; } = String.Empty;

    }
}
