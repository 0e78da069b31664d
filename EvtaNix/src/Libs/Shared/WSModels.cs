using System;
using EvtaNix.bl.contracts;

namespace EvtaNix.bl
{
	/// <summary>
	/// GET /stato: whether the service is on, the versions, the download URL and the links to
	/// the privacy and rules texts.
	/// </summary>
	public class WSService : WSInfoEntityBase
	{
		public bool apiAttive { get; set; }
		public string versione { get; set; }
		public string versioneMinima { get; set; }
		public string downloadUrl { get; set; }
		public string testoPrivacy { get; set; }
		public string testoRegolamento { get; set; }
	}

	/// <summary>
	/// Login and token renewal: the token and the profile; dataNascita is yyyy-MM-dd.
	/// </summary>
	public class WSLogin : WSInfoEntityBase
	{
		public string id { get; set; }
		public string accessToken { get; set; }
		public string nome { get; set; }
		public string cognome { get; set; }
		public string email { get; set; }
		public string dataNascita { get; set; }
		public string img { get; set; }
		public bool emailVerificata { get; set; }
	}

	public class WSRegistrazione : WSInfoEntityBase
	{
		public int id { get; set; }
	}

	/// <summary>
	/// One receipt with its plays, already played first.
	/// </summary>
	public class WSScontrino : WSInfoEntityBase
	{
		public int id { get; set; }
		public bool giocabile { get; set; }
		public InfoEstrazioneArray giocate { get; set; }
	}

	public class WSValidazioneDati : WSInfoEntityBase
	{
	}

	public class WSEditProfile : WSInfoEntityBase
	{
	}

	/// <summary>
	/// Avatar upload: img is the picture's URL on the server.
	/// </summary>
	public class WSEditImage : WSInfoEntityBase
	{
		public string img { get; set; }
	}

	/// <summary>
	/// Image download: the bytes come beside it, not inside.
	/// </summary>
	public class WSDownloadImage : WSInfoEntityBase
	{
	}

	public class WSRecuperaPassword : WSInfoEntityBase
	{
	}

	/// <summary>
	/// GET /utenti: the stored profile's e-mail state and picture URL.
	/// </summary>
	public class WSRecuperaDati : WSInfoEntityBase
	{
		public bool emailVerificata { get; set; }
		public string img { get; set; }
	}

	public class WSConfermaGrattata : WSInfoEntityBase
	{
	}

	public class WSListaScontrini : WSInfoEntityBase
	{
		public InfoScontrino[] data { get; set; }
	}

	public class WSContatti : WSInfoEntityBase
	{
	}

	/// <summary>
	/// The privacy text, delivered as the raw reply string.
	/// </summary>
	public class WSPrivacyLink : WSInfoEntityBase
	{
	}

	/// <summary>
	/// The rules text, delivered as the raw reply string.
	/// </summary>
	public class WSRegolamentoLink : WSInfoEntityBase
	{
	}

	/// <summary>
	/// One play of a receipt and its prize.
	/// </summary>
	public class InfoEstrazione
	{
		public int id { get; set; }
		public string data { get; set; }
		public bool vincita { get; set; }
		public bool giocata { get; set; }
		public string premio { get; set; }
		public string premioDescrizioneGiocata { get; set; }
		public int premioValore { get; set; }
		public bool premioRitiroImmediato { get; set; }
		public string link1 { get; set; }
		public string link2 { get; set; }
	}

	public class InfoEstrazioneArray
	{
		public InfoEstrazione[] data { get; set; }
	}

	/// <summary>
	/// One receipt of the list: data is yyyy-MM-dd, dataPrimaGiocata yyyy-MM-dd HH:mm:ss,
	/// statoVerifica a TValidazioneScontrino value.
	/// </summary>
	public class InfoScontrino
	{
		public int id { get; set; }
		public string codControllo { get; set; }
		public string data { get; set; }
		public int giocate { get; set; }
		public int giocateEffettuate { get; set; }
		public bool giocabile { get; set; }
		public bool vincite { get; set; }
		public string dataPrimaGiocata { get; set; }
		public int statoVerifica { get; set; }
	}

	public class FacebookLoginEventArgs : EventArgs
	{
		public bool inError { get; set; }
	}
}
