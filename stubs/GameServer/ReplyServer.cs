// Stand-in of the game's server (the real one is not part of this project): a console program that
// listens on 127.0.0.1 at the port that settings.txt gives, reads the client's ErlKVMessage
// requests and answers each path from the reply file (replies.txt). A path it holds no reply for
// gets the error string "no_reply". It pushes only what a push line of the file names, after the
// reply to a request of that line's path (a prepush line: before it). A line may answer only the
// connection that logged in with one account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using HonorCore.Net.Erl;

namespace GameServer
{
    public class ReplyServer
    {
        /// <summary>One line of the reply file: path, the request value it asks for (or none), kind and term.</summary>
        private class Reply
        {
            public string Path;
            public string Key;
            public string Value;
            public string Account;
            public string Kind;
            public string Term;

            /// <summary>
            /// The request holds the value the line asks for (or the line asks for none), on a
            /// connection of the line's account (or the line names none).
            /// </summary>
            public bool Fits(ErlKVMessage request, string account)
            {
                if (Path != request.Cmd || (Account != null && Account != account))
                {
                    return false;
                }
                ErlType value = Key == null ? null : request.GetValue(Key);
                return Key == null || (value != null && value.GetValueString() == Value);
            }
        }

        private readonly List<Reply> replies = new List<Reply>();
        private readonly List<Reply> pushes = new List<Reply>();
        private readonly List<Reply> keys = new List<Reply>();
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Reply file lines: PATH[?KEY=VALUE] TAB ok|error TAB TERM. A line with ?KEY=VALUE answers
        /// only requests whose KEY holds VALUE and goes before the plain line of the same path.
        /// PATH[?KEY=VALUE] TAB push NAME TAB TERM: after the reply to such a request, the server
        /// pushes the message NAME with TERM as its msg (each fitting push line, in file order);
        /// prepush NAME: the same, before the reply (data the handler of the reply looks up).
        /// PATH[?KEY=VALUE] TAB key NAME TAB TERM: the reply to such a request also holds TERM under
        /// NAME (each fitting key line, in file order), for handlers that read keys besides msg.
        /// PATH@ACCOUNT (also PATH@ACCOUNT?KEY=VALUE) answers only on a connection whose last
        /// /game/user_login request held userid ACCOUNT, before the plain line of the path.
        /// </summary>
        private ReplyServer(int port, string repliesPath)
        {
            foreach (string raw in File.ReadAllLines(repliesPath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (cells.Length != 3)
                {
                    throw new FormatException("Reply line needs path, kind and term: " + line);
                }
                Reply reply = new Reply { Path = cells[0], Kind = cells[1], Term = cells[2] };
                int q = reply.Path.IndexOf('?');
                if (q >= 0)
                {
                    string[] kv = reply.Path.Substring(q + 1).Split('=');
                    reply.Key = kv[0];
                    reply.Value = kv[1];
                    reply.Path = reply.Path.Substring(0, q);
                }
                int at = reply.Path.IndexOf('@');
                if (at >= 0)
                {
                    reply.Account = reply.Path.Substring(at + 1);
                    reply.Path = reply.Path.Substring(0, at);
                }
                (reply.Kind.StartsWith("push ") || reply.Kind.StartsWith("prepush ") ? pushes : reply.Kind.StartsWith("key ") ? keys : replies).Add(reply);
            }
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static ReplyServer Start(int port, string repliesPath)
        {
            ReplyServer server = new ReplyServer(port, repliesPath);
            server.listener.Start();
            Thread thread = new Thread(server.AcceptLoop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            Console.WriteLine("GameServer: listening on 127.0.0.1:" + server.Port);
            return server;
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "GameServer client" }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void Push(NetworkStream stream, ErlKVMessage request, List<Reply> lines)
        {
            foreach (Reply push in lines)
            {
                ErlKVMessage message = new ErlKVMessage(push.Kind.Substring(push.Kind.IndexOf(' ') + 1));
                message.AddValue("msg", ErlText.Parse(push.Term, request));
                Console.WriteLine("GameServer: push " + message.Cmd);
                ErlFrame.Write(stream, ErlFrame.Push, 0, message);
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                string kind;
                int id;
                ErlKVMessage request;
                string account = null;
                while (ErlFrame.Read(stream, out kind, out id, out request))
                {
                    if (request.Cmd == "/game/user_login" && request.GetValue("userid") != null)
                    {
                        account = request.GetValue("userid").GetValueString();
                    }
                    ErlKVMessage answer = new ErlKVMessage(request.Cmd);
                    string answerKind = Answer(request, answer, account);
                    List<Reply> fitting = pushes.FindAll(p => p.Fits(request, account));
                    Push(stream, request, fitting.FindAll(p => p.Kind.StartsWith("prepush ")));
                    Console.WriteLine("GameServer: " + request.Cmd + " -> " + answerKind);
                    ErlFrame.Write(stream, answerKind, id, answer);
                    Push(stream, request, fitting.FindAll(p => p.Kind.StartsWith("push ")));
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Fills the answer's msg from the first reply line that fits the request on a connection
        /// of the account (lines with a value or an account before plain lines); returns its kind.
        /// </summary>
        public string Answer(ErlKVMessage request, ErlKVMessage answer, string account)
        {
            Reply found = null;
            foreach (Reply reply in replies)
            {
                if (!reply.Fits(request, account))
                {
                    continue;
                }
                if (reply.Key == null && reply.Account == null)
                {
                    found = found ?? reply;
                    continue;
                }
                found = reply;
                break;
            }
            if (found == null)
            {
                answer.AddValue("msg", new ErlString("no_reply"));
                return ErlFrame.Error;
            }
            answer.AddValue("msg", ErlText.Parse(found.Term, request));
            foreach (Reply key in keys.FindAll(k => k.Fits(request, account)))
            {
                answer.AddValue(key.Kind.Substring(4), ErlText.Parse(key.Term, request));
            }
            return found.Kind == "error" ? ErlFrame.Error : ErlFrame.Ok;
        }

        /// <summary>Starts on the port of settings.txt (or the first argument) and runs until stopped.</summary>
        public static int Main(string[] args)
        {
            string dir = AppContext.BaseDirectory;
            int port = args.Length > 0 ? int.Parse(args[0]) : ReadPort(Path.Combine(dir, "settings.txt"));
            ReplyServer server = Start(port, Path.Combine(dir, "replies.txt"));
            Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }

        /// <summary>The port line of a settings file: port TAB number.</summary>
        public static int ReadPort(string settingsPath)
        {
            foreach (string line in File.ReadAllLines(settingsPath))
            {
                string[] cells = line.Split('\t');
                if (cells.Length == 2 && cells[0].Trim() == "port")
                {
                    return int.Parse(cells[1].Trim());
                }
            }
            throw new FormatException("No port line in " + settingsPath);
        }
    }
}
