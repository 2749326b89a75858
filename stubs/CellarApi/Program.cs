// Stand-in for the Cellar API (the ZENVARIX REST server): serves every route the app's Refit interfaces call,
// from seed data in Data/*.json; members' changes live in memory for the life of the process.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public static class Program
{
    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:5080";
        for (int i = 0; i < args.Length; i++)
            if (args[i].StartsWith("--urls=")) url = args[i].Substring(7);
            else if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
        var app = CellarServer.Start(url);
        Console.WriteLine($"[CellarApi] listening on {url} (also under {url.TrimEnd('/')}/dev); Ctrl+C stops");
        app.WaitForShutdown();
    }
}

public static class CellarServer
{
    public static WebApplication Start(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        new Cellar(Path.Combine(Path.GetDirectoryName(typeof(CellarServer).Assembly.Location), "Data")).Map(app);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}

class ApiError : Exception
{
    public int Status; public string Code;
    public ApiError(int status, string code, string userMessage) : base(userMessage) { Status = status; Code = code; }
}

class Cellar
{
    static readonly JsonNodeOptions NodeOpts = new() { PropertyNameCaseInsensitive = true };
    readonly SemaphoreSlim gate = new(1, 1);
    readonly JsonArray stores;
    readonly JsonObject catalog;
    readonly List<JsonObject> members = new();
    readonly Dictionary<string, (string card, DateTime expires)> accessTokens = new();
    readonly Dictionary<string, HashSet<string>> staleCache = new();   // card -> cache-key prefixes the app holds stale
    readonly int tokenSeconds = int.TryParse(Environment.GetEnvironmentVariable("CELLAR_TOKEN_SECONDS"), out var s) ? s : 3600;

