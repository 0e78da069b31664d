/*
 * Declares a user record made only of read-write string properties, Password and FaceBookId among
 * them.
 */
namespace EvtaNix.bl.contracts
{
	public interface IUser
	{
		string Id { get; set; }
		string Nome { get; set; }
		string Cognome { get; set; }
		string DataNascita { get; set; }
		string EMail { get; set; }
		string Img { get; set; }
		string Password { get; set; }
		string FaceBookId { get; set; }
	}
}
