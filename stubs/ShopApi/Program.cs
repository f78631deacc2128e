// Stand-in for the shop's web service, which can't be had here; it is not the real service. It keeps
// groups and articles in memory and answers what GardaNia's API_Connector sends and reads, on
// 127.0.0.1 at the port that config.xml names (api/host/curl_port). Start it before GardaNia.
using System.Xml;

XmlDocument config = new XmlDocument();
config.Load(Path.Combine(AppContext.BaseDirectory, "config.xml"));
string port = config.DocumentElement!.SelectSingleNode("api/host/curl_port")!.InnerText;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
WebApplication app = builder.Build();

List<Waregroup> waregroups = new();
List<Article> articles = new();
int lastWaregroupID = 0, lastArticleID = 0;
object rows = new();

app.MapGet("/waregroups", () => { lock (rows) return Results.Ok(new { data = waregroups.ToList() }); });

app.MapPost("/waregroups", (WaregroupBody body) =>
{
    lock (rows) waregroups.Add(new Waregroup { idwaregroups = ++lastWaregroupID, name = body.Name, created = DateTime.Now, changed = DateTime.Now });
    return Results.Ok();
});

app.MapPatch("/waregroups/{id:int}", (int id, WaregroupBody body) =>
{
    lock (rows)
    {
        Waregroup? waregroup = waregroups.Find(w => w.idwaregroups == id);
        if (waregroup == null) return Results.NotFound();
        waregroup.name = body.Name;
        waregroup.changed = DateTime.Now;
        return Results.Ok();
    }
});

app.MapDelete("/waregroups/{id:int}", (int id) =>
{
    lock (rows) return waregroups.RemoveAll(w => w.idwaregroups == id) == 0 ? Results.NotFound() : Results.Ok();
});

app.MapGet("/articles", () => { lock (rows) return Results.Ok(new { data = articles.ToList() }); });

// The client sends no stock; a new article starts with one, so it is shown and can be selected.
app.MapPost("/articles", (ArticleBody body) =>
{
    lock (rows)
    {
        Article article = new Article { idarticles = ++lastArticleID, stock = 1, created = DateTime.Now };
        body.WriteTo(article);
        articles.Add(article);
        return Results.Ok(new { newArticleID = article.idarticles });
    }
});

app.MapPatch("/articles/{id:int}", (int id, ArticleBody body) =>
{
    lock (rows)
    {
        Article? article = articles.Find(a => a.idarticles == id);
        if (article == null) return Results.NotFound();
        body.WriteTo(article);
        return Results.Ok();
    }
});

app.MapDelete("/articles/{id:int}", (int id) =>
{
    lock (rows) return articles.RemoveAll(a => a.idarticles == id) == 0 ? Results.NotFound() : Results.Ok();
});

app.Run();

class Waregroup
{
    public int idwaregroups { get; set; }
    public string name { get; set; } = "";
    public DateTime created { get; set; }
    public DateTime changed { get; set; }
}

class Article
{
    public int idarticles { get; set; }
    public string name { get; set; } = "";
    public int waregroup { get; set; }
    public double size { get; set; }
    public double weight { get; set; }
    public double price { get; set; }
    public int stock { get; set; }
    public DateTime created { get; set; }
    public DateTime changed { get; set; }
}

record WaregroupBody(string Name);

record ArticleBody(string Name, int WaregroupID, double Size, double Weight, double Price)
{
    public void WriteTo(Article article)
    {
        article.name = Name;
        article.waregroup = WaregroupID;
        article.size = Size;
        article.weight = Weight;
        article.price = Price;
        article.changed = DateTime.Now;
    }
}
