// Stand-in of the game server: a small HTTP server on loopback that answers the requests of the scripts in
// src/ from the players, castles and unit configs in data.json. Changes live in memory for the life of the
// process. Every body is gzip-compressed JSON with no Content-Encoding header; errors are {title, message, code}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Geotropolis;
using LitJson;

public class GameServer
{
    public class Player
    {
        public string name;
        public string password;
        public string castle;
        public bool survey;
        public List<Question> answers;
    }

    public class CastleData : CastleInfo
    {
        public ResourceContainer warehouse;
        public List<Building> buildings;
        public List<Unit> deployed;
        public List<Training> trainings;
    }

    public class Data
    {
        public List<Player> players;
        public List<CastleData> castles;
        public List<UnitConfig> configs;
        public bool shopEnabled;
        public int newMessages;
        public string version;
    }

    public readonly Data data;
    private readonly HttpListener listener = new HttpListener();

    public GameServer(int port)
    {
        data = JsonMapper.ToObject<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
        listener.Prefixes.Add("http://localhost:" + port + "/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        new GameServer(port).start();
        Console.WriteLine("Game server stand-in listening on http://localhost:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void start()
    {
        listener.Start();
        new Thread(serve) { IsBackground = true }.Start();
    }

    public void stop()
    {
        listener.Close();
    }

    private void serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                try
                {
                    answer(context.Request, context.Response);
                }
                catch (Exception e) when (!(e is ObjectDisposedException))
                {
                    send(context.Response, 500, error("Server error", e.Message, 500));
                }
                context.Response.Close();
            }
            catch (ObjectDisposedException)
            {
                // The listener has answered this request itself, such as a 411 for a body without a length.
            }
        }
    }

