/*
 * A bait pick: the item, the stack it comes from, and which preset step chose it.
 */
namespace TrapHub.Core;

public sealed record BaitChoice(int ItemId, long InstanceId, int Step)
{
    public const int LastResortStep = -1;
}
