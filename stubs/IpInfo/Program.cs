// Local replacement of the IP geolocation service (ip-city look-ups) that the Player Manager's detailed /ip asks.
// Usage: dotnet IpInfo.dll PORT RANGES_FILE
// Listens on http://127.0.0.1:PORT/v3/ip-city/ and answers ?key=..&ip=..&format=json with the location of the
// first range that holds the IP. RANGES_FILE has one range a line ('#' starts a comment):
//   FIRST-LAST | CountryCode | CountryName | RegionName | CityName | ZipCode | Latitude | Longitude | TimeZone
//   81.2.69.0-81.2.69.255 | GB | United Kingdom | England | London | EC1A | 51.5 | -0.12 | +00:00
// An IP that no range holds (or that is no IPv4 address) is answered with statusCode "ERROR".
using System.Net;
using System.Text;
using System.Text.Json;

if (args.Length < 2 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("Usage: dotnet IpInfo.dll PORT RANGES_FILE");
    return 1;
}

var ranges = File.ReadAllLines(args[1])
    .Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0)
    .Select(l => l.Split('|').Select(f => f.Trim()).ToArray())
    .Select(f => (First: ToNumber(f[0].Split('-')[0]), Last: ToNumber(f[0].Split('-')[1]), Fields: f))
    .ToList();

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/v3/ip-city/");
listener.Start();
Console.WriteLine($"IpInfo listening on http://127.0.0.1:{port}/v3/ip-city/ with {ranges.Count} ranges.");

while (true)
{
    var context = listener.GetContext();
    var ip = context.Request.QueryString["ip"] ?? "";
    var number = ToNumber(ip);
    var range = ranges.FirstOrDefault(r => number != null && number >= r.First && number <= r.Last);
    object answer = range.Fields == null
        ? new { statusCode = "ERROR", statusMessage = number == null ? "Invalid IP address." : "IP address not found.", ipAddress = ip }
        : new
        {
            statusCode = "OK", statusMessage = "", ipAddress = ip, countryCode = range.Fields[1], countryName = range.Fields[2], regionName = range.Fields[3],
            cityName = range.Fields[4], zipCode = range.Fields[5], latitude = range.Fields[6], longitude = range.Fields[7], timeZone = range.Fields[8],
        };
    var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
    Console.WriteLine($"{ip} -> {(range.Fields == null ? "ERROR" : range.Fields[4])}");
}

static uint? ToNumber(string ip)
    => IPAddress.TryParse(ip.Trim(), out var address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
        ? (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(address.GetAddressBytes())) : null;
