/*
 * Chooses between the default collision box and the projectile style, stored as int.
 */
namespace SuperBernieWorld.Entities
{
	public enum CollisionBoxStyle : int
	{
		Default,
		Projectile,
	}
}
