/*
 * Exposes a model's content as a read-only Json string.
 */
namespace EvtaNix.bl.contracts
{
	public interface IWSJsonModel
	{
		string Json { get; }
	}
}
