/*
 * Says whether all, some or none of a group's tags are enabled.
 */
namespace OPCNet.Common.TypeData
{
	public enum TypeTagGroupState
	{
		AllEnabled,
		Mixed,
		AllDisable
	}
}
