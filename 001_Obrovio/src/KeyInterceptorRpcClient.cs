/*
 * Runs the hotkey side of a two-pipe RPC link. Commands arrive on a named-pipe server, are decoded
 * as KeyInterceptorRequest JSON and applied to an interceptor, and each answer goes back as a
 * serialized KeyInterceptorResponse. Hotkey presses travel the other way: they are written to a
 * second pipe as a client, and a bool reply is read back. The constructor picks the interceptor,
 * Connect then opens both pipes, and Form supplies the window for the message loop.
 */
namespace Obrovio
{
    internal sealed class KeyInterceptorRpcClient : IDisposable
    {
        private static readonly XLogger Logger = new XLogger(nameof(KeyInterceptorRpcClient), true);

        private readonly IKeyInterceptor interceptor;
        private readonly Form form;

        private XNamedPipeServer? commandsPipe = null;
        private XNamedPipeClient? notificationsPipe = null;

        /// <summary>
        /// Legacy mode uses only the form-based interceptor. Otherwise the mixer tries the form
        /// first and the hook second. Either way, the interceptor's Form is kept for the message
        /// loop.
        /// </summary>
        public KeyInterceptorRpcClient(bool shortcutLegacyMode)
        {
            Logger.StartMethod("ctor", nameof(shortcutLegacyMode), shortcutLegacyMode);

            if (shortcutLegacyMode == true)
            {
                var keyInterceptor = new XKeyInterceptorViaForm();
                this.form = keyInterceptor.Form;
                this.interceptor = keyInterceptor;
            }
            else
            {
                var keyInterceptor = new KeyInterceptorMixer();
                this.form = keyInterceptor.Form;
                this.interceptor = keyInterceptor;
            }

            // Routes every press from the chosen interceptor to ProcessHotkey, which relays it
            // over the notifications pipe.
            this.interceptor.HotKey = new HotKeyDel(this.ProcessHotkey);
        }

        public Form Form => this.form;

        public void Connect(string commandsPipeName, string notificationsPipeName)
        {
            Logger.StartMethod(nameof(Connect), nameof(commandsPipeName), commandsPipeName, nameof(notificationsPipeName), notificationsPipeName);

            // The commands server is already listening before the notifications client connects,
            // so requests can arrive whatever happens in the connect call below.
            this.commandsPipe = new XNamedPipeServer(commandsPipeName, false);
            Logger.Debug(nameof(Connect), 1);
            this.commandsPipe.Listen(true, this.CommandReceivedHandler, this.ExceptionHandler);
            Logger.Debug(nameof(Connect), 2);

            this.notificationsPipe = new XNamedPipeClient(notificationsPipeName, false);
            Logger.Debug(nameof(Connect), 3);
            this.notificationsPipe.Connect(1500);
        }

        public void Dispose()
        {
            Logger.StartMethod(nameof(Dispose));

            if (this.commandsPipe != null)
            {
                this.commandsPipe.Dispose();
                this.commandsPipe = null;
            }

            this.interceptor.Dispose();

            // Setting the field to null makes any later ProcessHotkey call return false instead of
            // writing to a released pipe.
            if (this.notificationsPipe != null)
            {
                this.notificationsPipe.Dispose();
                this.notificationsPipe = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns true in every case except the Dispose command, which exits the message loop and
        /// returns false with no response. If the bytes are null or are not valid request JSON, the
        /// exception is logged and responseBytes stays null.
        /// </summary>
        private bool CommandReceivedHandler(byte[] requestBytes, out byte[]? responseBytes)
        {
            Logger.StartMethod(XLoggerLevel.Debug, nameof(CommandReceivedHandler), "requestBytes.Length", requestBytes?.Length);

            responseBytes = null;
            try
            {
                var request = KeyInterceptorRequest.Deserialize(requestBytes!);
                Logger.Debug(nameof(CommandReceivedHandler), 1, "kic", request);

                switch (request.Command)
                {
                    // Test answers true without touching the interceptor.
                    case KeyInterceptorRequest.MessageType.Test:
                    {
                        var response = new KeyInterceptorResponse() { BoolValue = true };
                        responseBytes = response.Serialize();
                        break;
                    }

                    case KeyInterceptorRequest.MessageType.RegisterKey:
                    {
                        var result = interceptor.RegisterHotKey(request.Id, request.Keys, request.Win); 
                        var response = new KeyInterceptorResponse() { BoolValue = result };
                        responseBytes = response.Serialize();
                        break;
                    }

                    case KeyInterceptorRequest.MessageType.UnregisterKey:
                    {
                        var result = interceptor.UnregisterHotKey(request.Id);
                        var response = new KeyInterceptorResponse() { BoolValue = result };
                        responseBytes = response.Serialize();
                        break;
                    }

                    case KeyInterceptorRequest.MessageType.Dispose:
                    {
                        Application.Exit();
                        return false;
                    }

                    // An unknown command value, such as 7, is answered with false rather than an
                    // error.
                    default:
                    {
                        var response = new KeyInterceptorResponse() { BoolValue = false };
                        responseBytes = response.Serialize();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(nameof(CommandReceivedHandler), ex);
            }

            return true;
        }

        private void ExceptionHandler(string pipeName, string location, Exception ex, bool critical)
        {
            Logger.Exception(nameof(ExceptionHandler), ex);
        }

        /// <summary>
        /// Wraps the hotkey id in a response object's IntValue, writes it to the notifications pipe
        /// and returns the BoolValue of the reply. For id 5, the sent JSON carries IntValue 5 and
        /// null for the other two fields. A missing pipe, a failed write, an unreadable reply or a
        /// reply without BoolValue all give false.
        /// </summary>
        private bool ProcessHotkey(int id)
        {
            Logger.StartMethod(nameof(ProcessHotkey), nameof(id), id);

            try
            {
                if (this.notificationsPipe == null)
                {
                    return false;
                }

                var response = new KeyInterceptorResponse() { IntValue = id };
                var requestBytes = response.Serialize();

                var responseBytes = this.notificationsPipe.Write(requestBytes);
                var result = KeyInterceptorResponse.Deserialize(responseBytes!);
                return result.BoolValue!.Value;
            }
            catch (Exception ex)
            {
                Logger.Exception(nameof(ProcessHotkey), ex);
                return false;
            }
        }
    }
}
