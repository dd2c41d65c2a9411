// Stand-in for the terminal-management server: keeps in memory what terminals send, publishes an operator's
// tasks and configurations to RabbitMQ, and answers for ip-api.com. Settings: --Token, --Host, --Port, --VHost,
// --UserName, --Password (the RabbitMQ it uses and hands out), --Lat, --Lon.
using System.Text;
using System.Text.Json.Nodes;
using RabbitMQ.Client;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var settings = app.Configuration;
var token = settings["Token"];
var bus = new ConnectionFactory
{
    HostName = settings["Host"] ?? "localhost",
    Port = int.Parse(settings["Port"] ?? "5672"),
    VirtualHost = settings["VHost"] ?? "/",
    UserName = settings["UserName"] ?? "guest",
    Password = settings["Password"] ?? "guest"
};
var channel = new Lazy<IModel>(() => bus.CreateConnection().CreateModel());
var terminals = new JsonObject();
var tasks = new JsonObject();

JsonObject Entry(JsonObject store, string id) =>
    store[id] as JsonObject ?? (JsonObject)(store[id] = new JsonObject());

string DeclareQueue(string guid, string key)
{
    var queue = $"{guid}.{key}";
    lock (channel) channel.Value.QueueDeclare(queue, false, false, false);
    return queue;
}

void Publish(string guid, string key, string method, JsonNode? data)
{
    var queue = DeclareQueue(guid, key);
    var body = Encoding.UTF8.GetBytes(new JsonObject { ["method"] = method, ["data"] = data }.ToJsonString());
    lock (channel) channel.Value.BasicPublish("", queue, null, body);
}

IResult Keep(JsonObject store, string id, Action<JsonObject> change)
{
    lock (store) change(Entry(store, id));
    return Results.Ok();
}

app.Use(async (context, next) =>
{
    await next();
    Console.WriteLine($"{context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}");
});

var terminal = app.MapGroup("").AddEndpointFilter(async (context, next) =>
    token == null || context.HttpContext.Request.Headers["Component-Token"] == token
        ? await next(context)
        : Results.Unauthorized());

terminal.MapPut("/api/v1/terminals/{guid}/components/{key}/connect", (string guid, string key, JsonObject body) =>
{
    var queue = DeclareQueue(guid, key);
    Keep(terminals, guid, t => Entry(t, "components")[key] = body["Attributes"]?.DeepClone());
    return Results.Ok(new
    {
        host = bus.HostName, port = bus.Port, vHost = bus.VirtualHost, userName = bus.UserName,
        password = bus.Password, clientName = queue, useCryptoMessage = false, applicationId = "TerminalServer"
    });
});
terminal.MapPut("/api/v1/terminals/{guid}/attributes", (string guid, JsonNode body) =>
    Keep(terminals, guid, t => t["attributes"] = body));
terminal.MapPut("/api/v1/terminals/{guid}/configs", (string guid, JsonNode body) =>
    Keep(terminals, guid, t => t["configs"] = body));
terminal.MapPut("/api/v1/tasks/{id}", async (string id, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var file = form.Files["result_file"];
    var fileText = file == null ? null : await new StreamReader(file.OpenReadStream()).ReadToEndAsync();
    return Keep(tasks, id, t =>
    {
        t["status"] = form["status"].ToString();
        t["result"] = form["result"].ToString();
        t["fileName"] = file?.FileName;
        t["fileText"] = fileText;
    });
});

app.MapGet("/json/", () => new
{
    status = "success", lat = double.Parse(settings["Lat"] ?? "55.7558"), lon = double.Parse(settings["Lon"] ?? "37.6173")
});

app.MapPost("/api/v1/terminals/{guid}/components/{key}/tasks", (string guid, string key, JsonObject body) =>
{
    var id = Guid.NewGuid().ToString();
    var task = new JsonObject { ["id"] = id, ["method"] = body["method"]?.DeepClone(), ["payload"] = body["payload"]?.DeepClone() };
    Publish(guid, key, "create_task", task.DeepClone());
    task["status"] = "Created";
    lock (tasks) tasks[id] = task;
    return id;
});
app.MapPost("/api/v1/terminals/{guid}/components/{key}/configs", (string guid, string key, JsonNode body) =>
{
    Publish(guid, key, "update_config", body);
    return Results.Ok();
});

app.MapGet("/api/v1/terminals/{guid}", (string guid) => Read(terminals, guid));
app.MapGet("/api/v1/tasks/{id}", (string id) => Read(tasks, id));

IResult Read(JsonObject store, string id)
{
    lock (store) return store[id] is JsonObject entry ? Results.Text(entry.ToJsonString(), "application/json") : Results.NotFound();
}

app.Run();
