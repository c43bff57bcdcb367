// Stand-in for the game's servers: the promocode server (TCP 11000) and the banner, market and log web servers (HTTP 80), on 127.0.0.1.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

var options = Enumerable.Range(0, args.Length / 2).ToDictionary(i => args[2 * i], i => args[2 * i + 1]);
var root = Path.GetFullPath(options.GetValueOrDefault("--root", AppContext.BaseDirectory));
var www = Path.Combine(root, "www");
var received = Path.GetFullPath(options.GetValueOrDefault("--received", Path.Combine(root, "received")));
var codes = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(Path.Combine(root, "data", "promocodes.json")));

await Task.WhenAll(Serve(80, Http), Serve(11000, Promo));

async Task Serve(int port, Action<Stream> handle)
{
    var listener = new TcpListener(IPAddress.Loopback, port);
    listener.Start();
    Console.WriteLine($"Listening on 127.0.0.1:{port}");
    while (true)
    {
        var client = await listener.AcceptTcpClientAsync();
        _ = Task.Run(() =>
        {
            try
            {
                handle(client.GetStream());
            }
            catch (Exception e)
            {
                Console.WriteLine($"{port}: {e.Message}");
            }
            client.Dispose();
        });
    }
}

void Promo(Stream stream)
{
    var buffer = new byte[1024];
    var text = "";
    int count;
    while ((count = stream.Read(buffer)) > 0)
    {
        text += Encoding.UTF8.GetString(buffer, 0, count);
        for (int end; (end = text.IndexOf("<EOF>")) >= 0; text = text[(end + 5)..])
        {
            var info = JsonSerializer.Deserialize<ClientInfo>(text[..end]);
            bool success;
            string message;
            lock (codes)
            {
                success = codes.TryGetValue(info.Code ?? "", out var entry) && (entry.DeviceId ??= info.DeviceId) == info.DeviceId;
                message = entry == null ? "CodeNotFound" : success ? entry.Message : "CodeActivateOnOther";
            }
            var answer = JsonSerializer.Serialize(new { Success = success, Message = message });
            Console.WriteLine($"PROMO {info.Code} from {info.DeviceId} -> {answer}");
            stream.Write(Encoding.ASCII.GetBytes(answer + "<EOF>"));
        }
    }
}

void Http(Stream stream)
{
    var request = ReadLine(stream).Split(' ');
    if (request.Length < 2)
    {
        return;
    }
    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    for (string line; (line = ReadLine(stream)) != "";)
    {
        headers[line.Split(':')[0]] = line[(line.IndexOf(':') + 1)..].Trim();
    }
    if (headers.ContainsKey("Expect"))
    {
        stream.Write("HTTP/1.1 100 Continue\r\n\r\n"u8);
    }
    var body = new byte[long.Parse(headers.GetValueOrDefault("Content-Length", "0"))];
    stream.ReadExactly(body);
    var host = headers.GetValueOrDefault("Host", "").Split(':')[0];
    var target = request[1].Split('?', 2);
    var path = Path.GetFullPath(Path.Combine(www, host, Uri.UnescapeDataString(target[0]).TrimStart('/')));
    if (Directory.Exists(path) && target.Length > 1)
    {
        path = Path.GetFullPath(Path.Combine(path, target[1]));
    }
    var status = 404;
    byte[] answer = [];
    if (request[0] is "PUT" or "POST")
    {
        var folder = Path.Combine(received, host, target[0].Trim('/'));
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fffffff}.txt");
        File.WriteAllBytes(file, body);
        (status, answer) = (200, Encoding.UTF8.GetBytes(file));
    }
    else if (path.StartsWith(www + Path.DirectorySeparatorChar) && File.Exists(path))
    {
        (status, answer) = (200, File.ReadAllBytes(path));
    }
    Console.WriteLine($"{request[0]} http://{host}{request[1]} ({body.Length} bytes) -> {status}");
    stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\nContent-Length: {answer.Length}\r\nConnection: close\r\n\r\n"));
    if (request[0] != "HEAD")
    {
        stream.Write(answer);
    }
}

static string ReadLine(Stream stream)
{
    var line = new StringBuilder();
    for (int b; (b = stream.ReadByte()) >= 0 && b != '\n';)
    {
        if (b != '\r')
        {
            line.Append((char)b);
        }
    }
    return line.ToString();
}

class ClientInfo
{
    public string DeviceId { get; set; }
    public string Code { get; set; }
}

class Entry
{
    public string Message { get; set; }
    public string DeviceId { get; set; }
}
