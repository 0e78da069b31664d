/*
 * Holds the receipt (TScontrino) that the contest screens fill in step by step, and fakes web
 * service replies so the flow can run with no server. ConcorsoManager creates its current receipt
 * on the first call to any setter that needs it, then GetJsonFromCurScontrino turns that receipt
 * into the request body. The static Simulate* methods write results straight into a response
 * object, and SimulateRegister and SimulateLogin share the credentials they keep in
 * ApplicationManagerBase statics. The privacy and rules links are static, so they are shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Utils;

namespace EvtaNix.Libs.Shared
{
	/// <summary>
	/// One receipt: its codes, its date, the play counts and the list of draws played on it.
	/// </summary>
	public class TScontrino
	{
		public TScontrino()
		{
		}

		public int id { get; set; }

		public string data { get; set; }

		public string dataPrimaGiocata { get; set; }

		public string codControllo { get; set; }

		public string codPremio { get; set; }

		public string codDispositivo { get; set; }

		public int giocateTotali { get; set; }

		public int giocateEffettuate { get; set; }

		public bool vincite { get; set; }

		public bool giocabile { get; set; }

		public TValidazioneScontrino premiValidati { get; set; }

		public List<InfoEstrazione> giocate { get; set; }

		/// <summary>
		/// Counts the draws flagged as wins, and returns 0 when no list is set; for example, draws
		/// flagged win, lose, win give 2.
		/// </summary>
		public int countVincite
		{
			get
			{
				if (giocate == null)
					return 0;
				int count = 0;
				for (int i = 0; i < giocate.Count; i++)
				{
					if (giocate[i].vincita)
						count++;
				}
				return count;
			}
		}

	}

	/// <summary>
	/// The instance owns the current receipt; the static members hold the links and texts and the
	/// fake service replies.
	/// </summary>
	public class ConcorsoManager
	{
		public TScontrino curScontrino { get; set; }

		public static string linkPrivacy { get; private set; }

		public static string linkRegolamento { get; private set; }

		public static string TestoPrivacy { get; set; }

		public static string TestoRegolamento { get; set; }

		public ConcorsoManager()
		{
			CreaTestoPrivacy();
			CreaTestoRegolamento();
		}

		public void DisposeEx()
		{
			curScontrino = null;
		}

		/// <summary>
		/// Picks the fake reply by the runtime type of the response; any other type is left
		/// untouched.
		/// </summary>
		public static void SimulateWebResponse(IWSInfoEntity response, WSJsonModelBase values = null)
		{
			if (response is WSService)
				SimulateService(response as WSService);
			else if (response is WSRegistrazione)
				SimulateRegister(response as WSRegistrazione, values);
			else if (response is WSLogin)
				SimulateLogin(response as WSLogin, values);
			else if (response is WSScontrino)
				SimulateScontrino(response as WSScontrino, values);
		}

		private static void SimulateService(WSService response)
		{
			response.apiAttive = true;
			response.versione = "1.0.0";
		}

		/// <summary>
		/// Saves the submitted registration in ApplicationManagerBase, so a later fake login with
		/// the same email and password succeeds.
		/// </summary>
		private static void SimulateRegister(WSRegistrazione response, WSJsonModelBase values)
		{
			WSRegistrazioneJson json = values as WSRegistrazioneJson;
			ApplicationManagerBase.EMail = json.email;
			ApplicationManagerBase.Password = json.password;
			ApplicationManagerBase.Nome = json.nome;
			ApplicationManagerBase.Cognome = json.cognome;
			ApplicationManagerBase.Birthday = json.dataNascita;
			ApplicationManagerBase.ImgProfileFB = json.facebookImg;
			ApplicationManagerBase.FacebookId = json.authId;
		}

		private static void SimulateLogin(WSLogin response, WSJsonModelBase values)
		{
			WSLoginJson json = values as WSLoginJson;
			string email = json.email;
			string psw = json.password;
			// Checks against whatever the last fake registration or real login saved; a mismatch
			// sets the not-registered status code, which TLoginManager turns into OnNewUser.
			if (ApplicationManagerBase.EMail == email && ApplicationManagerBase.Password == psw)
			{
				response.nome = ApplicationManagerBase.Nome;
				response.cognome = ApplicationManagerBase.Cognome;
				response.accessToken = "0123456789";
				response.id = "1";
			}
			else
			{
				response.status_code = WSResponse.WS_UTENTENONREG;
				response.message = "Utente non registrato";
			}
		}

		private static void SimulateScontrino(WSScontrino response, WSJsonModelBase values)
		{
			response.id = 1;
			response.giocate = new InfoEstrazioneArray();
			// The array length is the requested play count taken from the request body, so the
			// values argument must be a WSDatiScontrinoJson.
			response.giocate.data = new InfoEstrazione[(values as WSDatiScontrinoJson).giocate];
			for (int i = 0; i < response.giocate.data.Length; i++)
			{
				response.giocate.data[i] = new InfoEstrazione();
				SimulateEstrazione(response.giocate.data[i]);
			}
		}

		private static void SimulateEstrazione(InfoEstrazione response)
		{
			Random rnd = new Random();
			rnd.Next(2);
			// Next(2) returns 0 or 1, so a draw is a win about half the time.
			response.vincita = rnd.Next(2) == 0;
			response.premio = "UN BUONO SPESA DA";
			// Next(4) returns 0 to 3, so the prize value is 10, 20, 30 or 40.
			response.premioValore = (rnd.Next(4) + 1) * 10;
		}

		public void SetScontrinoCod(string cod1, string cod2, string cod3, string cod4)
		{
			if (curScontrino == null)
				curScontrino = new TScontrino();
			// The four code parts are joined in order with no separator, and a null part adds
			// nothing.
			curScontrino.codControllo = cod1 + cod2 + cod3 + cod4;
		}

		public void SetScontrinoDate(DateTime date)
		{
			if (curScontrino == null)
				curScontrino = new TScontrino();
			curScontrino.data = ValidateUtils.CreateDateStringForServer(date);
		}

		public void SetEstrazioni(InfoEstrazione[] estrazioni)
		{
			if (curScontrino == null)
				curScontrino = new TScontrino();
			// The stored list reverses the order of the given draws.
			curScontrino.giocate = estrazioni.Reverse().ToList();
		}

		public void Clear()
		{
			if (curScontrino == null)
				return;
			curScontrino.giocate = null;
			curScontrino = null;
		}

		public WSDatiScontrinoJson GetJsonFromCurScontrino()
		{
			if (curScontrino == null)
				return null;
			// giocate carries the total play count, not the list of draws; codDispositivo is not
			// copied and stays null.
			return new WSDatiScontrinoJson { codControllo = curScontrino.codControllo, codPremio = curScontrino.codPremio, data = curScontrino.data, giocate = curScontrino.giocateTotali };
		}

		public static void SetPrivacy(string link)
		{
			// A null or empty link is ignored and the earlier link is kept.
			if (string.IsNullOrEmpty(link))
				return;
			linkPrivacy = link;
		}

		public static void SetRegolamento(string link)
		{
			if (string.IsNullOrEmpty(link))
				return;
			linkRegolamento = link;
		}

		private void CreaTestoPrivacy()
		{
		}

		private void CreaTestoRegolamento()
		{
		}
	}
}
