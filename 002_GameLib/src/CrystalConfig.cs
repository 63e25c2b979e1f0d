/*
 * Read-only config record holding an item sid and a HangUpTime value.
 */
using HonorCore.Config;

public class CrystalConfig : Config
{
    public readonly long ItemSid;
    public readonly int HangUpTime;
}