    private void answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        Player player = authorize(request.Headers["Authorization"]);
        if (player == null)
        {
            send(response, 401, error("Unauthorized", "Username or password incorrect.", 401));
            return;
        }
        CastleData castle = findCastle(player.castle);
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        switch (request.HttpMethod + " " + request.Url.AbsolutePath)
        {
            case "GET /player":
                if (request.Headers["X-Version"] != data.version)
                {
                    send(response, 400, error("Update required", "Please update the game to version " + data.version + ".", 400));
                    return;
                }
                response.Headers["X-CNT-NEW-MESSAGES"] = data.newMessages + "";
                response.Headers["X-SURVEY-AVAILABLE"] = player.survey ? "true" : "false";
                send(response, 200, null);
                return;
            case "GET /locations/castles":
                castlesAround(request, response);
                return;
            case "GET /highscore":
                int place;
                int page = int.TryParse(request.QueryString["place"], out place) ? Math.Max(place - 1, 0) / 10 : 0;
                send(response, 200, data.castles.Where(c => c.score.place > page * 10 && c.score.place <= page * 10 + 10)
                    .OrderBy(c => c.score.place).Select(info).ToList());
                return;
            case "GET /castle":
                send(response, 200, new Castle { warehouse = castle.warehouse, buildings = castle.buildings });
                return;
            case "GET /units":
                send(response, 200, new Units { configs = data.configs, deployed = castle.deployed, trainings = castle.trainings });
                return;
            case "POST /units/trainings":
                train(castle, read<Unit>(request), response);
                return;
            case "POST /missions/trades":
                trade(castle, read<CreateTrade>(request), response);
                return;
            case "POST /missions/scouts":
                CreateEspionage espionage = read<CreateEspionage>(request);
                if (findCastle(espionage.targetCastleId) == null || !takeUnits(castle, "Scout", espionage.scout.quantity))
                {
                    send(response, 400, error("Espionage failed", "Not enough scouts or no such castle.", 400));
                    return;
                }
                send(response, 201, null);
                return;
            case "GET /features/Shop":
                send(response, data.shopEnabled ? 200 : 204, null);
                return;
            case "POST /orders":
                order(castle, read<Order>(request), response);
                return;
            case "POST /survey":
                player.answers = read<Survey>(request).questions;
                player.survey = false;
                send(response, 201, null);
                return;
        }
        if (request.HttpMethod == "GET" && path.Length == 3 && path[0] == "castle" && path[2] == "duration" && findCastle(path[1]) != null)
        {
            send(response, 200, new Duration { duration = XmlConvert.ToString(travelTime(castle, findCastle(path[1]))) });
        }
        else if (request.HttpMethod == "PUT" && path.Length == 2 && path[0] == "buildings")
        {
            Building building = castle.buildings.Find(b => b.id == path[1]);
            if (building == null || !pay(castle.warehouse, building.cost, 1))
            {
                send(response, 400, error("Upgrade failed", "Unknown building or not enough resources.", 400));
                return;
            }
            building.level++;
            send(response, 200, building);
        }
        else
        {
            send(response, 404, error("Not found", "No such resource.", 404));
        }
    }

    private Player authorize(string authorization)
    {
        try
        {
            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length)));
            return data.players.Find(p => credentials == p.name + ":" + p.password);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private CastleData findCastle(string id)
    {
        return data.castles.Find(c => c.id == id);
    }

    private static CastleInfo info(CastleData castle)
    {
        return new CastleInfo { id = castle.id, ownerId = castle.ownerId, ownerName = castle.ownerName, type = castle.type, score = castle.score, position = castle.position };
    }

    /// <summary>
    /// The castles within the part of the world that the zoom level shows around lat and long.
    /// </summary>
    private void castlesAround(HttpListenerRequest request, HttpListenerResponse response)
    {
        double latitude, longitude;
        int zoom;
        if (!double.TryParse(request.QueryString["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
            || !double.TryParse(request.QueryString["long"], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
        {
            send(response, 400, error("Bad request", "lat and long must be numbers.", 400));
            return;
        }
        int.TryParse(request.QueryString["zoom"], out zoom);
        double span = 360 / Math.Pow(2, zoom);
        send(response, 200, data.castles.Where(c => Math.Abs(c.position.latitude - latitude) <= span / 2 && Math.Abs(c.position.longitude - longitude) <= span)
            .Select(info).ToList());
    }

    /// <summary>
    /// A donkey's pace, 5 km/h, over the great-circle distance between the two castles.
    /// </summary>
    private static TimeSpan travelTime(CastleData from, CastleData to)
    {
        double lat1 = from.position.latitude * Math.PI / 180, lat2 = to.position.latitude * Math.PI / 180;
        double dLat = lat2 - lat1, dLong = (to.position.longitude - from.position.longitude) * Math.PI / 180;
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLong / 2), 2);
        double kilometres = 2 * 6371 * Math.Asin(Math.Sqrt(a));
        return TimeSpan.FromSeconds(Math.Round(kilometres / 5 * 3600));
    }

    /// <summary>
    /// Takes quantity x cost from the warehouse, or nothing when it can't pay all of it.
    /// </summary>
    private static bool pay(ResourceContainer warehouse, ResourceContainer cost, int quantity)
    {
        if (cost.wood * quantity > warehouse.wood || cost.stone * quantity > warehouse.stone || cost.gold * quantity > warehouse.gold)
        {
            return false;
        }
        warehouse.wood -= cost.wood * quantity;
        warehouse.stone -= cost.stone * quantity;
        warehouse.gold -= cost.gold * quantity;
        return true;
    }

    private static bool takeUnits(CastleData castle, string id, int quantity)
    {
        Unit unit = castle.deployed.Find(u => u.id == id);
        if (quantity < 1 || unit == null || unit.quantity < quantity)
        {
            return false;
        }
        unit.quantity -= quantity;
        return true;
    }

    /// <summary>
    /// The training finishes quantity x the unit's training duration, less the barracks bonus, from now.
    /// </summary>
    private void train(CastleData castle, Unit unit, HttpListenerResponse response)
    {
        UnitConfig config = data.configs.Find(c => c.id == unit.id);
        if (config == null || unit.quantity < 1 || !pay(castle.warehouse, config.cost, unit.quantity))
        {
            send(response, 400, error("Not enough resources", "The warehouse can't pay for " + unit.quantity + " " + unit.id + ".", 400));
            return;
        }
        double bonus = double.Parse(castle.buildings.Find(b => b.id == "Barracks").bonus, CultureInfo.InvariantCulture);
        double milliseconds = XmlConvert.ToTimeSpan(config.trainingDuration).TotalMilliseconds * unit.quantity * (100 - bonus) / 100;
        string finishedAt = DateTime.UtcNow.AddMilliseconds(milliseconds).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        castle.trainings.Add(new Training { unit = unit, finishedAt = finishedAt });
        send(response, 200, castle.trainings);
    }

    private void trade(CastleData castle, CreateTrade trade, HttpListenerResponse response)
    {
        int capacity = data.configs.Find(c => c.id == "Donkey").capacity * trade.donkey.quantity;
        ResourceContainer resources = trade.resources;
        if (findCastle(trade.targetCastleId) == null || resources.wood + resources.stone + resources.gold > capacity
            || castle.deployed.Find(u => u.id == "Donkey").quantity < trade.donkey.quantity || !pay(castle.warehouse, resources, 1))
        {
            send(response, 400, error("Trade failed", "Not enough donkeys or resources, or no such castle.", 400));
            return;
        }
        takeUnits(castle, "Donkey", trade.donkey.quantity);
        send(response, 201, null);
    }

    /// <summary>
    /// Credits the product that the sku names, such as wood_1000 or bundle_1000 (of each resource).
    /// </summary>
    private void order(CastleData castle, Order order, HttpListenerResponse response)
    {
        if (new[] { order.transactionId, order.price, order.currency, order.sku, order.token }.Any(string.IsNullOrEmpty))
        {
            send(response, 500, error("Order failed", "The order misses a field.", 500));
            return;
        }
        string[] sku = order.sku.Split('_');
        int amount = int.Parse(sku[1]);
        castle.warehouse.wood += sku[0] == "wood" || sku[0] == "bundle" ? amount : 0;
        castle.warehouse.stone += sku[0] == "stone" || sku[0] == "bundle" ? amount : 0;
        castle.warehouse.gold += sku[0] == "gold" || sku[0] == "bundle" ? amount : 0;
        send(response, 200, new Castle { warehouse = castle.warehouse, buildings = castle.buildings });
    }

    private static T read<T>(HttpListenerRequest request)
    {
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            return JsonMapper.ToObject<T>(reader.ReadToEnd());
        }
    }

    private static Error error(string title, string message, int code)
    {
        return new Error { title = title, message = message, code = code };
    }

    private static void send(HttpListenerResponse response, int status, object body)
    {
        response.StatusCode = status;
        if (body == null)
        {
            return;
        }
        MemoryStream compressed = new MemoryStream();
        using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
        {
            byte[] json = Encoding.UTF8.GetBytes(JsonMapper.ToJson(body));
            gzip.Write(json, 0, json.Length);
        }
        byte[] bytes = compressed.ToArray();
        response.ContentType = "application/json; charset=UTF-8";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
