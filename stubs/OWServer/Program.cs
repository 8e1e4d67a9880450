// Stand-in for the game's PHP server (OW login and cloud save scripts): an HTTP server on 127.0.0.1 keeping users and saves in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class OWServer : IDisposable
{
    private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();

    private readonly Dictionary<string, string> saves = new Dictionary<string, string>();

    private readonly HttpListener listener = new HttpListener();

    /// <summary>The folder URL the scripts are under (OWSettings.phpFolderURL), with its trailing slash.</summary>
    public string Url { get; private set; }

    public static void Main(string[] args)
    {
        using (OWServer server = new OWServer(args.Length > 0 ? int.Parse(args[0]) : 8085))
        {
            Console.WriteLine("OWServer listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>Starts answering on the port (0: a free one) on a background thread until disposed.</summary>
    public OWServer(int port)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }

    private void Serve()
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
            string script = context.Request.Url.Segments.Last();
            string reply;
            try
            {
                reply = Answer(script, ReadForm(context.Request));
            }
            catch (Exception exception)
            {
                reply = "CantConnect " + exception.Message;
            }
            Console.WriteLine(script + " -> " + (reply == null ? "not found" : reply.Length > 40 ? reply.Substring(0, 40) + "..." : reply));
            byte[] body = new UTF8Encoding(false).GetBytes(reply ?? string.Empty);
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
    private string Answer(string script, List<KeyValuePair<string, string>> form)
    {
        string user = Field(form, "username");
        bool exists = user != null && passwords.ContainsKey(user);
        switch (script)
        {
            case "OWCreateUser.php":
                if (user == null || !Regex.IsMatch(user, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                {
                    return "ResultInvalidUserName";
                }
                if (exists)
                {
                    return "ResultAlreadyExist";
                }
                passwords[user] = Field(form, "password");
                return "ResultSuccess";
            case "OWLoginRequest.php":
                return exists && passwords[user] == Field(form, "password") ? "ResultSuccess" : "ResultNotExist";
            case "OWForgotPasswordRequest.php":
                return exists ? "ResultSuccess" : "ResultNotExist";
            case "OWChangePassword.php":
                string newPassword = Field(form, "password2");
                if (!exists || newPassword == null || passwords[user] != Field(form, "password"))
                {
                    return "PasswordNotMatch";
                }
                passwords[user] = newPassword;
                return "ResultSuccess";
            case "OWSaveGame.php":
                saves[SaveKey(form)] = Field(form, "savedData") ?? string.Empty;
                return "ResultSuccess";
            case "OWLoadGame.php":
                string saved;
                return saves.TryGetValue(SaveKey(form), out saved) ? saved : "NotDataFound";
            default:
                return null;
        }
    }

    // A save belongs to its OW user and Facebook user in one game; "-1" and an empty value both mean none.
    private static string SaveKey(List<KeyValuePair<string, string>> form)
    {
        Func<string, string> id = name => Field(form, name) == "-1" ? string.Empty : Field(form, name) ?? string.Empty;
        return id("userID") + "|" + id("facebookID") + "|" + Field(form, "gameBundle");
    }

    private static string Field(List<KeyValuePair<string, string>> form, string name)
    {
        return form.Where(pair => pair.Key == name).Select(pair => pair.Value).FirstOrDefault();
    }

    // Fields in the order sent, so a repeated name keeps both values; url-encoded or multipart bodies.
    private static List<KeyValuePair<string, string>> ReadForm(HttpListenerRequest request)
    {
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        string type = request.ContentType ?? string.Empty;
        if (type.StartsWith("multipart/form-data"))
        {
            string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
            return body.Split(new[] { boundary }, StringSplitOptions.None)
                .Select(part => Regex.Match(part, "name=\"([^\"]*)\"[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*)\\r\\n$", RegexOptions.Singleline))
                .Where(match => match.Success)
                .Select(match => new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[2].Value))
                .ToList();
        }
        return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split(new[] { '=' }, 2))
            .Select(pair => new KeyValuePair<string, string>(WebUtility.UrlDecode(pair[0]), pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty))
            .ToList();
    }
}
