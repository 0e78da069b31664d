/*
 * Defines the request bodies sent to the web service. Each model inherits a Json property that
 * serializes the object with Json.NET, using the property names as the JSON keys, so renaming a
 * property changes the wire format. The constructors only copy their arguments into the
 * properties.
 */
using System;
using Newtonsoft.Json;
using EvtaNix.bl.contracts;

namespace EvtaNix.Libs.Shared
{
	public abstract class WSJsonModelBase : IWSJsonModel
	{
		protected WSJsonModelBase()
		{
		}

		/// <summary>
		/// JsonIgnore keeps Json out of its own output, since serializing reads every public
		/// property.
		/// </summary>
		[JsonIgnore]
		public string Json
		{
			get
			{
				// Any serialization error gives an empty string instead of an exception.
				try
				{
					return JsonConvert.SerializeObject(this);
				}
				catch
				{
					return string.Empty;
				}
			}
		}
	}

	public class WSLoginJson : WSJsonModelBase
	{
		/// <summary>
		/// authProvider is "local" or "facebook" in TLoginManager's calls, and authId is null for
		/// local logins.
		/// </summary>
		public WSLoginJson(string email, string password, string authProvider, string authId)
		{
			this.email = email;
			this.password = password;
			this.authId = authId;
			this.authProvider = authProvider;
		}

		public string email { get; set; }

		public string password { get; set; }

		public string authProvider { get; set; }

		public string authId{get;set;}
	}

	public class WSRegistrazioneJson : WSJsonModelBase
	{
		/// <summary>
		/// The Facebook id argument is sent under the authId key.
		/// </summary>
		public WSRegistrazioneJson(string email, string password, string nome, string cognome, string datanascita, string fbImg, string fbId, string authProvider, bool emailVerified)
		{
			this.email = email;
			this.password = password;
			this.nome = nome;
			this.cognome = cognome;
			this.dataNascita = datanascita;
            this.facebookImg = fbImg;
			this.authId = fbId;
			this.emailVerificata = emailVerified;
			this.authProvider = authProvider;
        }

		public string email { get; set; }

		public bool emailVerificata { get; set; }

		public string password { get; set; }

		public string nome { get; set; }

		public string cognome { get; set; }

		public string dataNascita { get; set; }

		public string facebookImg { get; set; }

		public string authProvider { get; set; }

		public string authId { get; set; }
    }

	public class WSEditProfileJson : WSJsonModelBase
	{
		public WSEditProfileJson(string nome, string cognome, string datanascita, string email, string password)
		{
			this.email = email;
			this.password = password;
			this.nome = nome;
			this.cognome = cognome;
			this.dataNascita = datanascita;
		}

		public string email { get; set; }

		public string password { get; set; }

		public string nome { get; set; }

		public string cognome { get; set; }

		public string dataNascita { get; set; }
	}

	public class WSEditImageJson : WSJsonModelBase
	{
		public WSEditImageJson(byte[] imgBytes)
		{
			// Null bytes leave img null, which Json.NET writes as a null value by default.
			if(imgBytes != null)
				img = Convert.ToBase64String(imgBytes);
		}

		public string img { get; set; }
	}

	public class WSRecuperaPasswordJson : WSJsonModelBase
	{
		public WSRecuperaPasswordJson(string email)
		{
			this.email = email;
		}

		public string email { get; set; }
	}

	/// <summary>
	/// giocate is the number of plays on the receipt, which SimulateScontrino uses as the number of
	/// draws to create.
	/// </summary>
	public class WSDatiScontrinoJson : WSJsonModelBase
	{
		public WSDatiScontrinoJson()
		{
		}

		public string codControllo { get; set; }

		public string data { get; set; }

		public int giocate { get; set; }

		public string codPremio { get; set; }

		public string codDispositivo{ get; set; }
	}

	public class WSContattiJson : WSJsonModelBase
	{
		/// <summary>
		/// Leaves every field null.
		/// </summary>
		public WSContattiJson()
		{
		}

		public WSContattiJson(string nome, string cognome, string telefono, string email, string messaggio, string os, string osVersion, string appVersion)
		{
			this.nome = nome;
			this.cognome = cognome;
			this.telefono = telefono;
			this.email = email;
			this.messaggio = messaggio;
			this.os = os;
			this.osVersion = osVersion;
			this.appVersion = appVersion;
		}

		public string nome { get; set; }

		public string cognome { get; set; }

		public string telefono { get; set; }

		public string email { get; set; }

		public string messaggio { get; set; }

		public string os { get; set; }

		public string osVersion { get; set; }

		public string appVersion { get; set; }
	}
}
