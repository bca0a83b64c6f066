/*
 * Defines the JSON messages exchanged over the pipes. Each side converts them to and from UTF-8
 * bytes with the default System.Text.Json options.
 */
using System.Text.Json;

namespace Obrovio
{
    public class KeyInterceptorRequest
    {
        public MessageType Command { get; set; }

        public int Id { get; set; }
        public Keys Keys { get; set; }
        public bool Win { get; set; }

        /// <summary>
        /// Invalid JSON throws. The JSON literal null yields a null reference despite the non-null
        /// return type.
        /// </summary>
        public static KeyInterceptorRequest Deserialize(byte[] data)
        {
            return JsonSerializer.Deserialize<KeyInterceptorRequest>(data)!;
        }

        public byte[] Serialize()
        {
            return JsonSerializer.SerializeToUtf8Bytes(this);
        }

        public override string ToString()
        {
            return XLoggerExtensions.ToString(this);
        }

        /// <summary>
        /// Under default options, enums serialize as their numbers, so these values must stay in
        /// step with the process on the other end of the pipe.
        /// </summary>
        public enum MessageType
        {
            Test = 0,
            RegisterKey = 1,
            UnregisterKey = 2,
            Dispose = 3,
        }
    }


    public class KeyInterceptorResponse
    {
        public bool? BoolValue { get; set; }
        public string? StringValue { get; set; }
        public int? IntValue { get; set; }

        public static KeyInterceptorResponse Deserialize(byte[] data)
        {
            return JsonSerializer.Deserialize<KeyInterceptorResponse>(data)!;
        }

        public byte[] Serialize()
        {
            return JsonSerializer.SerializeToUtf8Bytes(this);
        }

    }
}
