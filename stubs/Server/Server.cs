// Stands in for the app's website (accounts, gallery uploads) and for the community feed, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// One HttpListener answering what the app asks: actions.php (replies are "name=value" lines, as
/// webData reads them), the gallery upload, uploaded files, and the feed listing built from the
/// images in DATA/feed (a file "author_score.png" is a render post; a .txt file a text post).
/// Accounts and uploads live in DATA; a new account's password is printed, not mailed.
/// </summary>
public class Server
{
    readonly HttpListener listener = new HttpListener();
    readonly string data;
    readonly HashSet<string> randKeys = new HashSet<string>();
    readonly Random random = new Random();
    public readonly string address;

    public Server(int port, string data)
    {
        this.data = data;
        Directory.CreateDirectory(Path.Combine(data, "renders"));
        Directory.CreateDirectory(Path.Combine(data, "feed"));
        address = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(address + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        int port = 8090;
        string data = "server-data";
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--data") data = args[i + 1];
        }
        Server server = new Server(port, data);
        Console.WriteLine("Serving " + server.address + " from " + Path.GetFullPath(data));
        Thread.Sleep(Timeout.Infinite);
    }

    public void Stop() => listener.Close();

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            // A reply whose listener was stopped (the test ended) is dropped, not left to end the process.
            try { Answer(context); }
            catch (Exception e) { try { Send(context, 500, "error=" + e.Message); } catch (Exception) { } }
        }
    }

    static void Send(HttpListenerContext context, int code, string text, string type = "text/plain")
    {
        Send(context, code, Encoding.UTF8.GetBytes(text), type);
    }

    static void Send(HttpListenerContext context, int code, byte[] body, string type)
    {
        context.Response.StatusCode = code;
        context.Response.ContentType = type;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    class Account { public string id, username, email, password; public bool activated; }

    string AccountsFile => Path.Combine(data, "accounts.txt");
    string UploadsFile => Path.Combine(data, "uploads.txt");

    List<Account> Accounts() => !File.Exists(AccountsFile) ? new List<Account>() : File.ReadAllLines(AccountsFile)
        .Select(l => l.Split('|')).Select(p => new Account { id = p[0], username = p[1], email = p[2], password = p[3], activated = p[4] == "1" }).ToList();

    void Save(List<Account> accounts) =>
        File.WriteAllLines(AccountsFile, accounts.Select(a => string.Join("|", a.id, a.username, a.email, a.password, a.activated ? "1" : "0")));

    List<string[]> Uploads() => !File.Exists(UploadsFile) ? new List<string[]>() : File.ReadAllLines(UploadsFile).Select(l => l.Split('|')).ToList();

    /// <summary>A rand_key handed out by randkey, taken once.</summary>
    bool Fresh(string key)
    {
        lock (randKeys) return key != null && randKeys.Remove(key);
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        var q = request.QueryString;
        if (path == "/actions.php")
            Send(context, 200, Action(q["action"], q));
        else if (path == "/sculpt+/gallery/upload.php")
            Send(context, 200, Upload(request));
        else if (path.EndsWith("/.json"))
            Send(context, 200, Feed(q["limit"], q["after"]), "application/json");
        else
        {
            string file = Path.Combine(data, Uri.UnescapeDataString(path).TrimStart('/'));
            if (File.Exists(file) && Path.GetFullPath(file).StartsWith(Path.GetFullPath(data)))
                Send(context, 200, File.ReadAllBytes(file), "application/octet-stream");
            else
                Send(context, 404, "not found");
        }
    }

    string Action(string action, System.Collections.Specialized.NameValueCollection q)
    {
        List<Account> accounts = Accounts();
        Account user = accounts.FirstOrDefault(a => a.username == q["username"]);
        switch (action)
        {
            case "ping":
                return "ok=true";
            case "randkey":
                string key = random.Next().ToString("x8") + random.Next().ToString("x8");
                lock (randKeys) randKeys.Add(key);
                return "rand_key=" + key;
            case "newuser":
                if (user != null) return "usernameExist=true";
                if (accounts.Any(a => a.email == q["email"])) return "emailExist=true";
                Account made = new Account { id = (accounts.Count + 1).ToString(), username = q["username"], email = q["email"], password = "pw" + random.Next(100000, 999999) };
                accounts.Add(made);
                Save(accounts);
                Console.WriteLine("New account " + made.username + ", password " + made.password);
                return "signed_up=true";
            case "getrenders":
                List<string[]> mine = Uploads().Where(u => u[1] == q["userid"]).ToList();
                return mine.Count == 0 ? "found=false" : "found=true\nrenderimages=" + string.Concat(mine.Select(u => u[0] + "&" + u[2] + "&" + u[3] + ","));
            case "resendemail":
                Account byMail = accounts.FirstOrDefault(a => a.email == q["email"]);
                if (byMail == null) return "emailExist=false";
                if (byMail.activated) return "active=true";
                Console.WriteLine("Account " + byMail.username + ", password " + byMail.password);
                return "sent=true";
        }
        if (!Fresh(q["rand_key"]))
            return "error=rand_key";
        bool signedIn = user != null && user.password == q["password"];
        switch (action)
        {
            case "login":
                if (!signedIn) return "logged_in=false";
                string reply = "logged_in=true\nuserId=" + user.id + "\nusername=" + user.username;
                if (!user.activated)
                {
                    user.activated = true;
                    Save(accounts);
                    reply += "\nactivated=true";
                }
                return reply;
            case "renameuser":
                if (!signedIn || accounts.Any(a => a.username == q["newusername"])) return "renamed=false";
                user.username = q["newusername"];
                Save(accounts);
                return "renamed=true";
            case "changepassword":
                if (!signedIn) return "passwordchanged=false";
                user.password = q["newpassword"];
                Save(accounts);
                return "passwordchanged=true";
            case "deleterender":
                List<string[]> uploads = Uploads();
                string[] upload = uploads.FirstOrDefault(u => u[0] == q["renderid"] && u[1] == q["userid"]);
                if (upload == null) return "deleted=false";
                uploads.Remove(upload);
                File.Delete(Path.Combine(data, upload[3]));
                File.WriteAllLines(UploadsFile, uploads.Select(u => string.Join("|", u)));
                return "deleted=true";
        }
        return "error=action";
    }

    string Upload(HttpListenerRequest request)
    {
        var q = request.QueryString;
        Account user = Accounts().FirstOrDefault(a => a.username == q["username"] && a.password == q["password"]);
        if (!Fresh(q["rand_key"]) || user == null)
            return "uploaded=false";
        byte[] body;
        using (MemoryStream m = new MemoryStream()) { request.InputStream.CopyTo(m); body = m.ToArray(); }
        byte[] file = Part(body, request.ContentType);
        List<string[]> uploads = Uploads();
        string id = (uploads.Count == 0 ? 1 : uploads.Max(u => int.Parse(u[0])) + 1).ToString();
        string stored = "renders/" + id + ".jpg";
        File.WriteAllBytes(Path.Combine(data, stored), file);
        File.AppendAllLines(UploadsFile, new[] { string.Join("|", id, user.id, q["projectname"] ?? "", stored) });
        return "uploaded=true";
    }

    /// <summary>The first file of a multipart/form-data body.</summary>
    static byte[] Part(byte[] body, string contentType)
    {
        string boundary = "--" + contentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
        string text = Encoding.Latin1.GetString(body);
        int start = text.IndexOf("\r\n\r\n", text.IndexOf(boundary)) + 4;
        int end = text.IndexOf("\r\n" + boundary, start);
        return Encoding.Latin1.GetBytes(text.Substring(start, end - start));
    }

    /// <summary>Posts in file-name order, limit at a time, after the named post.</summary>
    string Feed(string limit, string after)
    {
        string[] files = Directory.GetFiles(Path.Combine(data, "feed")).OrderBy(f => f).ToArray();
        var posts = files.Select((f, i) =>
        {
            string name = Path.GetFileNameWithoutExtension(f);
            string url = address + "/feed/" + Path.GetFileName(f);
            bool text = f.EndsWith(".txt");
            string[] parts = name.Split('_');
            return new Dictionary<string, object>
            {
                ["name"] = "t3_" + name,
                ["author"] = parts[0],
                ["score"] = parts.Length > 1 && int.TryParse(parts[1], out int s) ? s : 0,
                ["url"] = text ? address + "/r/feed/comments/" + name + "/" : url,
                ["thumbnail"] = text ? "self" : url,
                ["permalink"] = "/r/feed/comments/" + name + "/",
                ["link_flair_text"] = text ? File.ReadAllText(f).Trim() : "Render",
                ["approved"] = "true",
            };
        }).ToList();
        int from = after == null ? 0 : posts.FindIndex(p => (string)p["name"] == after) + 1;
        int count = int.TryParse(limit, out int l) ? l : 25;
        var page = posts.Skip(from).Take(count).Select(p => new Dictionary<string, object> { ["data"] = p });
        return JsonSerializer.Serialize(new { data = new { children = page } });
    }
}
