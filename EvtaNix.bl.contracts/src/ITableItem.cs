/*
 * Requires each table item to provide a DisposeEx teardown method.
 */
namespace EvtaNix.bl.contracts
{
	public interface ITableItem
	{
		void DisposeEx ();
	}
}
