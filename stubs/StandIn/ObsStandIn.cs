// Stand-in for OBS's websocket server (obs-websocket 5): it answers the messages the dashboard's
// OBSComponent sends and nothing more. Hello carries an authentication block when a password is
// set (--obs-password); Identify is checked against it; GetSceneList and GetSceneItemList answer
// from the scenes of data/obs.json; SetInputSettings keeps the text of the input and prints it.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public static class ObsStandIn
{
    public static async Task Serve(HttpContext context, string? password, JsonArray scenes, ConcurrentDictionary<string, string> inputTexts)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        using var ws = await context.WebSockets.AcceptWebSocketAsync();
        string salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        string challenge = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        var hello = new JsonObject { ["obsWebSocketVersion"] = "5.0.0", ["rpcVersion"] = 1 };
        if (password is not null)
        {
            hello["authentication"] = new JsonObject { ["challenge"] = challenge, ["salt"] = salt };
        }
        await Send(ws, 0, hello);

        var buffer = new byte[65536];
        while (ws.State == WebSocketState.Open)
        {
            var result = await ws.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                break;
            }

            var message = JsonNode.Parse(buffer.AsSpan(0, result.Count))!;
            var d = message["d"]!;
            switch ((int)message["op"]!)
            {
                case 1:
                    if (password is not null && (string?)d["authentication"] != Hash(Hash(password + salt) + challenge))
                    {
                        await ws.CloseAsync((WebSocketCloseStatus)4009, "Authentication failed.", CancellationToken.None);
                        break;
                    }
                    await Send(ws, 2, new JsonObject { ["negotiatedRpcVersion"] = 1 });
                    break;
                case 6:
                    string requestType = (string)d["requestType"]!;
                    var requestData = d["requestData"];
                    JsonNode? responseData = null;
                    if (requestType == "GetSceneList")
                    {
                        responseData = new JsonObject
                        {
                            ["scenes"] = new JsonArray(scenes.Select((s, i) => (JsonNode)new JsonObject { ["sceneIndex"] = i, ["sceneName"] = s!["sceneName"]!.DeepClone() }).ToArray())
                        };
                    }
                    else if (requestType == "GetSceneItemList")
                    {
                        // A scene name not in the list gives an empty item list with a success
                        // status in this stub, whereas obs-websocket answers with a failed request
                        // when the scene can't be found.
                        var scene = scenes.FirstOrDefault(s => (string?)s!["sceneName"] == (string?)requestData?["sceneName"]);
                        responseData = new JsonObject { ["sceneItems"] = scene?["sceneItems"]!.DeepClone() ?? new JsonArray() };
                    }
                    else if (requestType == "SetInputSettings")
                    {
                        string inputName = (string)requestData!["inputName"]!;
                        string text = (string?)requestData["inputSettings"]?["text"] ?? string.Empty;
                        inputTexts[inputName] = text;
                        Console.WriteLine($"{inputName} = {text}");
                    }
                    // Every request, including a request type the stub does not handle, is
                    // answered with result true and code 100 here; obs-websocket reports an
                    // unknown request type as a failed request.
                    await Send(ws, 7, new JsonObject
                    {
                        ["requestType"] = requestType,
                        ["requestId"] = d["requestId"]!.DeepClone(),
                        ["requestStatus"] = new JsonObject { ["result"] = true, ["code"] = 100 },
                        ["responseData"] = responseData,
                    });
                    break;
            }
        }
    }

    private static string Hash(string input) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

    private static Task Send(WebSocket ws, int op, JsonObject d) =>
        ws.SendAsync(Encoding.UTF8.GetBytes(new JsonObject { ["op"] = op, ["d"] = d }.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
}
