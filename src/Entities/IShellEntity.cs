/*
 * Exposes the ShellState object that tracks an entity's shell and bounce behaviour.
 */
namespace SuperBernieWorld.Entities
{
	public interface IShellEntity
	{
		ShellState ShellState { get; }
	}
}
