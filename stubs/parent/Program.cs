// Stand-in for the main application, ObrovioRpc's parent: only its part in the exchange. It opens
// the notifications pipe, starts ObrovioRpc with its four arguments, connects to the commands pipe
// and sends each typed line as a KeyInterceptorRequest:
//   test | register ID KEYS [win] | unregister ID | dispose
// It prints each answer, and each shortcut id that ObrovioRpc reports, which it answers as handled.
// Usage: ObrovioParent <path of ObrovioRpc.exe> [legacy mode: true|false, default true]
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Obrovio
{
public static class ParentProgram
{
    public static int Main(string[] args)
    {
        var rpcPath = Path.GetFullPath(args[0]);
        var legacyMode = args.Length > 1 ? args[1] : "true";
        var suffix = Process.GetCurrentProcess().Id;
        var commandsPipeName = "ObrovioRpcCommands" + suffix;
        var notificationsPipeName = "ObrovioRpcNotifications" + suffix;

        using (var notifications = new XNamedPipeServer(notificationsPipeName))
        {
            notifications.Listen(true, Notified, null);

            var rpcArgs = $"{commandsPipeName} {notificationsPipeName} {Process.GetCurrentProcess().ProcessName} {legacyMode}";
            var onMono = Type.GetType("Mono.Runtime") != null;
            var rpc = Process.Start(new ProcessStartInfo(onMono ? "mono" : rpcPath, onMono ? $"\"{rpcPath}\" {rpcArgs}" : rpcArgs) { UseShellExecute = false });
            Console.WriteLine("started " + rpc.Id);

            using (var commands = new XNamedPipeClient(commandsPipeName))
            {
                commands.Connect(15000);
                Console.WriteLine("connected");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var request = Parse(line.Trim());
                    if (request == null)
                    {
                        Console.WriteLine("unknown command: " + line);
                    }
                    else if (request.Command == KeyInterceptorRequest.MessageType.Dispose)
                    {
                        // Dispose has no answer: ObrovioRpc ends.
                        commands.WriteOneWay(request.Serialize());
                        rpc.WaitForExit();
                        Console.WriteLine("exited " + rpc.ExitCode);
                        return 0;
                    }
                    else
                    {
                        var response = KeyInterceptorResponse.Deserialize(commands.Write(request.Serialize()));
                        Console.WriteLine("answer " + response.BoolValue);
                    }
                }
            }
        }
        return 0;
    }

    private static KeyInterceptorRequest Parse(string line)
    {
        var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "test":
                return new KeyInterceptorRequest { Command = KeyInterceptorRequest.MessageType.Test };
            case "dispose":
                return new KeyInterceptorRequest { Command = KeyInterceptorRequest.MessageType.Dispose };
            case "unregister":
                return new KeyInterceptorRequest { Command = KeyInterceptorRequest.MessageType.UnregisterKey, Id = int.Parse(words[1]) };
            case "register":
                var keys = words[2];
                var win = keys.EndsWith(" win");
                if (win)
                {
                    keys = keys.Substring(0, keys.Length - 4);
                }
                return new KeyInterceptorRequest { Command = KeyInterceptorRequest.MessageType.RegisterKey, Id = int.Parse(words[1]), Keys = (Keys)Enum.Parse(typeof(Keys), keys), Win = win };
            default:
                return null;
        }
    }

    private static bool Notified(byte[] requestData, out byte[] responseData)
    {
        var id = KeyInterceptorResponse.Deserialize(requestData).IntValue;
        Console.WriteLine("hotkey " + id);
        responseData = new KeyInterceptorResponse { BoolValue = true }.Serialize();
        return true;
    }
}
}