    public Cellar(string dataDir)
    {
        JsonNode Load(string name) => Relative(JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name))));
        stores = (JsonArray)Load("stores.json");
        catalog = (JsonObject)Load("catalog.json");
        foreach (JsonObject m in (JsonArray)Load("members.json")) members.Add(Defaults(m));
        foreach (JsonObject st in stores)
            foreach (JsonObject e in (JsonArray)(st["events"] ??= new JsonArray()))
            {
                var start = Date(e["startDate"]).Value;
                var dur = TimeSpan.Parse((string)e["duration"] ?? "02:00:00", CultureInfo.InvariantCulture);
                e["date"] = Iso(start.Date);
                e["dateString"] = start.ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture);
                e["startTimeString"] = dur >= TimeSpan.FromDays(1).Subtract(TimeSpan.FromSeconds(1)) ? "All Day" : start.ToString("h:mm tt", CultureInfo.InvariantCulture);
            }
    }

    // "@-3" / "@+2T19:30" in the seed mean "today plus n days (at that time)", so dates stay current.
    static JsonNode Relative(JsonNode n)
    {
        if (n is JsonObject o) foreach (var k in o.Select(p => p.Key).ToList()) { var r = Relative(o[k]); if (r != o[k]) o[k] = r; }
        else if (n is JsonArray a) for (int i = 0; i < a.Count; i++) { var r = Relative(a[i]); if (r != a[i]) a[i] = r; }
        else if (n is JsonValue v && v.TryGetValue(out string str) && Regex.Match(str, @"^@([+-]?\d+)(?:T(\d\d:\d\d))?$") is { Success: true } m)
            return Iso(DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).Add(m.Groups[2].Success ? TimeSpan.Parse(m.Groups[2].Value) : TimeSpan.Zero));
        return n;
    }

    static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    static DateTime? Date(JsonNode n) => n == null ? null : DateTime.Parse((string)n, CultureInfo.InvariantCulture);
    static string Str(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) ? s?.Trim() : n?.ToString();
    static int? Int(JsonNode n) => n is JsonValue v ? (v.TryGetValue(out int i) ? i : int.TryParse(Str(n), out i) ? i : null) : null;
    static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    static bool IsEmail(string s) => Regex.IsMatch(s ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    static ApiError Fail(int status, string code, string message) => new(status, code, message);

    static JsonObject Defaults(JsonObject m)
    {
        foreach (var k in new[] { "badges", "transactions", "challenges", "beers", "foods", "visitedStores", "referrals", "refreshTokens", "checkIns" })
            m[k] ??= new JsonArray();
        foreach (var k in new[] { "ratings", "tastingNotes" }) m[k] ??= new JsonObject();
        m["rewards"] ??= new JsonObject { ["upcoming"] = new JsonArray(), ["available"] = new JsonArray() };
        m["tokens"] ??= 0; m["points"] ??= 0;
        m["anniversary"] ??= Iso(DateTime.Today);
        m["cardFormatted"] = Formatted((string)m["cardNumber"]);
        return m;
    }

    static string Formatted(string card) => card.Length == 14 ? $"{card[..5]} {card.Substring(5, 4)} {card[9..]}"
        : string.Join(" ", Enumerable.Range(0, (card.Length + 3) / 4).Select(i => card.Substring(i * 4, Math.Min(4, card.Length - i * 4))));

    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static IResult Json(JsonNode n, int status = 200) => Results.Text(n?.ToJsonString(Out) ?? "null", "application/json", Encoding.UTF8, status);

    static JsonObject ErrorBody(int status, string code, string message, string detail = null) => new()
    { ["statusCode"] = status, ["errorCode"] = code, ["userMessage"] = message, ["errorMessage"] = detail ?? message };

    static async Task<JsonObject> Body(HttpRequest req)
    {
        try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync(), NodeOpts) as JsonObject ?? throw new FormatException(); }
        catch (Exception) { throw Fail(400, "request.invalid_body", "The request could not be read."); }
    }

    // ---------------------------------------------------------------- catalogue and stores
    JsonObject Find(string list, string idName, int id) => ((JsonArray)catalog[list]).OfType<JsonObject>().FirstOrDefault(o => Int(o[idName]) == id);

    bool IsHomeStore(int id) => stores.OfType<JsonObject>().Any(s => Int(s["storeId"]) == id && !(bool)(s["displayComingSoon"] ?? false));

    JsonObject Store(int id) => stores.OfType<JsonObject>().FirstOrDefault(s => Int(s["storeId"]) == id)
        ?? throw Fail(404, "store.not_found", $"We couldn't find a store with the id {id}.");

    static JsonObject StoreOut(JsonObject s)
    {
        var o = (JsonObject)s.DeepClone();
        foreach (var k in new[] { "beers", "food", "alcohol", "events", "international" }) o.Remove(k);
        return o;
    }

    JsonObject Beer(int beerId, JsonArray packages)
    {
        var b = (JsonObject)(Find("beers", "beerId", beerId) ?? throw Fail(404, "beer.not_found", $"We couldn't find a beer with the id {beerId}.")).DeepClone();
        b["packages"] = packages;
        return b;
    }

    JsonObject Package(int packageId, JsonObject extra)
    {
        var p = new JsonObject { ["packageId"] = packageId, ["packageName"] = (string)Find("packages", "packageId", packageId)?["packageName"] };
        foreach (var kv in extra) p[kv.Key] = kv.Value?.DeepClone();
        return p;
    }

    JsonArray StoreBeers(JsonObject store) => new(((JsonObject)store["beers"] ?? new JsonObject()).Select(kv => (JsonNode)Beer(int.Parse(kv.Key),
        new JsonArray(((JsonObject)kv.Value).Select(p => (JsonNode)Package(int.Parse(p.Key), new JsonObject
        { ["price"] = (double)p.Value, ["displayPrice"] = ((double)p.Value).ToString("$0.00", CultureInfo.InvariantCulture) })).ToArray()))).ToArray());

    // A beer with one store's packages (the first store that pours it), for payloads outside a store list.
    JsonObject AnyBeer(int beerId) => Beer(beerId, new JsonArray(stores.OfType<JsonObject>().Select(StoreBeers)
        .SelectMany(a => a.OfType<JsonObject>()).FirstOrDefault(b => Int(b["beerId"]) == beerId)?["packages"]?.AsArray().Select(p => p.DeepClone()).ToArray() ?? []));

    JsonObject Food(int foodId, bool showPrice = true)
    {
        foreach (var menu in (JsonObject)catalog["food"])
            foreach (JsonObject f in (JsonArray)menu.Value)
                if (Int(f["foodId"]) == foodId) { var c = (JsonObject)f.DeepClone(); c["showPrice"] = showPrice; return c; }
        throw Fail(404, "food.not_found", $"We couldn't find a food item with the id {foodId}.");
    }

    // ---------------------------------------------------------------- members
    JsonObject Member(string username)
    {
        username = username?.Trim() ?? "";
        return username.Contains('@') ? members.FirstOrDefault(m => string.Equals((string)m["emailAddress"], username, StringComparison.OrdinalIgnoreCase))
            : Digits(username) is { Length: > 0 } d ? members.FirstOrDefault(m => (string)m["cardNumber"] == d) : null;
    }

    JsonObject Token(JsonObject m, string refreshToken = null)
    {
        var access = Guid.NewGuid().ToString("N");
        accessTokens[access] = ((string)m["cardNumber"], DateTime.UtcNow.AddSeconds(tokenSeconds));
        if (refreshToken == null) ((JsonArray)m["refreshTokens"]).Add(refreshToken = Guid.NewGuid().ToString("N"));
        return new JsonObject
        {
            ["cardNumber"] = (string)m["cardNumber"], ["accessToken"] = access, ["refreshToken"] = refreshToken,
            ["username"] = (string)m["emailAddress"], ["accessTokenExpiresIn"] = tokenSeconds,
            ["memberName"] = FullName(m), ["cardFormatted"] = (string)m["cardFormatted"]
        };
    }

    static string FullName(JsonObject m) => $"{m["firstName"]} {m["lastName"]}".Trim();

    JsonObject Authorized(HttpContext c)
    {
        var access = c.Request.Headers["access-token"].ToString();
        var card = Digits(c.Request.Headers["client-id"].ToString());
        if (access.Length == 0 || !accessTokens.TryGetValue(access, out var t) || t.card != card || t.expires < DateTime.UtcNow)
            throw Fail(401, "authorization.invalid_token", "You have been logged out of your loyalty account, please sign back in.");
        return members.First(m => (string)m["cardNumber"] == card);
    }

    // x-zenvarix-nocache: after a member's data changed, tell the app (on a later GET) which cached key prefix to drop.
    void MarkStale(JsonObject m, string prefix) =>
        (staleCache.TryGetValue((string)m["cardNumber"], out var set) ? set : staleCache[(string)m["cardNumber"]] = new()).Add(prefix);

    void ClearStale(HttpContext c, JsonObject m, string ownKey)
    {
        if (!staleCache.TryGetValue((string)m["cardNumber"], out var set)) return;
        set.Remove(ownKey ?? "");
        var next = set.FirstOrDefault();
        if (next == null) return;
        set.Remove(next);
        c.Response.Headers["x-zenvarix-nocache"] = next;
    }

    JsonArray LoyaltyBeers(JsonObject m) => new(((JsonArray)m["beers"]).OfType<JsonObject>().Select(mb =>
    {
        var pk = ((JsonArray)mb["packages"]).OfType<JsonObject>().Select(p => Package((int)p["packageId"], new JsonObject { ["datePurchased"] = (string)p["datePurchased"] })).ToList();
        var b = Beer((int)mb["beerId"], new JsonArray(pk.ToArray()));
        b["lastLoyaltyPurchase"] = pk.Select(p => (string)p["datePurchased"]).Where(d => d != null).Max();
        return (JsonNode)b;
    }).ToArray());

    JsonObject Profile(JsonObject m)
    {
        var home = stores.OfType<JsonObject>().FirstOrDefault(s => Int(s["storeId"]) == Int(m["homeStoreId"]));
        var p = new JsonObject { ["fullName"] = FullName(m) };
        foreach (var k in new[] { "firstName", "lastName", "cardNumber", "cardFormatted", "emailAddress", "phoneNumber", "address1", "address2", "city",
                                  "stateProvince", "postalCode", "birthday", "tokens", "points", "homeStoreId", "anniversary", "badges" })
            if (m[k] != null) p[k] = m[k].DeepClone();
        p["homeStoreName"] = (string)home?["storeName"];
        p["zenvarixBeers"] = $"{((JsonArray)m["beers"]).Count}|200";
        p["visitedStores"] = new JsonArray(((JsonArray)m["visitedStores"]).Select(id => stores.OfType<JsonObject>().FirstOrDefault(s => Int(s["storeId"]) == Int(id)))
            .Where(s => s != null).Select(s => (JsonNode)new JsonObject { ["storeId"] = (int)s["storeId"], ["storeName"] = (string)s["storeName"] }).ToArray());
        return p;
    }

    JsonArray Board(IEnumerable<JsonObject> who) => new(who.OrderByDescending(m => (int)m["points"]).ThenBy(FullName).Take(10)
        .Select((m, i) => (JsonNode)new JsonObject { ["rank"] = i + 1, ["name"] = $"{m["firstName"]} {((string)m["lastName"] ?? " ")[0]}.".Trim(), ["points"] = (int)m["points"] }).ToArray());

    JsonNode BadgeItems(JsonObject m, string listType)
    {
        var beers = LoyaltyBeers(m).OfType<JsonObject>().ToList();
        var foods = ((JsonArray)m["foods"]).Select(f => Food((int)f)).ToList();
        switch (listType)
        {
            case "BEER": return new JsonArray(beers.Select(b => b.DeepClone()).ToArray());
            case "FOOD": return new JsonArray(foods.Select(f => (JsonNode)f).ToArray());
            case "KVBR":
                var byStyle = new JsonObject();
                foreach (var g in beers.GroupBy(b => (string)b["style"])) byStyle[g.Key] = new JsonArray(g.Select(b => b.DeepClone()).ToArray());
                return byStyle;
            case "KVFD":
                var byCourse = new JsonObject();
                foreach (var g in foods.GroupBy(f => ((string)f["grouping"]).Split(',').Last()))
                    byCourse[g.Key] = new JsonArray(g.Select(f => (JsonNode)(string)f["foodName"]).ToArray());
                return byCourse;
            default:
                return new JsonArray(Profile(m)["visitedStores"].AsArray().Select(s => (JsonNode)(string)s["storeName"]).ToArray());
        }
    }

    JsonArray Challenges(JsonObject m) => new(((JsonArray)m["challenges"]).OfType<JsonObject>().Select(ch =>
    {
        var c = (JsonObject)ch.DeepClone();
        foreach (JsonObject item in (JsonArray)c["challengeItems"] ?? new JsonArray())
        {
            if (item["beerIds"] is JsonArray bids) item["payload"] = new JsonArray(bids.Select(i => (JsonNode)AnyBeer((int)i)).ToArray());
            if (item["foodIds"] is JsonArray fids)
                item["payload"] = (string)item["itemType"] == "FOOD" ? (JsonNode)Food((int)fids[0]) : new JsonArray(fids.Select(i => (JsonNode)Food((int)i)).ToArray());
            item.Remove("beerIds"); item.Remove("foodIds");
        }
        return (JsonNode)c;
    }).ToArray());

    // ---------------------------------------------------------------- routes
    public void Map(WebApplication app)
    {
        app.Use(async (c, next) =>
        {
            var dev = c.Request.Path.StartsWithSegments("/dev", out var rest);
            if (dev) c.Request.Path = rest;
            await gate.WaitAsync();
            try { await next(); }
            catch (ApiError e) { await Write(c, e.Status, ErrorBody(e.Status, e.Code, e.Message)); }
            catch (Exception e) { await Write(c, 500, ErrorBody(500, "server.error", "Something went wrong on our side, please try again later.", e.Message)); }
            finally { gate.Release(); }
            Console.WriteLine($"[CellarApi] {(dev ? "dev " : "live")} {c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
        });
        app.UseRouting();

        app.MapGet("/Stores", (bool? internationalStores) => Json(new JsonArray(stores.OfType<JsonObject>()
            .Where(s => !(bool)(s["displayComingSoon"] ?? false) && (bool)(s["international"] ?? false) == (internationalStores ?? false))
            .Select(s => (JsonNode)StoreOut(s)).ToArray())));
        app.MapGet("/Stores/ComingSoon", () => Json(new JsonArray(stores.OfType<JsonObject>()
            .Where(s => (bool)(s["displayComingSoon"] ?? false)).Select(s => (JsonNode)StoreOut(s)).ToArray())));
        app.MapGet("/Stores/{storeId:int}/Details", (int storeId) => Json(StoreOut(Store(storeId))));
        app.MapGet("/Stores/{storeId:int}/Beers", (int storeId) => Json(StoreBeers(Store(storeId))));
        app.MapGet("/Stores/{storeId:int}/Food", (int storeId) =>
        {
            var st = Store(storeId);
            var o = new JsonObject();
            foreach (var name in ((JsonArray)st["food"] ?? new JsonArray()).Select(n => (string)n))
                o[name] = new JsonArray(((JsonArray)catalog["food"][name]).Select(f => (JsonNode)Food((int)f["foodId"], (bool)(st["displayPrices"] ?? true))).ToArray());
            return Json(o);
        });
        app.MapGet("/Stores/{storeId:int}/Events", (int storeId) => Json(Store(storeId)["events"].DeepClone()));
        app.MapGet("/Stores/{storeId:int}/Alcohol", (int storeId) => Json(new JsonArray(((JsonArray)Store(storeId)["alcohol"] ?? new JsonArray())
            .Select(id => Find("alcohol", "alcoholId", (int)id).DeepClone()).ToArray())));

        foreach (var (route, list) in new[] { ("Styles", "styles"), ("SRMColors", "colors"), ("Packages", "packages"), ("Origins", "origins"), ("Glasses", "glasses") })
            app.MapGet("/Metadata/Beer/" + route, () => Json(catalog[list].DeepClone()));
        app.MapGet("/Metadata/Badges", () => Json(catalog["badges"].DeepClone()));
        app.MapGet("/Configuration/HomeTiles", () => Json(new JsonArray(((JsonArray)catalog["tiles"]).OfType<JsonObject>()
            .Where(t => Date(t["startDate"]) <= DateTime.Now && DateTime.Now <= Date(t["endDate"]))
            .OrderBy(t => (int)t["ordinal"]).Select(t => t.DeepClone()).ToArray())));
        app.MapGet("/Configuration/Alerts", () => Json(catalog["alerts"].DeepClone()));

        app.MapPost("/LoyaltyAuth/Authenticate", async (HttpRequest req) =>
        {
            var b = await Body(req);
            var m = Member(Str(b["username"]));
            if (b["refreshToken"] is JsonNode rt)
            {
                // the refresh token names the member; a username naming someone else is refused (an old e-mail is not)
                var token = Str(rt);
                var owner = members.FirstOrDefault(x => ((JsonArray)x["refreshTokens"]).Any(t => (string)t == token));
                if (owner == null || (m != null && m != owner))
                    throw Fail(401, "authentication.invalid_refresh_token", "Your sign-in has expired, please sign back in.");
                return Json(Token(owner, token));
            }
            if (string.IsNullOrWhiteSpace(Str(b["username"])) || string.IsNullOrEmpty((string)b["password"]))
                throw Fail(400, "authentication.missing_credentials", "Email address/card number and password are required.");
            if (m == null || (string)m["password"] != (string)b["password"])
                throw Fail(401, "authentication.invalid_credentials", "Invalid email address/card number and password.");
            return Json(Token(m));
        });
        app.MapPost("/LoyaltyAuth/ForgotPassword", async (HttpRequest req) =>
        {
            var user = Str((await Body(req))["username"]);
            if (string.IsNullOrWhiteSpace(user)) throw Fail(400, "password_reset.invalid_request", "An email address or card number is required.");
            var m = Member(user) ?? throw Fail(404, "password_reset.member_not_found", $"We weren't able to find an account for {user}.");
            m["passwordResetRequested"] = Iso(DateTime.Now);
            Console.WriteLine($"[CellarApi] password reset e-mail sent to {m["emailAddress"]}");
            return Results.Accepted();
        });
        app.MapPost("/LoyaltyAuth/Register", async (HttpRequest req) =>
        {
            var b = await Body(req);
            string F(string k) => Str(b[k]);
            if (string.IsNullOrWhiteSpace(F("firstName")) || string.IsNullOrWhiteSpace(F("lastName"))) throw Fail(400, "register.name_required", "Please enter your first and last name.");
            if (!IsEmail(F("emailAddress"))) throw Fail(400, "register.email_invalid", "Please enter a valid email address.");
            if (((string)b["password"] ?? "").Length < 8) throw Fail(400, "register.password_invalid", "Password must be at least 8 characters long.");
            var home = Int(b["homeStoreId"]) ?? -1;
            if (!IsHomeStore(home)) throw Fail(400, "register.home_store_invalid", "You must select a home store.");
            if (Member(F("emailAddress")) != null)
                throw Fail(409, "register.email_taken", "An account already exists for this email address. Please sign in or reset your password.");
            var card = Digits(F("cardNumber"));
            if (card.Length > 0 && Member(card) != null) throw Fail(409, "register.card_taken", "That card number is already registered to another account.");
            if (card.Length == 0) card = (members.Select(x => long.Parse((string)x["cardNumber"])).DefaultIfEmpty(60000123450000).Max() + 1).ToString();
            var m = new JsonObject { ["cardNumber"] = card, ["password"] = (string)b["password"], ["homeStoreId"] = home, ["visitedStores"] = new JsonArray(home) };
            foreach (var k in new[] { "firstName", "lastName", "emailAddress", "phoneNumber", "birthday", "referalCode" }) m[k] = F(k);
            members.Add(Defaults(m));
            Console.WriteLine($"[CellarApi] registered member {card} ({m["emailAddress"]})");
            return Json(Token(m), 201);
        });

        var loyalty = app.MapGroup("/Loyalty").AddEndpointFilter(async (ctx, next) =>
        {
            ctx.HttpContext.Items["member"] = Authorized(ctx.HttpContext);
            return await next(ctx);
        });
        JsonObject M(HttpContext c) => (JsonObject)c.Items["member"];
        IResult Get(HttpContext c, string cacheKey, JsonNode body) { ClearStale(c, M(c), cacheKey); return Json(body); }

        loyalty.MapGet("/Profile", (HttpContext c) => Get(c, "Profile", Profile(M(c))));
        loyalty.MapPut("/Profile", async (HttpContext c) =>
        {
            var m = M(c);
            var b = await Body(c.Request);
            var email = Str(b["emailAddress"]);
            if (!string.IsNullOrEmpty(email) && !IsEmail(email)) throw Fail(400, "profile.email_invalid", "Please enter a valid email address.");
            if (!string.IsNullOrEmpty(email) && Member(email) is JsonObject other && other != m)
                throw Fail(409, "profile.email_taken", "That email address is already used by another account.");
            var home = Int(b["homeStoreId"]);
            if (home != null && !IsHomeStore(home.Value)) throw Fail(400, "profile.home_store_invalid", "You must select a valid home store.");
            var pw = (string)b["password"];
            if (!string.IsNullOrEmpty(pw) && pw.Length < 8) throw Fail(400, "profile.password_invalid", "Password must be at least 8 characters long.");
            foreach (var k in new[] { "firstName", "lastName", "address1", "address2", "city", "stateProvince", "postalCode", "emailAddress", "phoneNumber", "birthday" })
                if (b[k] != null && (k != "emailAddress" || email.Length > 0)) m[k] = Str(b[k]);
            if (home != null) m["homeStoreId"] = home;
            if (!string.IsNullOrEmpty(pw)) m["password"] = pw;
            MarkStale(m, "Profile");
            return Results.NoContent();
        });
        loyalty.MapGet("/Rewards", (HttpContext c) => Get(c, "Rewards", M(c)["rewards"].DeepClone()));
        loyalty.MapGet("/Transactions", (HttpContext c) => Get(c, "Transactions", new JsonArray(((JsonArray)M(c)["transactions"])
            .OrderByDescending(t => (string)t["transactionDate"]).Select(t => t.DeepClone()).ToArray())));
        loyalty.MapGet("/Challenges", (HttpContext c) => Get(c, "Challenges", Challenges(M(c))));
        loyalty.MapGet("/Beers", (HttpContext c) => Get(c, "Beers", LoyaltyBeers(M(c))));
        loyalty.MapGet("/Leaderboards/{storeId:int}", (HttpContext c, int storeId) =>
        {
            var m = M(c);
            bool Visited(JsonObject x, int id) => Int(x["homeStoreId"]) == id || ((JsonArray)x["visitedStores"]).Any(v => Int(v) == id);
            if (storeId != -1) Store(storeId);
            return Get(c, "Leaderboards", new JsonObject
            {
                ["current"] = Board(members.Where(x => storeId != -1 && Visited(x, storeId))),
                ["home"] = Board(members.Where(x => Int(x["homeStoreId"]) == Int(m["homeStoreId"]))),
                ["global"] = Board(members)
            });
        });
        loyalty.MapGet("/Beers/Ratings", (HttpContext c) => Get(c, "BeerRatings", M(c)["ratings"].DeepClone()));
        loyalty.MapPut("/Beers/{beerId:int}/Rating", async (HttpContext c, int beerId) =>
        {
            var b = await Body(c.Request);
            AnyBeer(beerId);
            var value = Int(b["Value"]) ?? throw Fail(400, "rating.invalid", "A rating value is required.");
            if (value < -1 || value > 5) throw Fail(400, "rating.invalid", "Ratings run from -1 to 5.");
            var ratings = (JsonObject)M(c)["ratings"];
            if (value == 0) ratings.Remove(beerId.ToString()); else ratings[beerId.ToString()] = value;
            MarkStale(M(c), "BeerRatings");
            return Results.NoContent();
        });
        loyalty.MapGet("/Beers/{beerId:int}/TastingNotes", (HttpContext c, int beerId) =>
        {
            AnyBeer(beerId);
            return Get(c, "TastingNotes", new JsonObject { ["beerId"] = beerId, ["notes"] = (string)M(c)["tastingNotes"][beerId.ToString()] ?? "" });
        });
        loyalty.MapPut("/Beers/{beerId:int}/TastingNotes", async (HttpContext c, int beerId) =>
        {
            var b = await Body(c.Request);
            AnyBeer(beerId);
            var notes = (JsonObject)M(c)["tastingNotes"];
            if (string.IsNullOrWhiteSpace((string)b["notes"])) notes.Remove(beerId.ToString()); else notes[beerId.ToString()] = (string)b["notes"];
            MarkStale(M(c), "TastingNotes");
            return Results.NoContent();
        });
        loyalty.MapGet("/Badges/{badgeId:guid}/Items", (HttpContext c, Guid badgeId) =>
        {
            var badge = ((JsonArray)catalog["badges"]).OfType<JsonObject>().FirstOrDefault(x => Guid.Parse((string)x["badgeId"]) == badgeId)
                ?? throw Fail(404, "badge.not_found", "We couldn't find that badge.");
            return Get(c, null, BadgeItems(M(c), (string)badge["listType"]));
        });
        loyalty.MapGet("/CheckIn/{storeId:int}", (HttpContext c, int storeId) =>
        {
            var st = Store(storeId);
            if ((bool)(st["displayComingSoon"] ?? false)) throw Fail(400, "checkin.store_not_open", $"{st["storeName"]} isn't open yet, check in once it opens!");
            var checkIns = (JsonArray)M(c)["checkIns"];
            var live = checkIns.OfType<JsonObject>().FirstOrDefault(x => Int(x["storeId"]) == storeId && Date(x["expirationTime"]) > DateTime.Now.AddMinutes(5));
            if (live == null)
            {
                const string chars = "ACDEFGHJKLMNPQRTUVWXY34679";
                live = new JsonObject
                {
                    ["storeId"] = storeId, ["shortCode"] = new string(Enumerable.Range(0, 6).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray()),
                    ["expirationTime"] = Iso(DateTime.Now.AddMinutes(120)), ["validExpiration"] = true,
                    ["userMessage"] = new JsonObject { ["messageTitle"] = "You're checked in!", ["messageBody"] = $"Show this code to your server at {st["storeName"]} to earn points." }
                };
                checkIns.Add(live);
            }
            return Get(c, null, live.DeepClone());
        });
        loyalty.MapPost("/Referral", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var email = Str(b["recipientEmailAddress"]);
            if (!IsEmail(email)) throw Fail(400, "referral.email_invalid", "Please enter a valid email address for your friend.");
            if (Member(email) != null) throw Fail(409, "referral.already_member", "Your friend is already a ZENVARIX Rewards member!");
            ((JsonArray)M(c)["referrals"]).Add(new JsonObject { ["recipientEmailAddress"] = email, ["recipientMessage"] = Str(b["recipientMessage"]), ["sentOn"] = Iso(DateTime.Now) });
            Console.WriteLine($"[CellarApi] referral from {M(c)["cardNumber"]} sent to {email}");
            return Results.NoContent();
        });
        loyalty.MapGet("/Referrals", (HttpContext c) => Get(c, null, M(c)["referrals"].DeepClone()));   // not called by the app: lets a test see what was sent
        loyalty.MapGet("/OrderLink/{storeId:int}/olo", (HttpContext c, int storeId) =>
        {
            var url = (string)Store(storeId)["orderingUrl"];
            if (string.IsNullOrWhiteSpace(url)) throw Fail(404, "ordering.not_available", "Online ordering is not available at this store.");
            return Get(c, null, new JsonObject { ["orderURL"] = $"{url}?loyaltyCard={M(c)["cardNumber"]}" });
        });

        app.MapFallback((RequestDelegate)(_ => throw Fail(404, "route.not_found", "The requested resource was not found.")));
    }

    static async Task Write(HttpContext c, int status, JsonObject body)
    {
        if (c.Response.HasStarted) return;
        c.Response.Clear();
        c.Response.StatusCode = status;
        c.Response.ContentType = "application/json";
        await c.Response.WriteAsync(body.ToJsonString(Out));
    }
}
