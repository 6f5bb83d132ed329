/*
 * An observer is told of a property change by key, with its data in an ArrayList.
 */
using System.Collections;
namespace VoxelBusters.DesignPatterns
{
	public interface IObserver
	{
		void OnPropertyChange (string _key, ArrayList _data);
	}
}
