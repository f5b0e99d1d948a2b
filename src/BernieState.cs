/*
 * Lists three states, Small, Large and Rose, backed by int values 0 to 2.
 */
namespace SuperBernieWorld
{
    public enum BernieState : int
    {
		Small,
		Large,
		Rose
    }
}
