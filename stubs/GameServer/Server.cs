// Stand-in for the game server: HTTP on 127.0.0.1, the 37 .php commands over per-member state, and UpdateFile/ data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Server
	{
		public static Action<string> Log = Console.WriteLine;

		// start values of join.php and fixed amounts
		public static int StartCoin = 3000, StartJewel = 10, StartClover = 5;
		public static int FpSend = 10;		// friend points for a clover sent (FP commands)
		public static int FpQuick = 5;		// friend points for a gift taken within an hour of its sending (FP commands)
		public static int LevelUpCherry = 100;	// level-up reward = new level x this
		public static int DayShift = 14400;	// the client's day boundary shift (ViewRank.tt), added to dmts

		public Dictionary<long, Member> Members = new Dictionary<long, Member>();
		public int NextMessageId = 1;
		public Random Rand = new Random();
		public Func<int> Clock = () => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		public string Address;
		public HashSet<string> Refused = new HashSet<string>();	// commands a test has the server refuse (ret 0)

		readonly string updateFileDir, xmlKey, stateFile;
		HttpListener listener;
		Thread thread;

		public Server(string updateFileDir, string xmlKey, string stateFile = null)
		{
			this.updateFileDir = Path.GetFullPath(updateFileDir);
			this.xmlKey = xmlKey;
			this.stateFile = stateFile;
		}

		// ---------------------------------------------------------------- HTTP

		/// <summary>Starts listening (a free port when 0) and returns the base address "http://127.0.0.1:port/".</summary>
		public string Start(int port = 0)
		{
			if (stateFile != null && File.Exists(stateFile)) LoadState();
			for (int tries = 0; ; tries++)
			{
				int p = port;
				if (p == 0)
				{
					TcpListener t = new TcpListener(IPAddress.Loopback, 0);
					t.Start();
					p = ((IPEndPoint)t.LocalEndpoint).Port;
					t.Stop();
				}
				listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { listener.Start(); Address = "http://127.0.0.1:" + p + "/"; break; }
				catch (HttpListenerException) { listener.Close(); if (port != 0 || tries >= 5) throw; }
			}
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			return Address;
		}

		public void Stop()
		{
			if (listener == null) return;
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
			listener = null;
			thread?.Join(2000);
		}

		void Loop()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { break; }
				try { Serve(ctx); }
				catch (Exception e) { Log("[server] error " + e.Message); try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { } }
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.TrimStart('/'));
			Dictionary<string, string> q = new Dictionary<string, string>();
			foreach (string part in ctx.Request.Url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = part.IndexOf('=');
				string k = eq < 0 ? part : part.Substring(0, eq);
				q[k] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
			}
			byte[] body;
			string type = "application/json";
			if (path.EndsWith(".php"))
			{
				long mno;
				long.TryParse(q.GetValueOrDefault("mno"), out mno);
				body = Encoding.UTF8.GetBytes(Call(path, mno, q.GetValueOrDefault("data") ?? "").ToString(Formatting.None));
			}
			else
			{
				body = ReadFile(path);
				type = path.EndsWith(".png") ? "image/png" : path.EndsWith(".jpg") ? "image/jpeg" : "application/octet-stream";
				Log("[server] " + path + " -> " + (body == null ? "404" : body.Length + " bytes"));
			}
			if (body == null) ctx.Response.StatusCode = 404;
			else
			{
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
			}
			ctx.Response.Close();
		}

		/// <summary>UpdateFile/&lt;name&gt;: &lt;name&gt;.xml encrypted with the XML key; other files under updateFileDir as they are; else null.</summary>
		byte[] ReadFile(string path)
		{
			if (!path.StartsWith("UpdateFile/")) return null;
			string full = Path.GetFullPath(Path.Combine(updateFileDir, path.Substring("UpdateFile/".Length)));
			if (!full.StartsWith(updateFileDir + Path.DirectorySeparatorChar)) return null;
			if (System.IO.File.Exists(full + ".xml"))
			{
				MemoryStream output = new MemoryStream();
				using (FileStream input = System.IO.File.OpenRead(full + ".xml")) SharpAESCrypt.SharpAESCrypt.Encrypt(xmlKey, input, output);
				return output.ToArray();
			}
			return System.IO.File.Exists(full) ? System.IO.File.ReadAllBytes(full) : null;
		}

		// ---------------------------------------------------------------- state

		class State { public Dictionary<long, Member> Members; public int NextMessageId; }

		void LoadState()
		{
			State s = JsonConvert.DeserializeObject<State>(System.IO.File.ReadAllText(stateFile));
			if (s?.Members != null) Members = s.Members;
			if (s != null) NextMessageId = Math.Max(1, s.NextMessageId);
		}

		void SaveState()
		{
			System.IO.File.WriteAllText(stateFile, JsonConvert.SerializeObject(new State { Members = Members, NextMessageId = NextMessageId }, Formatting.Indented));
		}

		public Member Get(long mno)
		{
			Member m;
			if (!Members.TryGetValue(mno, out m)) Members[mno] = m = new Member { mno = mno };
			return m;
		}

		/// <summary>Makes mno a joined member with the start values (keeps messages waiting for it).</summary>
		public Member Join(long mno)
		{
			Member m = Get(mno);
			if (m.joined) return m;
			m.joined = true;
			m.lev = 1; m.exp = 0; m.coin = StartCoin; m.jewel = StartJewel; m.clover = StartClover; m.cloverts = 0;
			m.fp = 0; m.blev = 1; m.mlev = 0; m.scnt = 1; m.dmtype = -1; m.dmcount = -1; m.dmts = 0;
			return m;
		}

		// a value of data0l.xml (the balance file) or the client's default
		int Setting(string name, int def)
		{
			try
			{
				string f = Path.Combine(updateFileDir, "data0l.xml");
				if (!System.IO.File.Exists(f)) return def;
				XAttribute a = XDocument.Load(f).Root.Attribute(name);
				return a == null ? def : (int)float.Parse(a.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception) { return def; }
		}

		// gem price of an animal from data0a.xml (A elements in BlockType order 101..160, 300, 301); 0 = not for sale
		int AnimalCost(int ano)
		{
			int index = ano >= 101 && ano <= 160 ? ano - 101 : ano == 300 ? 60 : ano == 301 ? 61 : -1;
			try
			{
				string f = Path.Combine(updateFileDir, "data0a.xml");
				if (index < 0 || !System.IO.File.Exists(f)) return 0;
				XElement a = XDocument.Load(f).Root.Elements("A").ElementAtOrDefault(index);
				return (int?)a?.Attribute("cost") ?? 0;
			}
			catch (Exception) { return 0; }
		}

		int SlotPrice(int scnt)
		{
			int[] price = { Setting("slotPrice1", 30), Setting("slotPrice2", 45), 80, 120 };
			return price[Math.Clamp(scnt - 1, 0, 3)];
		}

		// ---------------------------------------------------------------- commands

		static JObject Reply(int ret, object fields = null)
		{
			JObject o = fields == null ? new JObject() : JObject.FromObject(fields);
			o.AddFirst(new JProperty("ret", ret));
			return o;
		}

		static object User(Member m)
		{
			return new
			{
				m.lev, m.fp, m.exp, m.coin, m.jewel, m.blev, m.mlev, m.scnt, m.dmtype, m.dmcount, m.dmts, m.clover, m.cloverts,
				msgcnt = m.messages.Count,
				data = m.animals.Where(a => a.upg > 0).Select(a => new { a.ano, a.upg, a.slot }).ToList(),
				m.f1, m.f2, m.f3, m.f4, m.f5
			};
		}

		static object Clovers(Member m) { return new { m.clover, m.fp }; }

		void AddClover(Member m, int n)
		{
			m.clover += n;
			if (m.clover >= 5) m.cloverts = 0;
		}

		bool OnCooldown(Member m, long friend)
		{
			int t;
			return m.sent.TryGetValue(friend, out t) && Clock() - t < 3600;
		}

		// a clover from m to friend: a gift message in the friend's list (a not-yet-joined record if needed)
		void SendClover(Member m, long friend, bool fp)
		{
			Get(friend).messages.Add(new Message { id = NextMessageId++, fsno = m.mno, ts = Clock(), type = 0 });
			m.sent[friend] = Clock();
			if (fp) m.fp += FpSend;
		}

		// takes a gift: +1 clover, and friend points when it is under an hour old on an FP command
		void Accept(Member m, Message msg, bool fp)
		{
			m.messages.Remove(msg);
			AddClover(m, 1);
			if (fp && Clock() - msg.ts <= 3600) m.fp += FpQuick;
		}

		/// <summary>Runs one command for member mno; data is the client's query (leading comma). Returns the reply.</summary>
		public JObject Call(string command, long mno, string data)
		{
			JObject r;
			lock (this)
			{
				string[] parts = (data ?? "").Split(',');
				string[] a = parts.Length > 1 ? parts.Skip(1).ToArray() : new string[0];
				try { r = Refused.Contains(command) ? Reply(0) : Run(command, mno, a, data ?? ""); }
				catch (Exception e) { Log("[server] " + command + " failed: " + e.Message); r = Reply(-1); }
				if (stateFile != null) SaveState();
			}
			Log("[server] " + command + " " + data + " -> " + r["ret"]);
			return r;
		}

		JObject Run(string command, long mno, string[] a, string data)
		{
			Func<int, int> I = i => i < a.Length && int.TryParse(a[i], out int v) ? v : 0;
			Func<int, long> L = i => i < a.Length && long.TryParse(a[i], out long v) ? v : 0;
			Func<int, string> S = i => i < a.Length ? a[i] : "";
			int now = Clock();

			if (command == "gettime.php") return Reply(1, new { ts = now, url = Address });
			if (command == "join.php") return Reply(1, User(Join(mno)));
			Member m;
			if (!Members.TryGetValue(mno, out m) || !m.joined) return Reply(-10);

			switch (command)
			{
				case "login.php":
					return Reply(1, User(m));

				case "listcloverx.php":
					return Reply(1, new { data = m.sent.Select(s => new { fsno = s.Key, ts = s.Value }).ToList() });

				case "addlog.php":
					m.logs.Add(data.Length > 0 ? data.Substring(1) : "");
					return Reply(1);

				case "refill.php":	// ",<added>,<next due>"
					if (m.clover < 5) m.clover = Math.Min(m.clover + Math.Max(0, I(0)), 5);
					m.cloverts = m.clover >= 5 ? 0 : I(1);
					return Reply(1, new { m.clover });

				case "setdm.php":	// ",<target*1000+type>[,p1..p9,J]" or ",-2" (done)
					if (S(0) == "-2")
					{
						m.dmtype = -2; m.dmcount = 1;
						return Reply(1, new { nowts = now, m.dmts });
					}
					m.dmtype = L(0); m.dmcount = 0; m.dmts = now + DayShift;
					if (a.Length >= 10)
					{	// gifts of the day: gems, cherries, clovers, free items 1..5 (the ninth has no free item here)
						m.jewel += I(1); m.coin += I(2); AddClover(m, I(3));
						for (int i = 0; i < 5; i++) m.Free(i) += I(4 + i);
					}
					return Reply(1, new { nowts = now, m.dmts });

				case "addreview.php":
					if (m.review) return Reply(-2);
					m.review = true; m.coin += 1500; AddClover(m, 1);
					return Reply(1);

				case "sendclover.php":	// ",<friend>,<0|1>"
				case "sendclover_.php":
				{
					long friend = L(0);
					if (friend == 0 || friend == mno) return Reply(-2);
					int sent = 0;
					if (OnCooldown(m, friend)) sent = m.sent[friend];
					else SendClover(m, friend, command == "sendclover.php");
					return Reply(1, new { sent, m.fp, m.clover });
				}

				case "listclover.php":
					return Reply(1, new { data = m.messages.Select(x => new { x.id, x.fsno, x.ts, x.type }).ToList() });

				case "getallclover.php":	// old: also sends clovers back for gifts under an hour old
				case "getallclover_.php":	// no friend points
				case "getallclover__.php":	// friend points
				{
					bool fp = command == "getallclover__.php" || (command == "getallclover.php" && Setting("fpEnable", 0) > 0);
					foreach (Message msg in m.messages.Where(x => x.type != 10).ToList())
					{
						Accept(m, msg, fp);
						if (command == "getallclover.php" && fp && now - msg.ts <= 3600 && !OnCooldown(m, msg.fsno)) SendClover(m, msg.fsno, true);
					}
					return Reply(1, Clovers(m));
				}

				case "getsendclover.php":	// ",<id>,<fsno>": take the gift and send one back
				case "getsendclover_.php":
				{
					Message msg = m.FindMessage(I(0));
					if (msg == null || msg.type == 10) return Reply(-2);
					bool fp = command == "getsendclover.php";
					Accept(m, msg, fp);
					if (!OnCooldown(m, msg.fsno)) SendClover(m, msg.fsno, fp);
					return Reply(1, Clovers(m));
				}

				case "getclover.php":	// ",<id>": take the gift only
				case "getclover_.php":
				{
					Message msg = m.FindMessage(I(0));
					if (msg == null || msg.type == 10) return Reply(-2);
					Accept(m, msg, command == "getclover.php");
					return Reply(1, Clovers(m));
				}

				case "sendrequestback.php":	// ",<id>,<fsno>": answer a request with a clover
				{
					Message msg = m.FindMessage(I(0));
					if (msg == null || msg.type != 10) return Reply(-2);
					m.messages.Remove(msg);
					SendClover(m, msg.fsno, false);
					return Reply(1, Clovers(m));
				}

				case "sendrequestnoback.php":	// ",<id>": drop a request
				{
					Message msg = m.FindMessage(I(0));
					if (msg == null || msg.type != 10) return Reply(-2);
					m.messages.Remove(msg);
					return Reply(1);
				}

				case "listinvite.php":
					return Reply(1, new { data = m.invites.Select(x => new { fsno = x }).ToList() });

				case "addinvite.php":	// ",<mid>": +1000 cherries; animal 143/144/145 at 10/30/50 invites
				{
					string mid = S(0);
					if (mid.Length == 0 || m.invites.Contains(mid)) return Reply(-2);
					m.invites.Add(mid);
					m.coin += 1000;
					int cnt = m.invites.Count;
					int ano = cnt == 10 ? 143 : cnt == 30 ? 144 : cnt == 50 ? 145 : 0;
					if (ano > 0) { Animal an = m.GetAnimal(ano); an.upg = Math.Max(1, an.upg); }
					return Reply(1, new { ano, cnt });
				}

				case "getproperty.php":	// paid: bought through payment, which nothing here credits (getjewel.php); the rest is free
					return Reply(1, new { jewel = 0, coin = 0, clover = 0, fjewel = m.jewel, fcoin = m.coin, fclover = m.clover });

				case "buycherry.php":	// ",<gems>,<cherries>,J": gems traded in the cherry shop
				case "buyclover.php":	// ",<gems>,<clovers>,J": the clover shop's offer
				{
					int gems = I(0), count = I(1);
					if (gems < 0 || count < 0 || m.jewel < gems) return Reply(-2);
					m.jewel -= gems;
					if (command == "buycherry.php") m.coin += count; else AddClover(m, count);
					return Reply(1, new { m.jewel, m.coin, m.clover });
				}

				case "getjewel.php":	// no purchase happens here: the count as it is
					return Reply(1, new { m.jewel });

				case "upatkb.php":	// ",<cost>"
				{
					int cost = I(0);
					if (cost < 0 || m.coin < cost || m.blev >= Setting("maxBlockLevel", int.MaxValue)) return Reply(-2);
					m.coin -= cost; m.blev++;
					return Reply(1);
				}

				case "getanib.php":	// ",<slot>,<price>": a random animal (not the invite animals 143..145)
				{
					int slot = I(0), price = I(1);
					if (price < 0 || m.coin < price) return Reply(-2);
					m.coin -= price;
					int ano = 101 + Rand.Next(57);
					if (ano >= 143) ano += 3;
					Animal an = m.GetAnimal(ano);
					an.upg++;
					if (an.upg == 1) { m.ClearSlot(slot); an.slot = slot < m.scnt ? slot : -1; }
					return Reply(1, new { an.ano, an.upg });
				}

				case "addanib101.php":	// ",<slot>": the tutorial rabbit
				{
					int slot = I(0) < m.scnt ? I(0) : -1;
					Animal an = m.GetAnimal(101);
					an.upg = Math.Max(1, an.upg);
					m.ClearSlot(slot); an.slot = slot;
					return Reply(1);
				}

				case "buyanib.php":	// ",-1,<ano>,J": price in gems from data0a
				{
					int cost = AnimalCost(I(1));
					if (cost <= 0) return Reply(-3);
					if (m.jewel < cost) return Reply(-2);
					m.jewel -= cost;
					Animal an = m.GetAnimal(I(1));
					an.upg++;
					return Reply(1, new { an.ano, an.upg });
				}

				case "slotanib.php":	// ",<ano>,<slot|-1>"
				{
					Animal an = m.animals.FirstOrDefault(x => x.ano == I(0) && x.upg > 0);
					int slot = I(1);
					if (an == null || slot >= m.scnt || slot < -1) return Reply(-2);
					m.ClearSlot(slot); an.slot = slot;
					return Reply(1);
				}

				case "slotswapanib.php":	// ",<new ano>,<slot>,<old ano>"
				{
					Animal an = m.animals.FirstOrDefault(x => x.ano == I(0) && x.upg > 0);
					int slot = I(1);
					if (an == null || slot < 0 || slot >= m.scnt) return Reply(-2);
					m.ClearSlot(slot); an.slot = slot;
					return Reply(1);
				}

				case "addslot.php":	// ",J[,<price>]" (PopupEquip sends no price: the price table then)
				{
					int price = a.Length > 1 ? I(1) : SlotPrice(m.scnt);
					if (m.scnt >= 3 || price < 0 || m.jewel < price) return Reply(-2);
					m.jewel -= price; m.scnt++;
					return Reply(1);
				}

				case "addanibss.php":	// ",<300|301>,<price in fp>"
				{
					int ano = I(0), price = I(1);
					if ((ano != 300 && ano != 301) || price < 0 || m.fp < price) return Reply(-2);
					m.fp -= price;
					m.GetAnimal(ano).upg++;
					return Reply(1);
				}

				case "startgame_.php":	// ",<itemCoin>,<itemFP>,<2|0>,<free items 1|3>,<paid items>"
				{
					int coin = I(0), fp = I(1);
					if (m.clover < 1 || coin < 0 || fp < 0 || m.coin < coin || m.fp < fp) return Reply(-2);
					m.clover--; m.coin -= coin; m.fp -= fp;
					if (S(2) == "2") m.cloverts = now + Setting("cloverReloadDelta", 720);
					foreach (string item in S(3).Split('|', StringSplitOptions.RemoveEmptyEntries))
					{
						int i;
						if (int.TryParse(item, out i) && i >= 1 && i <= 5 && m.Free(i - 1) > 0) m.Free(i - 1)--;
					}
					return Reply(1, new { type = new object[0] });
				}

				case "useitem.php":	// ",<cost in gems>,J"
				{
					int cost = I(0);
					if (cost < 0 || m.jewel < cost) return Reply(-2);
					m.jewel -= cost;
					return Reply(1);
				}

				case "setresult_.php":	// ",<exp>,<cherries>,<daily>,<kills>,<levelUp>,<clover<5>,J"
				{
					m.coin += Math.Max(0, I(1));
					if (m.dmtype >= 0) m.dmcount += I(2);
					if (I(3) > m.mlev) { m.jewel += I(3) - m.mlev; m.mlev = I(3); }	// a gem for each new monster (PopupMonsterNew)
					int rew = 0;
					if (I(4) == 1)
					{
						m.lev++; m.exp = 0;
						rew = m.lev * LevelUpCherry;
						m.coin += rew;
					}
					else m.exp += Math.Max(0, I(0));
					return Reply(1, new { rew, type = 0 });
				}
			}
			return Reply(-1);
		}
	}
}
