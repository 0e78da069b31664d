// Stand-in for the contest's web service (/api): users, tokens, receipts, plays, avatars and support messages, kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace ContestServer
{
	public static class Program
	{
		class Body
		{
			public string email, password, authProvider, authId, nome, cognome, dataNascita, img, codControllo, data, codPremio, telefono, messaggio;
			public int giocate;
		}

		class User
		{
			public string id, email, password, nome, cognome, dataNascita, facebookId, avatarName;
			public bool emailVerificata = true;
			public byte[] avatar;
			public Receipt pending;
		}

		class Receipt
		{
			public int id, giocate;
			public User user;
			public string codControllo, data, codPremio, dataPrimaGiocata;
			public List<Play> plays;
		}

		class Play
		{
			public int id, valore;
			public bool vincita, giocata;
			public string premio, descrizione, data;
		}

		static readonly (string premio, string descrizione, int valore)[] Prizes =
		{
			("Buono spesa", "un buono spesa da", 10), ("Buono spesa", "un buono spesa da", 20),
			("Buono carburante", "un buono carburante da", 30), ("Carta regalo", "una carta regalo da", 50)
		};
		const int MaxGiocate = 10;
		const string Privacy = "<b>Informativa sulla privacy</b><br/>I dati personali inseriti (nome, cognome, data di nascita, e-mail) sono trattati solo per la partecipazione al concorso e per l'assistenza, e non sono ceduti a terzi.";
		const string Regolamento = "<b>Regolamento del concorso</b><br/>Ogni scontrino valido dà diritto al numero di giocate indicato. Per ogni giocata si gratta una cartolina: se compare un premio, la vincita viene convalidata dopo la verifica dello scontrino.";
		static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

		public static void Main(string[] args)
		{
			Build(args).Run();
		}

		public static WebApplication Build(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var cfg = builder.Configuration;
			var app = builder.Build();
			bool apiAttive = cfg.GetValue("api-attive", true), giocabili = cfg.GetValue("giocabile", true);
			int statoVerifica = cfg.GetValue("stato-verifica", 0);
			int lifetime = cfg.GetValue("token-lifetime", 3600);
			var rnd = cfg["seed"] != null ? new Random(cfg.GetValue<int>("seed")) : new Random();
			var users = new List<User>();
			var tokens = new Dictionary<string, (User user, DateTime expires)>();
			var receipts = new List<Receipt>();
			var messages = new List<Body>();
			int playSeq = 0, avatarSeq = 0;
			var gate = new object();

			void Map(string method, string path, bool auth, Func<HttpContext, Body, User, IResult> handler)
			{
				app.MapMethods("/api" + path, new[] { method }, async (HttpContext c) =>
				{
					Body b = null;
					try
					{
						b = await JsonSerializer.DeserializeAsync<Body>(c.Request.Body, Opts);
					}
					catch (JsonException)
					{
					}
					lock (gate)
					{
						User u = null;
						string h = c.Request.Headers.Authorization;
						if (auth && (h == null || !h.StartsWith("Bearer ") || !tokens.TryGetValue(h.Substring(7).Trim(), out var t) || t.expires < DateTime.UtcNow || (u = t.user) == null))
							return Error(401, "Sessione scaduta: accedi di nuovo");
						return handler(c, b ?? new Body(), u);
					}
				});
			}
			string Img(HttpContext c, User u) => u.avatarName == null ? "" : c.Request.Scheme + "://" + c.Request.Host + "/avatars/" + u.avatarName;
			object Profile(HttpContext c, User u, string token) => new { id = u.id, accessToken = token, email = u.email, nome = u.nome, cognome = u.cognome, dataNascita = u.dataNascita, img = Img(c, u), emailVerificata = u.emailVerificata };
			Receipt Own(HttpContext c, User u) => receipts.FirstOrDefault(r => r.user == u && r.id.ToString() == (string)c.Request.RouteValues["id"]);
			object Plays(Receipt r) => new { id = r.id, giocabile = giocabili && r.plays.Any(p => !p.giocata), giocate = new { data = r.plays.OrderBy(p => !p.giocata).Select(PlayJson) } };

			Map("GET", "/stato", false, (c, b, u) => Ok(new
			{
				apiAttive,
				versione = cfg["versione"] ?? "1.0.0",
				versioneMinima = cfg["versione-minima"] ?? "1.0.0",
				downloadUrl = cfg["download-url"] ?? "https://play.google.com/store/apps/details?id=com.evtanix.concorso",
				testoPrivacy = cfg["link-privacy"] ?? c.Request.Scheme + "://" + c.Request.Host + "/privacy",
				testoRegolamento = cfg["link-regolamento"] ?? c.Request.Scheme + "://" + c.Request.Host + "/regolamento"
			}));
			Map("POST", "/auth/token", false, (c, b, u) =>
			{
				if (b.authProvider == "facebook")
					u = users.FirstOrDefault(x => !string.IsNullOrEmpty(b.authId) && x.facebookId == b.authId);
				else
				{
					u = users.FirstOrDefault(x => Same(x.email, b.email));
					if (u != null && (string.IsNullOrEmpty(u.password) || u.password != b.password))
						return Error(400, "E-mail o password non corretti");
				}
				if (u == null)
					return Error(403, "Utente non registrato");
				var token = Guid.NewGuid().ToString("N");
				tokens[token] = (u, DateTime.UtcNow.AddSeconds(lifetime));
				return Ok(Profile(c, u, token));
			});
			Map("POST", "/utenti", false, (c, b, u) =>
			{
				bool fb = b.authProvider == "facebook";
				if (!IsMail(b.email))
					return Refuse("Indirizzo e-mail non valido");
				if (string.IsNullOrEmpty(fb ? b.authId : b.password))
					return Refuse(fb ? "Account Facebook mancante" : "Inserisci una password");
				if (!IsDate(b.dataNascita))
					return Refuse("Data di nascita non valida");
				if (users.Any(x => Same(x.email, b.email)))
					return Refuse("Indirizzo e-mail già registrato");
				if (fb && users.Any(x => x.facebookId == b.authId))
					return Refuse("Account Facebook già registrato");
				u = new User { id = (users.Count + 1).ToString(), email = b.email, password = fb ? null : b.password, nome = b.nome, cognome = b.cognome, dataNascita = b.dataNascita, facebookId = fb ? b.authId : null };
				users.Add(u);
				return Ok(new { id = u.id });
			});
			Map("GET", "/utenti", true, (c, b, u) => Ok(Profile(c, u, null)));
			Map("PUT", "/utenti", true, (c, b, u) =>
			{
				if (!IsMail(b.email))
					return Refuse("Indirizzo e-mail non valido");
				if (!IsDate(b.dataNascita))
					return Refuse("Data di nascita non valida");
				if (users.Any(x => x != u && Same(x.email, b.email)))
					return Refuse("Indirizzo e-mail già in uso");
				if (!Same(u.email, b.email))
					u.emailVerificata = false;
				u.email = b.email;
				u.nome = b.nome;
				u.cognome = b.cognome;
				u.dataNascita = b.dataNascita;
				if (!string.IsNullOrEmpty(b.password))
					u.password = b.password;
				return Ok(null);
			});
			Map("POST", "/utenti/avatar", true, (c, b, u) =>
			{
				byte[] bytes = null;
				try
				{
					bytes = b.img == null ? null : Convert.FromBase64String(b.img);
				}
				catch (FormatException)
				{
					return Refuse("Immagine non valida");
				}
				if (bytes != null && bytes.Length == 0)
					return Refuse("Immagine non valida");
				u.avatar = bytes;
				u.avatarName = bytes == null ? null : u.id + "-" + ++avatarSeq + (bytes.Length > 3 && bytes[1] == 'P' ? ".png" : ".jpg");
				return Ok(new { img = Img(c, u) });
			});
			Map("POST", "/utenti/nuova_password", false, (c, b, u) => users.Any(x => Same(x.email, b.email)) ? Ok(null) : Refuse("Nessun utente registrato con questo indirizzo e-mail"));
			Map("POST", "/scontrini/valida", true, (c, b, u) =>
			{
				if (!apiAttive)
					return Error(400, "Il concorso non è attivo");
				if (!string.IsNullOrEmpty(b.codControllo))
				{
					if (!Regex.IsMatch(b.codControllo, "^[A-Za-z0-9]{14}$"))
						return Refuse("Il codice di controllo deve avere 14 caratteri");
					if (!IsDate(b.data) || DateTime.ParseExact(b.data, "yyyy-MM-dd", CultureInfo.InvariantCulture) > DateTime.Today)
						return Refuse("Data dello scontrino non valida");
					u.pending = new Receipt { codControllo = b.codControllo, data = b.data };
					return Ok(null);
				}
				if (u.pending == null)
					return Refuse("Inserisci prima il codice di controllo e la data dello scontrino");
				if (b.giocate < 1 || b.giocate > MaxGiocate)
					return Refuse("Numero di giocate non valido (da 1 a " + MaxGiocate + ")");
				if (!Regex.IsMatch(b.codPremio ?? "", "^[A-Za-z0-9]{4,5}$"))
					return Refuse("Codice premio non valido");
				u.pending.giocate = b.giocate;
				u.pending.codPremio = b.codPremio;
				return Ok(null);
			});
			Map("POST", "/scontrini", true, (c, b, u) =>
			{
				if (!apiAttive)
					return Error(400, "Il concorso non è attivo");
				if (receipts.Any(r => Same(r.codControllo, b.codControllo) && r.data == b.data))
					return Error(409, "Questo scontrino è già stato registrato");
				var p = u.pending;
				if (p == null || p.giocate == 0 || p.codControllo != b.codControllo || p.data != b.data || p.giocate != b.giocate || p.codPremio != b.codPremio)
					return Refuse("I dati dello scontrino non sono stati convalidati");
				u.pending = null;
				p.id = receipts.Count + 1;
				p.user = u;
				p.plays = Enumerable.Range(0, p.giocate).Select(i => rnd.Next(2 * Prizes.Length)).Select(k => k < Prizes.Length
					? new Play { id = ++playSeq, vincita = true, premio = Prizes[k].premio, descrizione = Prizes[k].descrizione, valore = Prizes[k].valore }
					: new Play { id = ++playSeq }).ToList();
				receipts.Add(p);
				return Ok(Plays(p));
			});
			Map("GET", "/scontrini", true, (c, b, u) => Ok(new
			{
				data = receipts.Where(r => r.user == u).OrderByDescending(r => r.id).Select(r => new
				{
					id = r.id,
					codControllo = r.codControllo,
					data = r.data,
					giocate = r.plays.Count,
					giocateEffettuate = r.plays.Count(p => p.giocata),
					giocabile = giocabili && r.plays.Any(p => !p.giocata),
					vincite = r.plays.Any(p => p.giocata && p.vincita),
					dataPrimaGiocata = r.dataPrimaGiocata,
					statoVerifica
				})
			}));
			Map("GET", "/scontrini/{id:int}", true, (c, b, u) => Own(c, u) is Receipt r ? Ok(Plays(r)) : Error(404, "Scontrino non trovato"));
			Map("PUT", "/scontrini/{id:int}/giocate/{giocata:int}", true, (c, b, u) =>
			{
				var r = Own(c, u);
				var p = r?.plays.FirstOrDefault(x => x.id.ToString() == (string)c.Request.RouteValues["giocata"]);
				if (p == null)
					return Error(404, "Giocata non trovata");
				if (!p.giocata)
				{
					p.giocata = true;
					p.data = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					r.dataPrimaGiocata ??= p.data;
				}
				return Ok(PlayJson(p));
			});
			Map("POST", "/assistenza", false, (c, b, u) =>
			{
				if (string.IsNullOrWhiteSpace(b.telefono) || !IsMail(b.email) || string.IsNullOrWhiteSpace(b.messaggio))
					return Refuse("Inserisci telefono, e-mail e messaggio");
				messages.Add(b);
				return Ok(new { id = messages.Count });
			});
			app.MapGet("/privacy", () => Results.Content(Privacy, "text/html; charset=utf-8"));
			app.MapGet("/regolamento", () => Results.Content(Regolamento, "text/html; charset=utf-8"));
			app.MapGet("/avatars/{name}", (string name) =>
			{
				lock (gate)
				{
					var u = users.FirstOrDefault(x => x.avatarName == name);
					return u == null ? Results.NotFound() : Results.Bytes(u.avatar, name.EndsWith(".png") ? "image/png" : "image/jpeg");
				}
			});
			return app;
		}

		static object PlayJson(Play p) => new { id = p.id, vincita = p.vincita, giocata = p.giocata, premio = p.premio, premioDescrizioneGiocata = p.descrizione, premioValore = p.valore, data = p.data, premioRitiroImmediato = false, link1 = (string)null, link2 = (string)null };

		static IResult Reply(int code, string message, object data)
		{
			var d = data == null ? new JsonObject() : JsonSerializer.SerializeToNode(data).AsObject();
			d["status_code"] = code;
			d["message"] = message;
			return Results.Json(new JsonObject { ["status_code"] = code, ["message"] = message, ["data"] = d });
		}

		static IResult Ok(object data) => Reply(0, "", data);

		static IResult Refuse(string message) => Reply(300, message, null);

		static IResult Error(int status, string message) => Results.Json(new { message, status_code = status }, statusCode: status);

		static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

		static bool IsMail(string s) => Regex.IsMatch(s ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		static bool IsDate(string s) => DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
	}
}
