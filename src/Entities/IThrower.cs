/*
 * Lets a caller drive a throw animation by passing its progress as alpha.
 */
namespace SuperBernieWorld.Entities
{
	public interface IThrower
	{
		void Throw(double alpha);
	}
}
